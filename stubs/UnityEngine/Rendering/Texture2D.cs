// Stand-in for the engine's Texture2D: a real pixel buffer (row 0 at the bottom) with PNG encoding and decoding; nothing is uploaded.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        const int kMaxEncodedPixels = 4096 * 4096;
        static readonly byte[] s_PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_CrcTable;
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

        // ---- PNG ----

        /// <summary>An 8-bit RGBA PNG of the pixels; empty when the texture is too large to encode here.</summary>
        public byte[] EncodeToPNG()
        {
            if (m_Pixels.Length == 0 || m_Pixels.Length > kMaxEncodedPixels)
            {
                return new byte[0];
            }
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + m_Width * 4];
                for (int y = m_Height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = Read(y * m_Width + x);
                        row[1 + x * 4] = c.r;
                        row[2 + x * 4] = c.g;
                        row[3 + x * 4] = c.b;
                        row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(s_PngSignature, 0, s_PngSignature.Length);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)m_Width);
            WriteBigEndian(header, 4, (uint)m_Height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        /// <summary>Decodes 8-bit non-interlaced PNGs; another PNG gives its size with blank pixels;
        /// anything else is refused and the texture keeps its size.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 33)
            {
                return false;
            }
            for (int i = 0; i < s_PngSignature.Length; i++)
            {
                if (data[i] != s_PngSignature[i])
                {
                    return false;
                }
            }
            int width = 0, height = 0, bitDepth = 0, colorType = 0, interlace = 0;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = (int)ReadBigEndian(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (length < 0 || start + length > data.Length)
                {
                    break;
                }
                if (type == "IHDR" && length >= 13)
                {
                    width = (int)ReadBigEndian(data, start);
                    height = (int)ReadBigEndian(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = start + length + 4;
            }
            if (width <= 0 || height <= 0)
            {
                return false;
            }
            m_Format = TextureFormat.RGBA32;
            SetSize(width, height);
            if (markNonReadable)
            {
                m_Readable = false;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            if (bitDepth != 8 || interlace != 0 || channels == 0)
            {
                return true;
            }
            try
            {
                DecodeRows(idat.ToArray(), channels);
            }
            catch (InvalidDataException)
            {
            }
            catch (IOException)
            {
            }
            return true;
        }

        void DecodeRows(byte[] compressed, int channels)
        {
            MemoryStream inflated = new MemoryStream();
            using (ZLibStream z = new ZLibStream(new MemoryStream(compressed), CompressionMode.Decompress))
            {
                z.CopyTo(inflated);
            }
            byte[] bytes = inflated.ToArray();
            int stride = m_Width * channels;
            byte[] previous = new byte[stride];
            byte[] current = new byte[stride];
            for (int r = 0; r < m_Height; r++)
            {
                int offset = r * (stride + 1);
                if (offset + stride + 1 > bytes.Length)
                {
                    return;
                }
                int filter = bytes[offset];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? current[i - channels] : 0;
                    int b = previous[i];
                    int c = i >= channels ? previous[i - channels] : 0;
                    int x = bytes[offset + 1 + i];
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) / 2; break;
                        case 4: x += Paeth(a, b, c); break;
                    }
                    current[i] = (byte)x;
                }
                int y = m_Height - 1 - r;
                for (int px = 0; px < m_Width; px++)
                {
                    int k = px * channels;
                    byte red, green, blue, alpha = 255;
                    if (channels <= 2)
                    {
                        red = green = blue = current[k];
                        if (channels == 2)
                        {
                            alpha = current[k + 1];
                        }
                    }
                    else
                    {
                        red = current[k];
                        green = current[k + 1];
                        blue = current[k + 2];
                        if (channels == 4)
                        {
                            alpha = current[k + 3];
                        }
                    }
                    m_Pixels[y * m_Width + px] = new Color32(red, green, blue, alpha);
                }
                byte[] swap = previous;
                previous = current;
                current = swap;
            }
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            return pb <= pc ? b : c;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            WriteBigEndian(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] data, int start, int count)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            for (int i = start; i < start + count; i++)
            {
                crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static uint ReadBigEndian(byte[] buffer, int offset)
        {
            return ((uint)buffer[offset] << 24) | ((uint)buffer[offset + 1] << 16) | ((uint)buffer[offset + 2] << 8) | buffer[offset + 3];
        }
    }
}
