// Stand-in for the engine's MeshFilter: the mesh a renderer draws, copied for this filter on first read of mesh.
using System;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        // True once the mesh is this filter's own (made by reading mesh, or given through mesh).
        [NonSerialized] bool m_OwnsMesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_OwnsMesh = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || !m_OwnsMesh)
                {
                    Mesh copy = new Mesh();
                    if (m_Mesh != null)
                    {
                        copy.CopyFrom(m_Mesh);
                        copy.name = m_Mesh.name + " Instance";
                    }
                    m_Mesh = copy;
                    m_OwnsMesh = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_OwnsMesh = value != null;
            }
        }
    }
}
