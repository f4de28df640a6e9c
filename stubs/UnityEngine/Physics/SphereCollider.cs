// Stand-in for the engine's SphereCollider: a sphere by centre and radius, scaled by the object's largest scale.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override bool LocalShape(out Vector3 a, out Vector3 b)
        {
            a = m_Center;
            b = new Vector3(m_Radius, 0f, 0f);
            return true;
        }

        internal override PhysicsShape BuildShape(Matrix4x4 localToWorld, Vector3 center, Vector3 radius)
        {
            float sx, sy, sz;
            PhysicsShape.Column(localToWorld, Vector3.right, out sx);
            PhysicsShape.Column(localToWorld, Vector3.up, out sy);
            PhysicsShape.Column(localToWorld, Vector3.forward, out sz);
            Vector3 c = localToWorld.MultiplyPoint3x4(center);
            return PhysicsShape.Capsule(c, c, radius.x * Mathf.Max(sx, Mathf.Max(sy, sz)));
        }
    }
}
