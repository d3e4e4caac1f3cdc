using System.IO;
using System.Text;

namespace ZalnoVel.Common
{
    public static class FileReader
    {
        /// <summary>
        /// Opens a text file for reading: a byte order mark decides its encoding, else UTF-8 when
        /// the start of the file is valid UTF-8, else the given encoding.
        /// </summary>
        public static StreamReader OpenFile(string path, Encoding encoding)
        {
            byte[] head = new byte[64 * 1024];
            int count;
            using (FileStream stream = File.OpenRead(path))
            {
                count = stream.Read(head, 0, head.Length);
            }
            if (IsUtf8(head, count))
            {
                encoding = new UTF8Encoding(false);
            }
            return new StreamReader(path, encoding, true);
        }

        private static bool IsUtf8(byte[] bytes, int count)
        {
            int i = 0;
            while (i < count)
            {
                byte b = bytes[i];
                int follow = b < 0x80 ? 0 : (b & 0xE0) == 0xC0 ? 1 : (b & 0xF0) == 0xE0 ? 2 : (b & 0xF8) == 0xF0 ? 3 : -1;
                if (follow < 0)
                {
                    return false;
                }
                for (int j = 1; j <= follow; j++)
                {
                    // A sequence cut off by the end of the sample still counts as UTF-8.
                    if (i + j < count && (bytes[i + j] & 0xC0) != 0x80)
                    {
                        return false;
                    }
                }
                i += follow + 1;
            }
            return true;
        }
    }
}
