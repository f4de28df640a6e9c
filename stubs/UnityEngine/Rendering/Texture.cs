// Stand-in for the engine's Texture: size and sampling settings; nothing is uploaded.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;
        [SerializeField] TextureWrapMode m_WrapMode;
        [SerializeField] FilterMode m_FilterMode = FilterMode.Bilinear;
        [SerializeField] int m_AnisoLevel = 1;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return m_Width; }
            set { throw new NotSupportedException("Texture.width can't be set on this kind of texture."); }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { throw new NotSupportedException("Texture.height can't be set on this kind of texture."); }
        }

        public TextureWrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public FilterMode filterMode
        {
            get { return m_FilterMode; }
            set { m_FilterMode = value; }
        }

        public int anisoLevel
        {
            get { return m_AnisoLevel; }
            set { m_AnisoLevel = value; }
        }
    }
}
