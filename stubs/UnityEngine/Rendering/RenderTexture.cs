// Stand-in for the engine's RenderTexture: size, settings, the active target, temporaries, and the colour it was last cleared to.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;
        static readonly List<RenderTexture> s_FreeTemporaries = new List<RenderTexture>();

        [SerializeField] int m_Depth;
        [SerializeField] RenderTextureFormat m_Format = RenderTextureFormat.Default;
        [SerializeField] int m_AntiAliasing = 1;
        [System.NonSerialized] bool m_Created;
        [System.NonSerialized] internal Color m_Contents = Color.clear;

        static RenderTexture()
        {
            Engine.OnReset += Reset;
        }

        RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
        }

        static void Reset()
        {
            s_Active = null;
            s_FreeTemporaries.Clear();
        }

        public static RenderTexture active
        {
            get { return s_Active; }
            set { s_Active = value; }
        }

        public override int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public override int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public int depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public RenderTextureFormat format
        {
            get { return m_Format; }
            set { m_Format = value; }
        }

        public int antiAliasing
        {
            get { return m_AntiAliasing; }
            set { m_AntiAliasing = value; }
        }

        /// <summary>
        /// This always reports success and allocates nothing; Unity's Create can return false when
        /// the texture cannot be made.
        /// </summary>
        public bool Create()
        {
            m_Created = true;
            return true;
        }

        public void Release()
        {
            m_Created = false;
            m_Contents = Color.clear;
        }

        public bool IsCreated()
        {
            return m_Created;
        }

        public void DiscardContents()
        {
            m_Contents = Color.clear;
        }

        /// <summary>
        /// discardDepth is ignored because only a colour is kept; Unity discards the depth contents
        /// too.
        /// </summary>
        public void DiscardContents(bool discardColor, bool discardDepth)
        {
            if (discardColor)
            {
                m_Contents = Color.clear;
            }
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, int antiAliasing = 1)
        {
            foreach (RenderTexture rt in s_FreeTemporaries)
            {
                if (rt != null && rt.m_Width == width && rt.m_Height == height && rt.m_Depth == depthBuffer
                    && rt.m_Format == format && rt.m_AntiAliasing == antiAliasing)
                {
                    s_FreeTemporaries.Remove(rt);
                    return rt;
                }
            }
            RenderTexture created = new RenderTexture(width, height, depthBuffer, format);
            created.m_AntiAliasing = antiAliasing;
            created.name = "TempBuffer " + created.GetInstanceID() + " " + width + "x" + height;
            created.Create();
            return created;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_FreeTemporaries.Contains(temp))
            {
                temp.DiscardContents();
                s_FreeTemporaries.Add(temp);
            }
        }
    }
}
