/*
 * Relays trigger enter and exit as its configured index instead of the collider, letting one
 * listener distinguish several volumes.
 */
using UnityEngine;

public class CollisionEventBroadcasterIndex : MonoBehaviour
{
    // MEMBERS
    public event System.Action<int> TriggerEnter;
    public event System.Action<int> TriggerExit;

    [SerializeField]
    private int p_index;

    // NOTIFICATIONS
    //---------------------------------------------------------------------
    public void OnTriggerEnter(Collider collider) {
        if(TriggerEnter != null) {
            TriggerEnter( p_index );
        }
    }

    public void OnTriggerExit(Collider collider) {
        if(TriggerExit != null) {
            TriggerExit( p_index );
        }
    }
}
