// Stand-in for the Facebook SDK for Unity: the blank placeholder profile picture that the Graph
// "<id>/picture" stand-in points at. A plain grey PNG, written by hand once per process into a temp folder.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Facebook.Unity
{
    internal static class BlankPicture
    {
        const int Size = 100;
        static readonly object gate = new object();
        static string fileUrl;

        /// <summary>A file:// URL of the PNG; the file is written on first use.</summary>
        internal static string FileUrl
        {
            get
            {
                lock (gate)
                {
                    if (fileUrl == null)
                    {
                        string folder = Path.Combine(Path.GetTempPath(), "facebook-stand-in");
                        Directory.CreateDirectory(folder);
                        string path = Path.Combine(folder, "blank-picture.png");
                        // Written beside and renamed, so another process never reads half a file.
                        string partial = path + "." + Guid.NewGuid().ToString("N");
                        File.WriteAllBytes(partial, Png(Size, Size, 200, 200, 200));
                        File.Move(partial, path, true);
                        fileUrl = new Uri(path).AbsoluteUri;
                    }
                    return fileUrl;
                }
            }
        }

        // An 8-bit RGB PNG of one colour.
        static byte[] Png(int width, int height, byte red, byte green, byte blue)
        {
            byte[] rows = new byte[height * (1 + width * 3)];
            for (int y = 0, i = 0; y < height; y++)
            {
                rows[i++] = 0; // filter: none
                for (int x = 0; x < width; x++)
                {
                    rows[i++] = red;
                    rows[i++] = green;
                    rows[i++] = blue;
                }
            }
            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true)) zlib.Write(rows, 0, rows.Length);
                compressed = buffer.ToArray();
            }

            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;  // bit depth
            header[9] = 2;  // colour type: RGB
            header[10] = 0; // compression
            header[11] = 0; // filter method
            header[12] = 0; // no interlace

            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            byte[] number = new byte[4];
            WriteBigEndian(number, 0, (uint)data.Length);
            png.Write(number, 0, 4);
            png.Write(typeAndData, 0, typeAndData.Length);
            WriteBigEndian(number, 0, Crc32(typeAndData));
            png.Write(number, 0, 4);
        }

        static void WriteBigEndian(byte[] target, int offset, uint value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }

        // The CRC-32 PNG uses (reflected polynomial 0xEDB88320).
        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
