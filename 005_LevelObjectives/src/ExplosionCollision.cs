/*
 * Pushes away rigidbodies that hit this object from a different layer. It adds a fixed torque in
 * the other body's own axes, then an explosion force centred on the first contact point.
 * Collisions within the same layer, collisions with no contact points, and collisions with no
 * rigidbody are all ignored.
 */
using UnityEngine;

public class ExplosionCollision : MonoBehaviour {

    [SerializeField]
    private float m_ExplosionRadius;                     // The radius of the explosion
    [SerializeField]
    private float m_ExplosionForce = 10f;
    [SerializeField]
    private Vector3 m_ExplosionTorque = new Vector3(0f,0f,100f);                                // The torque added to the colliding rigidbody
    [SerializeField]
    private ForceMode m_ForceMode = ForceMode.VelocityChange;

	/// <summary>
	/// Cached in Start so each collision reads this object's layer without going through the
	/// component's gameObject property.
	/// </summary>
	GameObject _myObject;

    // Use this for initialization
    void Start () {
		_myObject = this.gameObject;
	}
    [ContextMenu("Trigger Explosion")]
    void TriggerExplosion(Rigidbody k_Rigidbody, Vector3 contactPoint)
    {
        // The torque is relative, so the default (0, 0, 100) spins the struck body about its own
        // local Z axis, whatever its world orientation.
        k_Rigidbody.AddRelativeTorque(m_ExplosionTorque, m_ForceMode);
        // The upwards modifier is 0, so the push points straight from the contact point through
        // the body, with no extra lift.
        k_Rigidbody.AddExplosionForce(m_ExplosionForce, contactPoint, m_ExplosionRadius, 0, m_ForceMode);
    }
    public void OnCollisionEnter(Collision collision)
    {
        // Objects on this object's own layer pass through without a push.
        if (collision.gameObject.layer != _myObject.layer)
        {
            if (collision.contacts.Length > 0)
            {
                // Only objects that have a Rigidbody can take forces; a collider without one is
                // skipped.
                if (collision.rigidbody)
                    TriggerExplosion(collision.rigidbody, collision.contacts[0].point);
            }
        }
    }

}
