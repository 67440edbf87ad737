// Stand-in for UnityEngine.ScreenCapture: a screenshot is written, at the end of the frame as the engine
// does it, as a blank placeholder PNG at the given path (nothing is rendered to capture).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        /// <summary>
        /// Every screenshot is 64 by 36 black pixels here, whatever is on screen, whereas Unity
        /// writes the rendered frame at the game view's resolution.
        /// </summary>
        const int Width = 64, Height = 36;
        static readonly List<string> pending = new List<string>();
        static bool hooked;

        public static void CaptureScreenshot(string filename)
        {
            if (!hooked)
            {
                hooked = true;
                Host.EndOfFrame += WritePending;
            }
            pending.Add(filename);
        }

        static void WritePending()
        {
            if (pending.Count == 0) return;
            var files = pending.ToArray();
            pending.Clear();
            foreach (var file in files)
            {
                try
                {
                    var dir = Path.GetDirectoryName(Path.GetFullPath(file));
                    if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                    File.WriteAllBytes(file, Png.Blank(Width, Height));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
                {
                    Debug.LogError("Failed to store screen shot (" + file + "): " + e.Message);
                }
            }
        }
    }

    /// <summary>A plain PNG writer: black RGB pixels, one zlib-compressed image data chunk.</summary>
    internal static class Png
    {
        internal static byte[] Blank(int width, int height)
        {
            var raw = new byte[(width * 3 + 1) * height];
            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var z = new ZLibStream(buffer, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                compressed = buffer.ToArray();
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;  // bits per channel
            header[9] = 2;  // RGB
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", compressed);
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            s.Write(length, 0, 4);
            var typed = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            data.CopyTo(typed, 4);
            s.Write(typed, 0, typed.Length);
            var crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32.Compute(typed));
            s.Write(crc, 0, 4);
        }

        static void WriteBigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    /// <summary>The CRC-32 checksum (the one PNG and zip use).</summary>
    internal static class Crc32
    {
        static readonly uint[] table = MakeTable();

        static uint[] MakeTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        internal static uint Compute(byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (var b in data) c = table[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
    }
}
