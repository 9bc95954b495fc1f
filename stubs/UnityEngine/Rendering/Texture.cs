// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and TextureFormat: CPU-side pixel grids
// (row 0 at the bottom, as the engine), with PNG encoding.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int w, h;
        internal Color[] px;   // allocated on first write; null reads as transparent black
        public virtual int width => w;
        public virtual int height => h;
        internal Color[] Pixels => px ??= new Color[w * h];
        internal Color At(int x, int y) => px == null ? default : px[y * w + x];
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain argument is ignored, so no mip levels are made, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; format = textureFormat; }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats
            // them according to the texture's wrap mode.
            Color c = At(Math.Clamp(x, 0, w - 1), Math.Clamp(y, 0, h - 1));
            if (format == TextureFormat.RGB24) c.a = 1f;
            return c;
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) Pixels[y * w + x] = color; }
        public Color[] GetPixels() => (Color[])Pixels.Clone();
        public void SetPixels(Color[] colors) => Array.Copy(colors, Pixels, Math.Min(colors.Length, w * h));
        /// <summary>
        /// Empty in this stub, since it holds no GPU copy; in Unity, Apply uploads the pixel
        /// changes to the graphics card.
        /// </summary>
        public void Apply() { }

        // Copies a region of the active render target (the screen, which here shows a blank black frame, when none
        // is active) into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
            int x0 = (int)source.x, y0 = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = x0 + x, sy = y0 + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= sw || sy >= sh || dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    Pixels[dy * w + dx] = rt != null ? rt.At(sx, sy) : Color.black;
                }
        }

        public byte[] EncodeToPNG() => Png(w, h, format != TextureFormat.RGB24, px);

        // A PNG of the given pixels (null: all transparent black), 8-bit RGB or RGBA, no interlace.
        internal static byte[] Png(int width, int height, bool alpha, Color[] pixels)
        {
            int bpp = alpha ? 4 : 3;
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * bpp];
                for (int y = height - 1; y >= 0; y--)   // PNG rows run top to bottom
                {
                    if (pixels != null)
                        for (int x = 0; x < width; x++)
                        {
                            Color c = pixels[y * width + x];
                            int o = 1 + x * bpp;
                            row[o] = Byte(c.r); row[o + 1] = Byte(c.g); row[o + 2] = Byte(c.b);
                            if (alpha) row[o + 3] = Byte(c.a);
                        }
                    zs.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte Byte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static uint[] crcTable;
        static void Chunk(Stream s, string type, byte[] data)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    crcTable[n] = c;
                }
            }
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            BE(tail, 0, crc ^ 0xFFFFFFFFu);
            s.Write(head); s.Write(data); s.Write(tail);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        static RenderTexture() { Host.OnReset(() => active = null); }

        public int depth { get; }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
        public void Release() => px = null;
        internal void Fill(Color c) => Array.Fill(Pixels, c);
    }
}
