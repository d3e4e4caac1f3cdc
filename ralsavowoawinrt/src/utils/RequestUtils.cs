using System;
using System.IO;
using System.Net;
using System.Text;

namespace ralsavo.woa.winrt.utils
{
    /// <summary>
    /// 请求辅助方法
    /// </summary>
    internal static class RequestUtils
    {
        /// <summary>
        /// Reads the stream to its end.
        /// </summary>
        public static byte[] ReadAsBytes(Stream input)
        {
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>
        /// The charset of the Content-Type header; UTF-8 when it is missing or unknown.
        /// </summary>
        public static Encoding GetContentEncoding(HttpWebResponse response)
        {
            var contentType = response.ContentType ?? string.Empty;
            var index = contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                try
                {
                    return Encoding.GetEncoding(contentType.Substring(index + 8).Split(';')[0].Trim().Trim('"'));
                }
                catch (ArgumentException)
                {
                }
            }
            return Encoding.UTF8;
        }

        /// <summary>
        /// Null bytes give null; a null encoding means UTF-8.
        /// </summary>
        public static string AsString(byte[] buffer, Encoding encoding)
        {
            if (buffer == null)
            {
                return null;
            }
            return (encoding ?? Encoding.UTF8).GetString(buffer);
        }
    }
}
