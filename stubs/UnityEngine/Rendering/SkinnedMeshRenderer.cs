// Stand-in for the engine's SkinnedMeshRenderer: mesh, bones and settings, with real skinning for BakeMesh and bounds; nothing is drawn.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_SharedMesh;
        [SerializeField] Transform[] m_Bones = new Transform[0];
        [SerializeField] Transform m_RootBone;
        [SerializeField] SkinQuality m_Quality = SkinQuality.Auto;
        [SerializeField] bool m_UpdateWhenOffscreen;
        [SerializeField] bool m_HasLocalBounds;
        [SerializeField] Bounds m_LocalBounds;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; }
        }

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }

        public Transform rootBone
        {
            get { return m_RootBone; }
            set { m_RootBone = value; }
        }

        public SkinQuality quality
        {
            get { return m_Quality; }
            set { m_Quality = value; }
        }

        public bool updateWhenOffscreen
        {
            get { return m_UpdateWhenOffscreen; }
            set { m_UpdateWhenOffscreen = value; }
        }

        /// <summary>The box relative to the root bone; the mesh's bounds until set.</summary>
        public Bounds localBounds
        {
            get
            {
                if (m_HasLocalBounds || m_SharedMesh == null)
                {
                    return m_LocalBounds;
                }
                return m_SharedMesh.bounds;
            }
            set
            {
                m_LocalBounds = value;
                m_HasLocalBounds = true;
            }
        }

        internal override Bounds CalculateBounds()
        {
            if (m_SharedMesh == null)
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            Vector3[] skinned = m_UpdateWhenOffscreen ? SkinnedWorldVertices(m_SharedMesh) : null;
            if (skinned == null || skinned.Length == 0)
            {
                Transform root = m_RootBone != null ? m_RootBone : transform;
                return TransformBounds(localBounds, root.localToWorldMatrix);
            }
            Bounds b = new Bounds(skinned[0], Vector3.zero);
            foreach (Vector3 v in skinned)
            {
                b.Encapsulate(v);
            }
            return b;
        }

        /// <summary>World positions of the mesh's vertices posed by the bones, or null when it isn't skinned.</summary>
        Vector3[] SkinnedWorldVertices(Mesh mesh)
        {
            BoneWeight[] weights = mesh.boneWeights;
            Matrix4x4[] bindposes = mesh.bindposes;
            Vector3[] vertices = mesh.vertices;
            if (m_Bones.Length == 0 || weights.Length != vertices.Length || bindposes.Length == 0)
            {
                return null;
            }
            Matrix4x4[] skin = new Matrix4x4[m_Bones.Length];
            for (int i = 0; i < skin.Length; i++)
            {
                Matrix4x4 bindpose = i < bindposes.Length ? bindposes[i] : Matrix4x4.identity;
                skin[i] = m_Bones[i] != null ? m_Bones[i].localToWorldMatrix * bindpose : transform.localToWorldMatrix;
            }
            for (int v = 0; v < vertices.Length; v++)
            {
                BoneWeight w = weights[v];
                Vector3 p = vertices[v];
                vertices[v] = Skin(skin, w.boneIndex0, w.weight0, p) + Skin(skin, w.boneIndex1, w.weight1, p)
                    + Skin(skin, w.boneIndex2, w.weight2, p) + Skin(skin, w.boneIndex3, w.weight3, p);
            }
            return vertices;
        }

        static Vector3 Skin(Matrix4x4[] skin, int bone, float weight, Vector3 p)
        {
            if (weight == 0f || bone < 0 || bone >= skin.Length)
            {
                return Vector3.zero;
            }
            return skin[bone].MultiplyPoint3x4(p) * weight;
        }

        /// <summary>Copies the posed mesh into the given one, in this renderer's space without its scale.</summary>
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null || m_SharedMesh == null)
            {
                return;
            }
            mesh.CopyFrom(m_SharedMesh);
            Vector3[] skinned = SkinnedWorldVertices(m_SharedMesh);
            if (skinned == null)
            {
                return;
            }
            Matrix4x4 toLocal = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            for (int i = 0; i < skinned.Length; i++)
            {
                skinned[i] = toLocal.MultiplyPoint3x4(skinned[i]);
            }
            // Only positions are posed here: normals and tangents stay as copied from the shared
            // mesh and blend shapes are not applied, unlike Unity, whose BakeMesh skins them too.
            mesh.vertices = skinned;
            mesh.RecalculateBounds();
        }
    }
}
