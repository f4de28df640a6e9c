/*
 * Relays Unity's collision and trigger callbacks as C# events so other objects can react without
 * components on this GameObject.
 */
using UnityEngine;

public class CollisionEventBroadcaster : MonoBehaviour
{ 
    public event System.Action<Collision> CollisionEnter;
    public event System.Action<Collider> TriggerEnter;
    public event System.Action<Collider> TriggerExit;

    public void OnCollisionEnter(Collision e)
    {
        // An event with no subscribers is null, so invoking it unchecked would throw.
        if(CollisionEnter!=null)
        {
            CollisionEnter(e);
        }
    }

    public void OnTriggerEnter(Collider e)
    {
        if (TriggerEnter != null)
        {
            TriggerEnter(e);
        }
    }

    public void OnTriggerExit(Collider e)
    {
        if (TriggerExit != null)
        {
            TriggerExit(e);
        }
    }


}
