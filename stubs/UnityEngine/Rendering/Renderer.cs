// Stand-in for the engine's Renderer: materials (with per-renderer copies), bounds and render settings; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;
        [SerializeField] LightProbeUsage m_LightProbeUsage = LightProbeUsage.BlendProbes;
        [SerializeField] ReflectionProbeUsage m_ReflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingLayerID;
        [SerializeField] int m_LightmapIndex = -1;
        // The copies this renderer made through material/materials; a clone makes its own again.
        [NonSerialized] List<Material> m_Instances = new List<Material>();
        [NonSerialized] MaterialPropertyBlock m_PropertyBlock;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// This is true whenever the renderer is enabled on an active object; Unity reports it
        /// visible only while some camera sees it.
        /// </summary>
        public bool isVisible
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        // ---- materials ----

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>The first material, copied for this renderer on first read, as the engine does.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int index)
        {
            Material shared = m_Materials[index];
            if (shared == null || m_Instances.Contains(shared))
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            m_Instances.Add(copy);
            m_Materials[index] = copy;
            return copy;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_PropertyBlock = null;
                return;
            }
            m_PropertyBlock = new MaterialPropertyBlock();
            m_PropertyBlock.m_Properties.CopyFrom(properties.m_Properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_PropertyBlock != null)
            {
                dest.m_Properties.CopyFrom(m_PropertyBlock.m_Properties);
            }
        }

        // ---- bounds ----

        /// <summary>The world box around the mesh's bounds, or an empty box at the position when there is no mesh.</summary>
        public Bounds bounds
        {
            get { return CalculateBounds(); }
        }

        internal virtual Bounds CalculateBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            if (mesh == null)
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            return TransformBounds(mesh.bounds, transform.localToWorldMatrix);
        }

        /// <summary>The axis-aligned box around a box carried through a matrix.</summary>
        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 c = local.center;
            Vector3 e = local.extents;
            Vector3 center = m.MultiplyPoint3x4(c);
            Vector3 extents = new Vector3(
                Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
            return new Bounds(center, extents * 2f);
        }

        // ---- settings ----

        public ShadowCastingMode shadowCastingMode
        {
            get { return m_ShadowCastingMode; }
            set { m_ShadowCastingMode = value; }
        }

        public bool castShadows
        {
            get { return m_ShadowCastingMode != ShadowCastingMode.Off; }
            set { m_ShadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; }
        }

        public bool receiveShadows
        {
            get { return m_ReceiveShadows; }
            set { m_ReceiveShadows = value; }
        }

        public LightProbeUsage lightProbeUsage
        {
            get { return m_LightProbeUsage; }
            set { m_LightProbeUsage = value; }
        }

        public bool useLightProbes
        {
            get { return m_LightProbeUsage != LightProbeUsage.Off; }
            set { m_LightProbeUsage = value ? LightProbeUsage.BlendProbes : LightProbeUsage.Off; }
        }

        public ReflectionProbeUsage reflectionProbeUsage
        {
            get { return m_ReflectionProbeUsage; }
            set { m_ReflectionProbeUsage = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>
        /// The name and sortingLayerID are kept apart here; in Unity, setting either one changes
        /// the other.
        /// </summary>
        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public int lightmapIndex
        {
            get { return m_LightmapIndex; }
            set { m_LightmapIndex = value; }
        }
    }
}
