// Stand-in for the engine's Font: a name, a material and glyph requests that need no work.
using System;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        public static event Action<Font> textureRebuilt;

        [SerializeField] Material m_Material;
        [SerializeField] bool m_Dynamic = true;

        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public bool dynamic
        {
            get { return m_Dynamic; }
        }

        /// <summary>Glyphs need no texture here, so the request is done at once and the texture never rebuilds.</summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }
    }
}
