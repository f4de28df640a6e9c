// Stand-in for the engine's Cubemap: a square size and a format; no faces are kept.
namespace UnityEngine
{
    public sealed class Cubemap : Texture
    {
        [SerializeField] TextureFormat m_Format = TextureFormat.RGBA32;

        Cubemap()
        {
        }

        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            m_Width = width;
            m_Height = width;
            m_Format = format;
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }
    }
}
