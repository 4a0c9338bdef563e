// Stands in for UnityEngine's Texture, Texture2D, RenderTexture, TextureFormat and Sprite (pixels in memory, no GPU).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB32 = 5,
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private int w;
        private int h;
        private byte[] rgba;   // rows bottom-up, 4 bytes a pixel

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // mipChain is ignored and no mip levels are kept, unlike Unity, which allocates a mip
            // chain when it is true.
            format = textureFormat;
            Resize(width, height);
        }

        public override int width { get => w; set => throw new NotSupportedException("Texture2D.width is read-only"); }
        public override int height { get => h; set => throw new NotSupportedException("Texture2D.height is read-only"); }

        private void Resize(int width, int height)
        {
            w = Math.Max(width, 1);
            h = Math.Max(height, 1);
            rgba = new byte[w * h * 4];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            int i = (y * w + x) * 4;
            rgba[i] = ToByte(color.r);
            rgba[i + 1] = ToByte(color.g);
            rgba[i + 2] = ToByte(color.b);
            rgba[i + 3] = format == TextureFormat.RGB24 ? (byte)255 : ToByte(color.a);
        }

        public Color GetPixel(int x, int y)
        {
            x = Math.Clamp(x, 0, w - 1);
            y = Math.Clamp(y, 0, h - 1);
            int i = (y * w + x) * 4;
            return new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
        }

        private static byte ToByte(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);

        /// <summary>Reads the active render target into this texture at (destX, destY). Nothing is
        /// ever drawn, so the area read is a flat grey.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);
            // source.x and source.y are never read, so the grey area starts at (destX, destY)
            // whatever the rectangle's position; Unity copies the pixels found at that position of
            // the render target.
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, grey);
        }

        /// <summary>
        /// Empty in this stub, whereas Unity uploads the changed pixels to the GPU here; because
        /// the pixels live only in memory, GetPixel and EncodeToPNG already see every SetPixel
        /// without a call to Apply.
        /// </summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        /// <summary>Takes the size of PNG or JPEG data (the pixels are not decoded: the texture
        /// stays blank). False when the data is neither.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!TryGetImageSize(data, out int width, out int height)) return false;
            format = TextureFormat.RGBA32;
            Resize(width, height);
            return true;
        }

        internal static bool TryGetImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null) return false;
            // PNG: 8-byte signature, then the IHDR chunk with big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                width = BigEndian(d, 16, 4);
                height = BigEndian(d, 20, 4);
                return width > 0 && height > 0;
            }
            // JPEG: walk the segments to a start-of-frame marker (C0..CF less C4, C8, CC).
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int p = 2;
                while (p + 9 < d.Length && d[p] == 0xFF)
                {
                    byte m = d[p + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        height = BigEndian(d, p + 5, 2);
                        width = BigEndian(d, p + 7, 2);
                        return width > 0 && height > 0;
                    }
                    p += 2 + BigEndian(d, p + 2, 2);
                }
            }
            return false;
        }

        private static int BigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
            return v;
        }

        /// <summary>A real PNG of the pixels: RGB for RGB24, RGBA otherwise, unfiltered rows.</summary>
        public byte[] EncodeToPNG()
        {
            bool rgb = format == TextureFormat.RGB24;
            int bpp = rgb ? 3 : 4;
            byte[] raw = new byte[h * (1 + w * bpp)];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)   // PNG rows run top-down
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * 4;
                    raw[o++] = rgba[i];
                    raw[o++] = rgba[i + 1];
                    raw[o++] = rgba[i + 2];
                    if (!rgb) raw[o++] = rgba[i + 3];
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            PutBigEndian(ihdr, 0, (uint)w);
            PutBigEndian(ihdr, 4, (uint)h);
            ihdr[8] = 8;                       // bit depth
            ihdr[9] = (byte)(rgb ? 2 : 6);     // colour type
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutBigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = Crc32(0xFFFFFFFFu, head, 4, 4);
            crc = Crc32(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            PutBigEndian(tail, 0, crc);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            s.Write(tail, 0, 4);
        }

        private static uint[] crcTable;

        private static uint Crc32(uint crc, byte[] data, int offset, int count)
        {
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        private static void PutBigEndian(byte[] d, int at, uint v)
        {
            d[at] = (byte)(v >> 24);
            d[at + 1] = (byte)(v >> 16);
            d[at + 2] = (byte)(v >> 8);
            d[at + 3] = (byte)v;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>The render target that ReadPixels reads from (null = the screen).</summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Pivot in pixels from the rect's bottom-left corner, as Unity reports it.</summary>
        public Vector2 pivot { get; private set; }

        internal Sprite() { }

        /// <summary>pivot is relative to the rect (0..1), as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                name = texture != null ? texture.name : "",
            };
        }
    }
}
