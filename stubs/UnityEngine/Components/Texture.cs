// Stand-in for UnityEngine.Texture, Texture2D (pixels kept in memory, real PNG encode/decode), RenderTexture and Sprite.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_4x4 = 48 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, RFloat = 14, R8 = 16 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }

        // Pixels, row 0 at the bottom as Unity keeps them; null where nothing was ever drawn.
        internal Color[] m_Pixels;
        internal Color[] Pixels { get { return m_Pixels ?? (m_Pixels = new Color[Math.Max(0, m_Width * m_Height)]); } }
        internal Color Sample(float u, float v)
        {
            if (m_Width <= 0 || m_Height <= 0 || m_Pixels == null) return Color.clear;
            int x = Mathf.Clamp((int)(u * m_Width), 0, m_Width - 1), y = Mathf.Clamp((int)(v * m_Height), 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }
        internal void CopyFrom(Texture source)
        {
            Color[] p = Pixels;
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                    p[y * m_Width + x] = source == null ? Color.clear : source.Sample((x + 0.5f) / m_Width, (y + 0.5f) / m_Height);
        }
    }

    public class Texture2D : Texture
    {
        // A blank 2x2 texture (Resources' placeholder for missing art).
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width; m_Height = height; format = textureFormat; mipmapCount = mipChain ? 1 + (int)Math.Log(Math.Max(1, Math.Max(width, height)), 2) : 1;
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public Color GetPixel(int x, int y)
        {
            if (m_Width <= 0 || m_Height <= 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            return Pixels[y * m_Width + x];
        }
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_Width), (int)(v * m_Height)); }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color; }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Width * m_Height) throw new ArgumentException("SetPixels: array size does not match the texture");
            Array.Copy(colors, Pixels, m_Width * m_Height);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Copies from the active RenderTexture (or the blank screen) into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture from = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    Color c = from != null && from.m_Pixels != null && sx >= 0 && sy >= 0 && sx < from.width && sy < from.height ? from.m_Pixels[sy * from.width + sx] : Color.black;
                    SetPixel(destX + i, destY + j, c);
                }
        }

        public byte[] EncodeToPNG() { return Png.Encode(this); }
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h; bool alpha; Color[] pixels = Png.Decode(data, out w, out h, out alpha);
            if (pixels == null) { m_Width = m_Height = 8; m_Pixels = null; return false; }
            m_Width = w; m_Height = h; m_Pixels = pixels; format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;
        bool m_Created;

        internal RenderTexture() : this(256, 256, 0) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }

        public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; m_Pixels = null; }
        public void DiscardContents() { m_Pixels = null; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
            rt.Create();
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        // Local bounds: the rect in units, moved so the pivot sits at the origin.
        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
    }

    // A small PNG writer and reader (8-bit RGB / RGBA, no interlace) over System.IO.Compression's zlib.
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_Crc;

        internal static byte[] Encode(Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            bool alpha = tex.format != TextureFormat.RGB24 && tex.format != TextureFormat.RGB565;
            int bpp = alpha ? 4 : 3;
            Color[] px = tex.GetPixels();
            byte[] raw = new byte[h * (1 + w * bpp)];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[y * w + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b;
                    if (alpha) raw[o++] = c.a;
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);

            MemoryStream ms = new MemoryStream();
            ms.Write(Signature, 0, 8);
            byte[] ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)w); WriteBE(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(ms, "IHDR", ihdr);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        internal static Color[] Decode(byte[] data, out int w, out int h, out bool alpha)
        {
            w = h = 0; alpha = false;
            if (data == null || data.Length < 8) return null;
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return null;
            int colorType = -1, depth = 0, interlace = 0;
            MemoryStream idat = new MemoryStream();
            int p = 8;
            while (p + 8 <= data.Length)
            {
                int len = (int)ReadBE(data, p);
                string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                if (p + 12 + len > data.Length) return null;
                if (type == "IHDR") { w = (int)ReadBE(data, p + 8); h = (int)ReadBE(data, p + 12); depth = data[p + 16]; colorType = data[p + 17]; interlace = data[p + 20]; }
                else if (type == "IDAT") idat.Write(data, p + 8, len);
                else if (type == "IEND") break;
                p += 12 + len;
            }
            int bpp = colorType == 6 ? 4 : colorType == 2 ? 3 : 0;
            if (depth != 8 || bpp == 0 || interlace != 0 || w <= 0 || h <= 0) return null;
            alpha = bpp == 4;
            int stride = w * bpp;
            byte[] raw = new byte[h * (stride + 1)];
            idat.Position = 0;
            using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0, n;
                while (read < raw.Length && (n = zs.Read(raw, read, raw.Length - read)) > 0) read += n;
                if (read < raw.Length) return null;
            }
            byte[] prev = new byte[stride], cur = new byte[stride];
            Color[] px = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int f = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int pred = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(cur[i] + pred);
                }
                for (int x = 0; x < w; x++)
                    px[(h - 1 - y) * w + x] = new Color32(cur[x * bpp], cur[x * bpp + 1], cur[x * bpp + 2], alpha ? cur[x * bpp + 3] : (byte)255);
                byte[] t = prev; prev = cur; cur = t;
            }
            return px;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            WriteBE(head, 0, (uint)body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), body, 0, body.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            WriteBE(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] buf, int start, int count)
        {
            if (s_Crc == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; table[n] = c; }
                s_Crc = table;
            }
            for (int i = start; i < start + count; i++) crc = s_Crc[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        static void WriteBE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static uint ReadBE(byte[] b, int o) { return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]); }
    }
}
