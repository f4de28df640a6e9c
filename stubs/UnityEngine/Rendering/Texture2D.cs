// Stand-in for the engine's Texture2D: a real pixel buffer (row 0 at the bottom); nothing is uploaded.
using System;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        static Texture2D s_White;
        static Texture2D s_Black;

        [SerializeField] Color[] m_Pixels;
        [SerializeField] TextureFormat m_Format = TextureFormat.RGBA32;
        [SerializeField] bool m_MipChain = true;
        [SerializeField] bool m_Readable = true;

        Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Format = format;
            m_MipChain = mipChain;
            SetSize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain)
        {
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = Filled("UnityWhite", Color.white);
                }
                return s_White;
            }
        }

        public static Texture2D blackTexture
        {
            get
            {
                if (s_Black == null)
                {
                    s_Black = Filled("UnityBlack", Color.black);
                }
                return s_Black;
            }
        }

        static Texture2D Filled(string name, Color c)
        {
            Texture2D t = new Texture2D(4, 4);
            t.name = name;
            for (int i = 0; i < t.m_Pixels.Length; i++)
            {
                t.m_Pixels[i] = c;
            }
            return t;
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        public int mipmapCount
        {
            get
            {
                if (!m_MipChain)
                {
                    return 1;
                }
                int count = 1;
                for (int size = Math.Max(m_Width, m_Height); size > 1; size >>= 1)
                {
                    count++;
                }
                return count;
            }
        }

        public bool isReadable
        {
            get { return m_Readable; }
        }

        void SetSize(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
        }

        bool HasAlpha()
        {
            switch (m_Format)
            {
                case TextureFormat.RGB24:
                case TextureFormat.RGB565:
                case TextureFormat.DXT1:
                case TextureFormat.R16:
                case TextureFormat.RHalf:
                case TextureFormat.RGHalf:
                case TextureFormat.RFloat:
                case TextureFormat.RGFloat:
                case TextureFormat.PVRTC_RGB2:
                case TextureFormat.PVRTC_RGB4:
                case TextureFormat.ETC_RGB4:
                case TextureFormat.ETC2_RGB:
                    return false;
            }
            return true;
        }

        Color Read(int index)
        {
            Color c = m_Pixels[index];
            if (!HasAlpha())
            {
                c.a = 1f;
            }
            return c;
        }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Mathf.Clamp(v, 0, size - 1);
            }
            v %= size;
            return v < 0 ? v + size : v;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0)
            {
                return Color.clear;
            }
            return Read(Wrap(y, m_Height) * m_Width + Wrap(x, m_Width));
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, m_Width, m_Height);
        }

        public Color[] GetPixels(int miplevel)
        {
            // The level is ignored and the full-size pixels come back, while Unity returns the
            // smaller array of that mip level.
            return GetPixels();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    result[j * blockWidth + i] = Read((y + j) * m_Width + x + i);
                }
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels(Color[] colors, int miplevel)
        {
            // Levels above 0 are dropped here; Unity writes the pixels into that mip level.
            if (miplevel == 0)
            {
                SetPixels(colors);
            }
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        public Color32[] GetPixels32()
        {
            Color[] colors = GetPixels();
            Color32[] result = new Color32[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                result[i] = colors[i];
            }
            return result;
        }

        public Color32[] GetPixels32(int miplevel)
        {
            return GetPixels32();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = colors[i];
            }
        }

        public void SetPixels32(Color32[] colors, int miplevel)
        {
            if (miplevel == 0)
            {
                SetPixels32(colors);
            }
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            if (makeNoLongerReadable)
            {
                // Only the flag changes: pixels stay readable here, while Unity throws from
                // GetPixels and SetPixels once a texture is no longer readable.
                m_Readable = false;
            }
        }

        public bool Resize(int width, int height)
        {
            SetSize(width, height);
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_Format = format;
            m_MipChain = hasMipMap;
            SetSize(width, height);
            return true;
        }

        /// <summary>Nothing is drawn, so the source holds one colour: the active render texture's clear colour,
        /// or for the screen the main camera's background colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Color fill = Color.black;
            if (RenderTexture.active != null)
            {
                fill = RenderTexture.active.m_Contents;
            }
            else if (Camera.main != null)
            {
                fill = Camera.main.backgroundColor;
            }
            int w = Mathf.RoundToInt(source.width);
            int h = Mathf.RoundToInt(source.height);
            for (int y = destY; y < destY + h; y++)
            {
                for (int x = destX; x < destX + w; x++)
                {
                    SetPixel(x, y, fill);
                }
            }
        }

        /// <summary>Takes a PNG's size from its header, with blank pixels; anything else is refused
        /// and the texture keeps its size.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                return false;
            }
            return Resize(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
        }

        static int ReadBigEndian(byte[] buffer, int offset)
        {
            return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
        }
    }
}
