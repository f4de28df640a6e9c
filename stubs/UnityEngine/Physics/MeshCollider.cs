// Stand-in for the engine's MeshCollider: its shape is the box of its mesh's bounds.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;
        [SerializeField] bool m_SmoothSphereCollisions = true;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public bool convex
        {
            get { return m_Convex; }
            set { m_Convex = value; }
        }

        public bool smoothSphereCollisions
        {
            get { return m_SmoothSphereCollisions; }
            set { m_SmoothSphereCollisions = value; }
        }

        /// <summary>
        /// Queries here see only the box around the mesh bounds, where Unity tests against the mesh
        /// itself.
        /// </summary>
        internal override bool LocalShape(out Vector3 a, out Vector3 b)
        {
            if (m_Mesh == null)
            {
                a = Vector3.zero;
                b = Vector3.zero;
                return false;
            }
            Bounds bounds = m_Mesh.bounds;
            a = bounds.center;
            b = bounds.extents;
            return true;
        }

        internal override PhysicsShape BuildShape(Matrix4x4 localToWorld, Vector3 center, Vector3 extents)
        {
            return PhysicsShape.Box(localToWorld, center, extents);
        }
    }
}
