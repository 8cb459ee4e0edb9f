// Stand-in for Unity's ScreenCapture: the screen shows only the main camera's background (nothing is drawn), saved as a PNG.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        /// <summary>
        /// The file is written at once and holds only the main camera's background colour at full
        /// opacity, or black without a main camera; Unity writes the file at the end of the frame
        /// from what was rendered.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            var cam = Camera.main;
            Color bg = cam != null ? cam.backgroundColor : Color.black;
            int w = Mathf.Max(1, Screen.width), h = Mathf.Max(1, Screen.height);
            var rgba = new byte[w * h * 4];
            byte[] px = { To8(bg.r), To8(bg.g), To8(bg.b), 255 };
            for (int i = 0; i < rgba.Length; i++) rgba[i] = px[i & 3];
            File.WriteAllBytes(filename, Png.Encode(w, h, rgba));
        }

        static byte To8(float v) => (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
    }

    // A minimal PNG writer: 8-bit RGBA, rows top to bottom, no filtering.
    internal static class Png
    {
        static readonly uint[] crcTable = MakeCrcTable();

        internal static byte[] Encode(int width, int height, byte[] rgbaTopDown)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(rgbaTopDown, y * width * 4, width * 4);
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4];
            BigEndian(buf, 0, (uint)data.Length);
            s.Write(buf);
            var typed = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) typed[i] = (byte)type[i];
            data.CopyTo(typed, 4);
            s.Write(typed);
            BigEndian(buf, 0, Crc(typed));
            s.Write(buf);
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFF;
        }

        static uint[] MakeCrcTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }
    }
}
