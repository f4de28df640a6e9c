// Stand-in for the engine's BoxCollider: a box by centre and size in the object's local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override bool LocalShape(out Vector3 a, out Vector3 b)
        {
            a = m_Center;
            b = m_Size;
            return true;
        }

        internal override PhysicsShape BuildShape(Matrix4x4 localToWorld, Vector3 center, Vector3 size)
        {
            return PhysicsShape.Box(localToWorld, center, size * 0.5f);
        }
    }
}
