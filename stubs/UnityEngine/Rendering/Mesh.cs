// Stand-in for the engine's Mesh: vertex channels, submesh indices and bounds as arrays, with real bounds and normals maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] Vector4[] m_Tangents = new Vector4[0];
        [SerializeField] Vector2[] m_UV = new Vector2[0];
        [SerializeField] Vector2[] m_UV2 = new Vector2[0];
        [SerializeField] Vector2[] m_UV3 = new Vector2[0];
        [SerializeField] Vector2[] m_UV4 = new Vector2[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] BoneWeight[] m_BoneWeights = new BoneWeight[0];
        [SerializeField] Matrix4x4[] m_BindPoses = new Matrix4x4[0];
        // Submesh i holds m_Indices[m_SubMeshStart[i] .. + m_SubMeshLength[i]] read as m_Topology[i].
        [SerializeField] int[] m_Indices = new int[0];
        [SerializeField] int[] m_SubMeshStart = new int[1];
        [SerializeField] int[] m_SubMeshLength = new int[1];
        [SerializeField] MeshTopology[] m_Topology = new MeshTopology[1];
        [SerializeField] Bounds m_Bounds;
        [SerializeField] bool m_Readable = true;
        [NonSerialized] bool m_Dynamic;

        public Mesh()
        {
        }

        internal void CopyFrom(Mesh source)
        {
            m_Vertices = (Vector3[])source.m_Vertices.Clone();
            m_Normals = (Vector3[])source.m_Normals.Clone();
            m_Tangents = (Vector4[])source.m_Tangents.Clone();
            m_UV = (Vector2[])source.m_UV.Clone();
            m_UV2 = (Vector2[])source.m_UV2.Clone();
            m_UV3 = (Vector2[])source.m_UV3.Clone();
            m_UV4 = (Vector2[])source.m_UV4.Clone();
            m_Colors = (Color[])source.m_Colors.Clone();
            m_BoneWeights = (BoneWeight[])source.m_BoneWeights.Clone();
            m_BindPoses = (Matrix4x4[])source.m_BindPoses.Clone();
            m_Indices = (int[])source.m_Indices.Clone();
            m_SubMeshStart = (int[])source.m_SubMeshStart.Clone();
            m_SubMeshLength = (int[])source.m_SubMeshLength.Clone();
            m_Topology = (MeshTopology[])source.m_Topology.Clone();
            m_Bounds = source.m_Bounds;
        }

        // ---- vertex channels ----

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                Vector3[] v = value ?? new Vector3[0];
                // Unity refuses a vertex array too small for the indices already set; here the
                // indices are not checked against it.
                if (v.Length != m_Vertices.Length)
                {
                    Array.Resize(ref m_Normals, m_Normals.Length > 0 ? v.Length : 0);
                    Array.Resize(ref m_Tangents, m_Tangents.Length > 0 ? v.Length : 0);
                    Array.Resize(ref m_UV, m_UV.Length > 0 ? v.Length : 0);
                    Array.Resize(ref m_UV2, m_UV2.Length > 0 ? v.Length : 0);
                    Array.Resize(ref m_UV3, m_UV3.Length > 0 ? v.Length : 0);
                    Array.Resize(ref m_UV4, m_UV4.Length > 0 ? v.Length : 0);
                    Array.Resize(ref m_Colors, m_Colors.Length > 0 ? v.Length : 0);
                    Array.Resize(ref m_BoneWeights, m_BoneWeights.Length > 0 ? v.Length : 0);
                }
                m_Vertices = (Vector3[])v.Clone();
            }
        }

        /// <summary>A channel takes an array as long as the vertices, or an empty one to remove it.</summary>
        T[] Channel<T>(T[] value, T[] current, string channel)
        {
            if (value == null || value.Length == 0)
            {
                return new T[0];
            }
            if (value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return current;
            }
            return (T[])value.Clone();
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = Channel(value, m_Normals, "normals"); }
        }

        public Vector4[] tangents
        {
            get { return (Vector4[])m_Tangents.Clone(); }
            set { m_Tangents = Channel(value, m_Tangents, "tangents"); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = Channel(value, m_UV, "uv"); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])m_UV2.Clone(); }
            set { m_UV2 = Channel(value, m_UV2, "uv2"); }
        }

        public Vector2[] uv3
        {
            get { return (Vector2[])m_UV3.Clone(); }
            set { m_UV3 = Channel(value, m_UV3, "uv3"); }
        }

        public Vector2[] uv4
        {
            get { return (Vector2[])m_UV4.Clone(); }
            set { m_UV4 = Channel(value, m_UV4, "uv4"); }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = Channel(value, m_Colors, "colors"); }
        }

        public Color32[] colors32
        {
            get
            {
                Color32[] result = new Color32[m_Colors.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = m_Colors[i];
                }
                return result;
            }
            set
            {
                Color[] c = new Color[value == null ? 0 : value.Length];
                for (int i = 0; i < c.Length; i++)
                {
                    c[i] = value[i];
                }
                m_Colors = Channel(c, m_Colors, "colors32");
            }
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])m_BoneWeights.Clone(); }
            set { m_BoneWeights = Channel(value, m_BoneWeights, "boneWeights"); }
        }

        public Matrix4x4[] bindposes
        {
            get { return (Matrix4x4[])m_BindPoses.Clone(); }
            set { m_BindPoses = value == null ? new Matrix4x4[0] : (Matrix4x4[])value.Clone(); }
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices.ToArray();
        }

        public void GetVertices(List<Vector3> result)
        {
            result.Clear();
            result.AddRange(m_Vertices);
        }

        public void SetNormals(List<Vector3> inNormals)
        {
            normals = inNormals.ToArray();
        }

        public void GetNormals(List<Vector3> result)
        {
            result.Clear();
            result.AddRange(m_Normals);
        }

        public void SetTangents(List<Vector4> inTangents)
        {
            tangents = inTangents.ToArray();
        }

        public void SetColors(List<Color> inColors)
        {
            colors = inColors.ToArray();
        }

        public void SetColors(List<Color32> inColors)
        {
            colors32 = inColors.ToArray();
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            Vector2[] array = uvs.ToArray();
            switch (channel)
            {
                case 0: uv = array; break;
                case 1: uv2 = array; break;
                case 2: uv3 = array; break;
                case 3: uv4 = array; break;
                default: Debug.LogError("The uv index is invalid. Must be in the range 0 to 3."); break;
            }
        }

        public void GetUVs(int channel, List<Vector2> uvs)
        {
            uvs.Clear();
            uvs.AddRange(channel == 0 ? m_UV : channel == 1 ? m_UV2 : channel == 2 ? m_UV3 : channel == 3 ? m_UV4 : new Vector2[0]);
        }

        // ---- submeshes ----

        public int subMeshCount
        {
            get { return m_SubMeshStart.Length; }
            set
            {
                int count = Math.Max(0, value);
                int old = m_SubMeshStart.Length;
                Array.Resize(ref m_SubMeshStart, count);
                Array.Resize(ref m_SubMeshLength, count);
                Array.Resize(ref m_Topology, count);
                for (int i = old; i < count; i++)
                {
                    m_SubMeshStart[i] = m_Indices.Length;
                }
                if (count < old)
                {
                    int end = 0;
                    for (int i = 0; i < count; i++)
                    {
                        end = Math.Max(end, m_SubMeshStart[i] + m_SubMeshLength[i]);
                    }
                    Array.Resize(ref m_Indices, end);
                }
            }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                for (int i = 0; i < m_SubMeshStart.Length; i++)
                {
                    all.AddRange(GetTriangles(i));
                }
                return all.ToArray();
            }
            set
            {
                int[] t = value ?? new int[0];
                if (!IndicesValid(t, "triangles"))
                {
                    return;
                }
                m_Indices = (int[])t.Clone();
                m_SubMeshStart = new int[] { 0 };
                m_SubMeshLength = new int[] { t.Length };
                m_Topology = new MeshTopology[] { MeshTopology.Triangles };
                RecalculateBounds();
            }
        }

        bool IndicesValid(int[] indices, string what)
        {
            foreach (int i in indices)
            {
                if (i < 0 || i >= m_Vertices.Length)
                {
                    Debug.LogError("Failed setting " + what + ". Some indices are referencing out of bounds vertices.");
                    return false;
                }
            }
            return true;
        }

        bool SubMeshValid(int submesh, string what)
        {
            if (submesh < 0 || submesh >= m_SubMeshStart.Length)
            {
                Debug.LogError("Failed setting " + what + ". Submesh index is out of bounds.");
                return false;
            }
            return true;
        }

        public MeshTopology GetTopology(int submesh)
        {
            if (submesh < 0 || submesh >= m_Topology.Length)
            {
                throw new IndexOutOfRangeException("Submesh index is out of bounds.");
            }
            return m_Topology[submesh];
        }

        public int[] GetIndices(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshStart.Length)
            {
                throw new IndexOutOfRangeException("Submesh index is out of bounds.");
            }
            int[] result = new int[m_SubMeshLength[submesh]];
            Array.Copy(m_Indices, m_SubMeshStart[submesh], result, 0, result.Length);
            return result;
        }

        /// <summary>The submesh's triangles; quads are split in two, line and point submeshes have none.</summary>
        public int[] GetTriangles(int submesh)
        {
            int[] indices = GetIndices(submesh);
            MeshTopology topology = m_Topology[submesh];
            if (topology == MeshTopology.Triangles)
            {
                return indices;
            }
            List<int> result = new List<int>();
            if (topology == MeshTopology.Quads)
            {
                for (int q = 0; q + 3 < indices.Length; q += 4)
                {
                    result.AddRange(new int[] { indices[q], indices[q + 1], indices[q + 2], indices[q], indices[q + 2], indices[q + 3] });
                }
            }
            return result.ToArray();
        }

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true)
        {
            SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds, "triangles");
        }

        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds = true)
        {
            SetTriangles(triangles.ToArray(), submesh, calculateBounds);
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true)
        {
            SetIndices(indices, topology, submesh, calculateBounds, "indices");
        }

        void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds, string what)
        {
            indices = indices ?? new int[0];
            if (!SubMeshValid(submesh, what) || !IndicesValid(indices, what))
            {
                return;
            }
            List<int> all = new List<int>();
            for (int i = 0; i < m_SubMeshStart.Length; i++)
            {
                int[] part = i == submesh ? indices : GetIndices(i);
                m_SubMeshStart[i] = all.Count;
                m_SubMeshLength[i] = part.Length;
                all.AddRange(part);
            }
            m_Indices = all.ToArray();
            m_Topology[submesh] = topology;
            if (calculateBounds)
            {
                RecalculateBounds();
            }
        }

        // ---- bounds, normals, housekeeping ----

        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        public bool isReadable
        {
            get { return m_Readable; }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_Vertices[0];
            Vector3 max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex gets the normalised sum of the area-weighted normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_SubMeshStart.Length; s++)
            {
                int[] t = GetTriangles(s);
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = m_Vertices[t[i]];
                    Vector3 n = Vector3.Cross(m_Vertices[t[i + 1]] - a, m_Vertices[t[i + 2]] - a);
                    sums[t[i]] += n;
                    sums[t[i + 1]] += n;
                    sums[t[i + 2]] += n;
                }
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = Vector3.Normalize(sums[i]);
            }
            m_Normals = sums;
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool keepVertexLayout)
        {
            // keepVertexLayout is ignored here; Unity keeps the vertex attribute layout when it is
            // true.
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_UV = new Vector2[0];
            m_UV2 = new Vector2[0];
            m_UV3 = new Vector2[0];
            m_UV4 = new Vector2[0];
            m_Colors = new Color[0];
            m_BoneWeights = new BoneWeight[0];
            m_Indices = new int[0];
            m_SubMeshStart = new int[1];
            m_SubMeshLength = new int[1];
            m_Topology = new MeshTopology[1];
            m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void MarkDynamic()
        {
            m_Dynamic = true;
        }

        public void UploadMeshData(bool markNoLongerReadable)
        {
            // Only the flag changes; the arrays stay readable here, while Unity frees them and
            // refuses later reads.
            if (markNoLongerReadable)
            {
                m_Readable = false;
            }
        }
    }
}
