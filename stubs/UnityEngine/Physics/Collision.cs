// Stand-in for the engine's Collision: what OnCollisionEnter/Stay/Exit receive about the other collider.
namespace UnityEngine
{
    public class Collision
    {
        Collider m_Collider;
        ContactPoint[] m_Contacts;

        internal Collision(Collider other, ContactPoint[] contacts)
        {
            m_Collider = other;
            m_Contacts = contacts;
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public GameObject gameObject
        {
            get { return m_Collider != null ? m_Collider.gameObject : null; }
        }

        public Rigidbody rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        public Transform transform
        {
            get { return m_Collider != null ? m_Collider.transform : null; }
        }

        public ContactPoint[] contacts
        {
            // Gives back the same stored array on every call, where Unity allocates a new copy
            // each time.
            get { return m_Contacts; }
        }
    }
}
