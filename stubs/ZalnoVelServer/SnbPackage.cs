// Part of ZalnoVelServer, the stand-in for the book store's API server written for this project
// (see StoreServer.cs).
using System;
using System.IO;
using System.Text;

namespace ZalnoVelServer
{
    /// <summary>
    /// Writes a chapter package in the format described at the top of stubs/native/SnbDecoder.c:
    /// one entry, the chapter, keyed when a key is given.
    /// </summary>
    public static class SnbPackage
    {
        public const string EntryName = "text/chapter.xml";

        public static byte[] Write(string promo, string text, string key)
        {
            string xml = "<chapter><promo><![CDATA[" + promo + "]]></promo><text><![CDATA[" + text + "]]></text></chapter>";
            byte[] plain = Encoding.UTF8.GetBytes(xml);
            byte[] name = Encoding.UTF8.GetBytes(EntryName);
            byte[] data = new byte[plain.Length];
            ulong check = 0;
            if (key == null)
            {
                Array.Copy(plain, data, plain.Length);
            }
            else
            {
                ulong seed = Seed(key);
                check = R(seed, 0);
                for (int i = 0; i < plain.Length; i++)
                {
                    data[i] = (byte)(plain[i] ^ (R(seed, 1 + (ulong)i / 8) >> (8 * (i % 8))));
                }
            }
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write(Encoding.ASCII.GetBytes("ZSNB"));
                w.Write(1u);
                w.Write(1u);
                w.Write((ushort)name.Length);
                w.Write(name);
                w.Write(key == null ? 0u : 1u);
                w.Write((uint)data.Length);
                w.Write(check);
                w.Write(data);
                w.Flush();
                return ms.ToArray();
            }
        }

        private static ulong Seed(string key)
        {
            unchecked
            {
                ulong s = 0xCBF29CE484222325;
                foreach (byte b in Encoding.UTF8.GetBytes(key))
                {
                    s = (s ^ b) * 0x100000001B3;
                }
                return s;
            }
        }

        private static ulong R(ulong seed, ulong n)
        {
            unchecked
            {
                ulong z = seed + (n + 1) * 0x9E3779B97F4A7C15;
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EB;
                return z ^ (z >> 31);
            }
        }
    }
}
