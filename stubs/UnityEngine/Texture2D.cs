// Stand-in for the Unity engine's textures: a texture holds its size and the pixels set on it (blank until
// then); EncodeToPNG writes a real blank PNG of that size, so a screenshot is a blank image.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mipChain arguments are ignored in this stub; in Unity they set the
        /// texture's pixel format and mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        Color[] pixels;

        /// <summary>The pixel's colour: blank (clear) until SetPixel writes it; coordinates are clamped.</summary>
        public Color GetPixel(int x, int y)
        {
            if (pixels == null || width <= 0 || height <= 0) return new Color(0f, 0f, 0f, 0f);
            // Out-of-range coordinates are always clamped here, while Unity clamps or repeats them
            // according to the texture's wrap mode.
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            if (pixels == null) pixels = new Color[width * height];
            pixels[y * width + x] = color;
        }

        /// <summary>
        /// Does nothing in this stub, so the texture keeps its pixels; Unity copies that screen
        /// rectangle into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>The size of a PNG file from its header, or the engine's 8x8 stand-in texture for other data.</summary>
        internal static Texture2D FromFile(byte[] data)
        {
            bool png = data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            return png ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) : new Texture2D(8, 8);
        }

        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

        public byte[] EncodeToPNG()
        {
            // Each row is filter byte 0 and then zero RGB bytes (PNG colour type 2, no alpha), so
            // pixels from SetPixel never appear, unlike Unity.
            var raw = new MemoryStream();
            var row = new byte[1 + width * 3];
            for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
            var pixels = raw.ToArray();
            var compressed = new MemoryStream();
            compressed.WriteByte(0x78);
            compressed.WriteByte(0x01);
            using (var deflate = new DeflateStream(compressed, CompressionMode.Compress, true)) deflate.Write(pixels, 0, pixels.Length);
            WriteInt(compressed, Adler32(pixels));
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(Stream s, int v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static int Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (var d in data) { a = (a + d) % 65521; b = (b + a) % 65521; }
            return (int)(b << 16 | a);
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var typed = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            data.CopyTo(typed, 4);
            WriteInt(png, data.Length);
            png.Write(typed, 0, typed.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var t in typed)
            {
                crc ^= t;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(png, (int)~crc);
        }
    }
}
