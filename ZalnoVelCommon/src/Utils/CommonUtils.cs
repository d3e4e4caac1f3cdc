using System;
using System.IO;
using System.Net;

namespace ZalnoVel.Common.Utils
{
    public static class CommonUtils
    {
        public static string UrlEncode(string text)
        {
            return WebUtility.UrlEncode(text ?? string.Empty);
        }

        /// <summary>
        /// Packs a version into one number: major, minor, build and revision in 2, 10, 10 and 10
        /// bits, so that later versions give larger numbers (1.1.5.139 is 1074795659).
        /// </summary>
        public static long GetVersionNo(Version version)
        {
            return ((long)version.Major << 30) | ((long)version.Minor << 20)
                | ((long)Math.Max(version.Build, 0) << 10) | (long)Math.Max(version.Revision, 0);
        }

        /// <summary>
        /// The name of a book's cover file in GlobalData.CoverPath.
        /// </summary>
        public static string GenCoverFileName(int rpId, int bookId)
        {
            return string.Format("{0}_{1}.jpg", rpId, bookId);
        }

        /// <summary>
        /// The path of a chapter package below GlobalData.SnbPath.
        /// </summary>
        public static string GenSnbPath(int rpId, int bookId, int chapterId)
        {
            return string.Format("{0}_{1}\\{2}.snb", rpId, bookId, chapterId);
        }

        public static string TrimHtmlEntities(string text)
        {
            return text == null ? null : WebUtility.HtmlDecode(text).Trim();
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Moves a file, replacing the target; the target's folder is made if missing. A missing
        /// source moves nothing.
        /// </summary>
        public static void MoveFile(string source, string target)
        {
            if (!File.Exists(source))
            {
                return;
            }
            string folder = Path.GetDirectoryName(target);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            if (File.Exists(target))
            {
                File.Delete(target);
            }
            File.Move(source, target);
        }
    }
}
