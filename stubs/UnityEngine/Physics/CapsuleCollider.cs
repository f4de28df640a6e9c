// Stand-in for the engine's CapsuleCollider: a capsule by centre, radius, height and axis (0 x, 1 y, 2 z).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;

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

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public int direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }

        internal override bool LocalShape(out Vector3 a, out Vector3 b)
        {
            a = m_Center;
            b = new Vector3(m_Radius, m_Height, m_Direction);
            return true;
        }

        // b holds radius, height and direction.
        internal override PhysicsShape BuildShape(Matrix4x4 localToWorld, Vector3 center, Vector3 b)
        {
            float sx, sy, sz;
            Vector3 ax = PhysicsShape.Column(localToWorld, Vector3.right, out sx);
            Vector3 ay = PhysicsShape.Column(localToWorld, Vector3.up, out sy);
            Vector3 az = PhysicsShape.Column(localToWorld, Vector3.forward, out sz);
            Vector3 scale = new Vector3(sx, sy, sz);
            int d = Mathf.Clamp((int)b.z, 0, 2);
            Vector3 axis = d == 0 ? ax : d == 1 ? ay : az;
            // The radius takes the larger of the two cross-axis scales, the height the scale along the axis.
            float radius = Mathf.Abs(b.x) * Mathf.Max(scale[(d + 1) % 3], scale[(d + 2) % 3]);
            float half = Mathf.Max(Mathf.Abs(b.y) * scale[d] * 0.5f - radius, 0f);
            Vector3 c = localToWorld.MultiplyPoint3x4(center);
            return PhysicsShape.Capsule(c - axis * half, c + axis * half, radius);
        }
    }
}
