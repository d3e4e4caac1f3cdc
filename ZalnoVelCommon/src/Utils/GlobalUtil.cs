using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Text;
using System.Media;
using System.Security.Cryptography;
using System.Management;
using Microsoft.Win32;
using System.Diagnostics;
using System.Dynamic;
using System.Text.RegularExpressions;
using System.Drawing;
namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// All members are static. The cached path fields hold an empty string to mean "not resolved
    /// yet".
    /// </summary>
    public class GlobalUtil
    {
        /// <summary>
        /// 最低100mb
        /// </summary>
        public const long DRIVER_SPACE_LOWEST = 104857600;
        public const long Prompt_DRIVER_SPACE_LOWEST = 314572800;

        #region field

        /// <summary>
        /// GetAppPath, GetAppDataPath and GetPublicAppDataPath fill these on their first successful
        /// call and return the cached value afterwards, so a folder resolved once is not checked on
        /// disk again.
        /// </summary>
        private static string s_AppPath = "";
        private static string s_AppDataPath = "";
        private static string s_PublicAppDataPath = "";
        /// <summary>
        /// Only major and minor are set, so IsAboveXP compares two-part versions, and 5.1 itself
        /// does not count as above.
        /// </summary>
        private static Version xpVersion = new Version(5, 1);
        public static readonly object s_SaveXmlLock = new object();
        /// <summary>
        /// Upper bound on the numbered suffixes GetNewFilePath tries before giving up; it is public
        /// and mutable, so a change affects every later call.
        /// </summary>
        public static int s_MaxRepeat = 999;
        private static string[] filter = new string[] { ";", ":", "\\", "/", "*", "?", "\"", "<", ">", "|" };

        /// <summary>
        /// Inclusive limits: IsExceedMaxFolderPathLength and IsExceedMaxFilePathLength report true
        /// only for lengths strictly greater than these. They are public, non-readonly fields, so
        /// changing them changes every later check.
        /// </summary>
        public static int MaxFolderPathLength = 247;
        public static int MaxFilePathLength = 259;

        /// <summary>
        /// Frees a GDI handle. ConvertBitmapToBitmapSource calls it in a finally block to release
        /// the HBITMAP that Bitmap.GetHbitmap creates, which the garbage collector does not
        /// reclaim.
        /// </summary>
        [DllImport("gdi32")]
        public static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Native overload that fills the caller's StringBuilder. It shares its name with the
        /// managed GetOSVersion() below, which GetDeviceID uses; the argument list decides which
        /// one a call binds to.
        /// </summary>
        [DllImport("HardwareInfo.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetOSVersion([MarshalAs(UnmanagedType.LPWStr)] StringBuilder osVersion);
        #endregion

        /// <summary>
        /// Checks the drive that holds the machine-wide data folder, taking the drive from the
        /// path's first character (the letter in "C:\..."). Returns false only when the drive is
        /// ready and its free space for the current user is below lowestSpace; an empty data path
        /// or a drive that is not ready counts as enough. Example: with lowestSpace 104857600 and
        /// 80 MB free, the result is false.
        /// </summary>
        public static bool IsDiskAvailableFreeSpaceEnough(long lowestSpace)
        {
            string commonAppDataPath = GlobalUtil.GetPublicAppDataPath();
            if (!string.IsNullOrEmpty(commonAppDataPath))
            {
                DriveInfo driveInfo = new DriveInfo(commonAppDataPath.Substring(0, 1));
                if (driveInfo != null && driveInfo.IsReady && driveInfo.AvailableFreeSpace < lowestSpace)
                {
                    return false;
                }

                return true;
            }
            return true;
        }

        public static string GetStringFromUtf8Str(string utf8string)
        {
            string showasstr = String.Empty;  //后面要显示的字符串
            UTF8Encoding u = new UTF8Encoding();
            byte[] bt;
            //循环得到每个\uXXXX转换成字符显示
            int indexstart = 0;
            int indexEnd = 0;
            while (indexstart < utf8string.Length)
            {
                // An escape needs six characters from indexstart: the two-character marker plus
                // four digits.
                if (indexstart + 6 <= utf8string.Length && utf8string.Substring(indexstart, 2) == "\\u")
                {
                    bt = GlobalUtil.GetUtf8Bytes(utf8string.Substring(indexstart + 2, 4), 0);
                    showasstr += u.GetString(bt);
                    indexstart = indexstart + 6;
                    continue;
                }
                else
                {
                    // Copies everything up to the next marker, or to the end of the input when
                    // there is none.
                    indexEnd = utf8string.IndexOf("\\u", indexstart);
                    if (indexEnd == -1)
                    {
                        indexEnd = utf8string.Length;
                    }
                    showasstr += utf8string.Substring(indexstart, indexEnd - indexstart);
                    indexstart = indexEnd;
                }
            }
            bt = null;
            u = null;

            return showasstr;
        }

        /// <summary>
        /// Replaces numeric character references of the form &amp;#...;, decimal or x-prefixed hex,
        /// and copies the rest. indexstart marks the start of text not yet copied and indexsttmp
        /// the next "&amp;#". Example: "A&amp;#x4E2D;B" copies "A", decodes hex 4E2D to bytes E4 B8
        /// AD, then copies "B". Named references such as "&amp;amp;" stay as they are, since only
        /// "&amp;#" is searched for.
        /// </summary>
        public static string GetStringFromUnicodeStr(string unicodestring)
        {
            string showasstr = string.Empty;  //后面要显示的字符串
            UTF8Encoding u = new UTF8Encoding();
            byte[] bt;
            //循环得到每个&#XXXX;转换成字符显示
            int indexstart = 0;
            int indexsttmp = 0;
            int indexEnd = 0;

            indexsttmp = unicodestring.IndexOf("&#", indexstart);         //从0开始找
            while (indexsttmp != -1)
            {
                // An "&#" with no later ";" ends the loop, and the rest is copied as it stands.
                indexEnd = unicodestring.IndexOf(";", indexsttmp + 2);
                if (indexEnd == -1)
                {
                    break;
                }
                showasstr += unicodestring.Substring(indexstart, indexsttmp - indexstart);
                // The digits between "&#" and ";" are parsed as decimal (type 1), so "&#20013;" is
                // code point 20013; an "x" or "X" prefix marks hex digits (type 0).
                string entity = unicodestring.Substring(indexsttmp + 2, indexEnd - indexsttmp - 2);
                bt = (entity.StartsWith("x") || entity.StartsWith("X")) ? GetUtf8Bytes(entity.Substring(1), 0) : GetUtf8Bytes(entity, 1);
                showasstr += u.GetString(bt);
                indexstart = indexEnd + 1;
                indexsttmp = unicodestring.IndexOf("&#", indexstart);
            }
            // Copies the tail after the last reference, or the whole input when no reference was
            // found.
            showasstr += unicodestring.Substring(indexstart);
            bt = null;
            u = null;

            return showasstr;
        }

        /// <summary>
        /// 获取Windows操作系统版本号
        /// </summary>
        /// <returns></returns>
        public static string GetOSVersion()
        {
            // Strips the leading product words from VersionString, so "Microsoft Windows NT
            // 6.1.7601 Service Pack 1" becomes "NT 6.1.7601 Service Pack 1"; a string with any
            // other prefix is returned whole.
            if (Environment.OSVersion.VersionString == null)
                return "Unknown";
            return Environment.OSVersion.VersionString.Replace("Microsoft Windows ", String.Empty);
        }

        static string s_deviceID;
        /// <summary>
        /// Builds "PC|&lt;processor id&gt;|&lt;OS version&gt;" once and reuses it. The built string
        /// is never empty, so an empty processor id is cached too and gives "PC||...".
        /// </summary>
        public static string GetDeviceID()
        {
            if (String.IsNullOrEmpty(s_deviceID))
            {
                s_deviceID = "PC|" + GetProcessorID() + "|" + GetOSVersion();
            }
            return s_deviceID;
        }

        /// <summary>
        /// 获取CPUID号
        /// </summary>
        /// <returns></returns>
        public static String GetProcessorID()
        {
            // Reads the processorid property of WMI's win32_processor class and stops at the first
            // instance, so one id stands for the machine even when it has several processors. With
            // no instances, the result stays empty.
            string result = String.Empty;
            ManagementClass managementClass = new ManagementClass("win32_processor");
            ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                result = managementObject["processorid"].ToString(); break;
            }
            return result;
        }

        /// <summary>
        /// 是否高于XP系统
        /// </summary>
        /// <returns></returns>
        public static bool IsAboveXP()
        {
            // Build and revision are dropped, so only major.minor is compared: 5.1 gives false,
            // while 5.2 and 6.0 give true.
            return new Version(Environment.OSVersion.Version.Major,
                Environment.OSVersion.Version.Minor) > xpVersion;
        }

        /// <summary>
        /// 得到UTF8编码字符的的Byte值
        /// </summary>
        /// <param name="unicodestring">XXXX相当于UTF8编码字符前两个字节的一个16进制的编码值</param>
        /// <param name="nType">XXXX的字符串输入表示形式（0--以16进制为基础的字符串，1--省略&和#的以10进制为基础的字符串）</param>
        /// <returns>UTF8编码的字符对应的Byte数组值</returns>
        public static byte[] GetUtf8Bytes(string unicodestring, int nType)
        {
            // Encodes one code point as UTF-8 by hand. nType 0 reads hex digits (Convert.ToInt32
            // with base 16 accepts the added "0x"), and nType 1 reads decimal; any other nType
            // leaves the value at 0 and yields a single zero byte. The byte count is chosen by
            // range: below 0x80 one byte, below 0x800 two, below 0x10000 three, below 0x200000
            // four, below 0x4000000 five, and six otherwise. Example: 0xE9 is below 0x800, giving
            // (0xE9 >> 6) | 0xC0 = 0xC3 and (0xE9 & 0x3F) | 0x80 = 0xA9.
            long charvalue = 0;
            if (nType == 0)
            {
                charvalue = Convert.ToInt32("0x" + unicodestring, 16);            //转换成UTF8对应的正14位二进制组成的编码
            }
            else if (nType == 1)
            {
                charvalue = long.Parse(unicodestring);
            }

            byte[] bt = null;
            //分析转换后的UTF码的大小，得到content中实际存储数据的有效size，存储到对应的byte[]数组中
            if (charvalue < 0x80)
            {
                bt = new byte[1];
                bt[0] = (byte)(charvalue & 0x7F);
            }
            else if (charvalue < 0x800)                   //2字节最小UTF码
            {
                // Two-byte form 110xxxxx 10xxxxxx: the top five of eleven bits go first, then the
                // low six.
                bt = new byte[2];
                bt[0] = (byte)((charvalue >> 6 & 0x1F) | 0xC0); //取得左边5个二进制，固定开始标志110；取得左边第二个2位六进制
                bt[1] = (byte)((charvalue & 0x3F) | 0x80);             //取得右边6个二进制，固定开始标志为10；
            }
            else if (charvalue < 0x10000)                      //3字节最小UTF码
            {
                // Three-byte form 1110xxxx 10xxxxxx 10xxxxxx; for 0x4E2D this gives E4, B8, AD.
                bt = new byte[3];
                bt[0] = (byte)((charvalue >> 12 & 0x0F) | 0xE0);  //取得最左边4个二进制，固定开始标志1110；取得左边第二个2个6进制
                bt[1] = (byte)((charvalue >> 6 & 0x3F) | 0x80);       //取得左边第三个六进制，固定开始标志10
                bt[2] = (byte)((charvalue & 0x3F) | 0x80);             //取得右边第六个6进制，固定开始标志10
            }
            else if (charvalue < 0x200000)                      //4字节最小UTF码
            {
                // Four-byte form 11110xxx followed by three continuation bytes of six data bits
                // each.
                bt = new byte[4];
                bt[0] = (byte)((charvalue >> 18 & 0x07) | 0xF0); //取得最左边3个二进制，固定开始标志为11110
                bt[1] = (byte)((charvalue >> 12 & 0x3F) | 0x80);       //取得左边第四个六进制
                bt[2] = (byte)((charvalue >> 6 & 0x3F) | 0x80);       //取得左边第二个六进制
                bt[3] = (byte)((charvalue & 0x3F) | 0x80);             //为右边第六个6进制
            }
            else if (charvalue < 0x4000000)                     //5字节最小UTF码
            {
                // Each continuation byte, here as in the shorter forms, keeps its 10 prefix by
                // OR-ing 0x80 onto six data bits taken from the shifted value.
                bt = new byte[5];
                bt[0] = (byte)((charvalue >> 24 & 0x03) | 0xF8);  //取得最左边2个二进制，固定开始标志为3个1110
                bt[1] = (byte)((charvalue >> 18 & 0x3F) | 0x80);        //取得左边第五个六进制
                bt[2] = (byte)((charvalue >> 12 & 0x3F) | 0x80);       //取得左边第四个六进制
                bt[3] = (byte)((charvalue >> 6 & 0x3F) | 0x80);       //取得左边第二个六进制
                bt[4] = (byte)((charvalue & 0x3F) | 0x80);             //为右边第六个6进制
            }
            else                                             //6字节最小UTF码
            {
                bt = new byte[6];
                bt[0] = (byte)((charvalue >> 30 & 0x01) | 0xFC);    //得到最左边1个二进制，1110
                bt[1] = (byte)((charvalue >> 24 & 0x3F) | 0x80);         //取得左边的第六个六进制
                bt[2] = (byte)((charvalue >> 18 & 0x3F) | 0x80);         //取得左边第五个六进制
                bt[3] = (byte)((charvalue >> 12 & 0x3F) | 0x80);        //取得左边第四个六进制
                bt[4] = (byte)((charvalue >> 6 & 0x3F) | 0x80);        //取得左边第二个六进制
                bt[5] = (byte)((charvalue & 0x3F) | 0x80);              //取得右边的第六个六进制
            }
            return bt;
        }

        /// <summary>
        /// Returns 0 when TryParse fails, which covers null, empty, malformed or out-of-range text,
        /// so a 0 result does not tell a parsed "0" from bad input. StringToInt and StringToDouble
        /// below follow the same rule. All three parse with the current culture, which matters for
        /// the decimal separator in StringToDouble.
        /// </summary>
        public static long StringToLong(string strPaser)
        {
            long value = 0;
            bool bRet = Int64.TryParse(strPaser, out value);
            if (!bRet)
            {
                return 0;
            }

            return value;
        }

        public static int StringToInt(string strPaser)
        {
            int value = 0;
            bool bRet = Int32.TryParse(strPaser, out value);
            if (!bRet)
            {
                return 0;
            }

            return value;
        }

        public static double StringToDouble(string strPaser)
        {
            double value = 0;
            Boolean bRet = double.TryParse(strPaser, out value);
            if (!bRet)
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// Uses the folder of the assembly that contains this class, which can differ from the
        /// executable's folder when this library is loaded from elsewhere. A null from
        /// GetDirectoryName leaves the cache empty, so the lookup repeats on the next call.
        /// </summary>
        public static string GetAppPath()
        {
            if (String.IsNullOrEmpty(s_AppPath))
            {
                s_AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }

            if (s_AppPath == null)
            {
                return string.Empty;
            }

            return s_AppPath;
        }

        /// <summary>
        /// Returns the per-user roaming data folder, created if missing and then cached. When the
        /// version check matches (major at most 5 with minor 0), the application folder is used
        /// instead. If creating the directory throws, the error is logged and empty is returned;
        /// the field already holds the path by then, so later calls return that path without trying
        /// to create it again.
        /// </summary>
        public static string GetAppDataPath()
        {
            if (String.IsNullOrEmpty(s_AppDataPath))
            {
                //win2k32
                if (Environment.OSVersion.Version.Major <= 5
                    && Environment.OSVersion.Version.Minor < 1)
                {
                    s_AppDataPath = GetAppPath();
                }
                else
                {
                    try
                    {
                        s_AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SELRAVIK\ZalnoVel";
                        if (!Directory.Exists(s_AppDataPath))
                        {
                            Directory.CreateDirectory(s_AppDataPath);
                        }
                    }
                    catch (Exception e)
                    {
                        GlobalTrace.CommonLog.Error("[ERROR][GetAppDataPath]: " + e.Message);
                        return String.Empty;
                    }
                }
            }
            return s_AppDataPath;
        }

        /// <summary>
        /// Same flow as GetAppDataPath, but rooted at the machine-wide CommonApplicationData
        /// folder, so all users share it. IsDiskAvailableFreeSpaceEnough measures the drive this
        /// path is on.
        /// </summary>
        public static string GetPublicAppDataPath()
        {
            if (String.IsNullOrEmpty(s_PublicAppDataPath))
            {
                //win2k32
                if (Environment.OSVersion.Version.Major <= 5
                    && Environment.OSVersion.Version.Minor < 1)
                {
                    s_PublicAppDataPath = GetAppPath();
                }
                else
                {
                    try
                    {
                        s_PublicAppDataPath = System.Environment.GetFolderPath
                            (System.Environment.SpecialFolder.CommonApplicationData) + @"\SELRAVIK\ZalnoVel";
                        if (!Directory.Exists(s_PublicAppDataPath))
                        {
                            Directory.CreateDirectory(s_PublicAppDataPath);
                        }
                    }
                    catch (Exception e)
                    {
                        GlobalTrace.CommonLog.Error("[ERROR][GetPublicAppDataPath]: " + e.Message);
                        return String.Empty;
                    }
                }
            }
            return s_PublicAppDataPath;
        }

        /// <summary>
        /// Returns the per-user data folder plus "Users\", always ending in a backslash because
        /// GetExtractDirPath appends one. The folder is checked and created on demand at every
        /// call; empty is returned when the data folder is unavailable or creation fails.
        /// </summary>
        public static string GetUsersPath()
        {
            string appPath = GetAppDataPath();
            if (String.IsNullOrEmpty(appPath))
            {
                return String.Empty;
            }
            string usersDir = GetExtractDirPath(appPath) + @"Users\";
            try
            {
                if (!Directory.Exists(usersDir))
                {
                    Directory.CreateDirectory(usersDir);
                }
            }
            catch (Exception)
            {
                GlobalTrace.CommonLog.Error("Create Users Folder Error");
                return String.Empty;
            }

            return usersDir;
        }

        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// Takes the parent of the System folder (C:\Windows\System32 gives C:\Windows), appends
        /// explorer.exe, and returns the result only if that file exists.
        /// </summary>
        public static string GetExplorerPath()
        {
            string explorerPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            if (String.IsNullOrEmpty(explorerPath))
            {
                return String.Empty;
            }
            explorerPath = Path.GetDirectoryName(explorerPath) + @"\explorer.exe";
            if (File.Exists(explorerPath))
            {
                return explorerPath;
            }
            return String.Empty;
        }

        /// <summary>
        /// Runs a full collection and waits for finalizers, so objects those finalizers release can
        /// be collected later. On NT it then calls SetProcessWorkingSetSize with -1 for both sizes,
        /// which asks Windows to trim the process working set; that moves pages out of RAM but
        /// frees no managed memory.
        /// </summary>
        public static void ForceGC()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                NativeMethods.SetProcessWorkingSetSize(
                    System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        /// <summary>
        /// 使子窗口居中显示在父窗口
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pSelf"></param>
        public static void ShowWindowCenter(Window pParent, Window pSelf)
        {
            //a. 屏幕为父窗口时
            double parentWidth = 0.0;
            // Both windows' Width and Height properties are used, not their rendered sizes.
            // Example: a parent 800×600 at (100, 50) and a child 400×300 give Left 300 and Top
            // 200. With no parent, the work area's size is used with an origin of (0, 0).
            double parentHeight = 0.0;
            double parentLeft = 0.0;
            double parentTop = 0.0;
            if (pParent == null)
            {
                Rect rect = SystemParameters.WorkArea;
                parentWidth = rect.Width;
                parentHeight = SystemParameters.WorkArea.Height;
            }
            //b. 父窗口为真实窗口
            else
            {
                parentWidth = pParent.Width;
                parentHeight = pParent.Height;
                parentLeft = pParent.Left;
                parentTop = pParent.Top;
            }
            pSelf.Left = parentLeft + (parentWidth - pSelf.Width) / 2;
            pSelf.Top = parentTop + (parentHeight - pSelf.Height) / 2;
            // Owner is set before Show, so the child is shown modeless as an owned window of the
            // parent, or unowned when the parent is null.
            pSelf.Owner = pParent;
            pSelf.Show();
        }

        /// <summary>
        /// 将窗口带到最前
        /// </summary>
        /// <param name="pWnd"></param>
        public static void BringWindowToTop(Window pWnd)
        {
            // A hidden window is shown first because WindowInteropHelper yields a zero handle
            // until the window has been shown, and ForceForegroundWindow needs a real handle.
            if (pWnd == null)
            {
                return;
            }

            if (!pWnd.IsVisible)
            {
                pWnd.Show();
            }
            ForceForegroundWindow(pWnd);
        }

        /// <summary>
        /// 获取标准的dir路径
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static string GetStandardDirPath(string dirPath)
        {
            // Appends a trailing backslash and then strips it again: "D:\Books" and "D:\Books\"
            // both give "D:\Books", while a root such as "C:" or "C:\" returns "C:\" with its
            // backslash kept. Input shorter than two characters gives empty. GetNewFilePath also
            // passes file paths through here; they come back unchanged unless they end in a
            // backslash.
            if (string.IsNullOrEmpty(dirPath))
            {
                return string.Empty;
            }
            if (dirPath.Length < 2)
            {
                return string.Empty;
            }

            if (dirPath[dirPath.Length - 1] != '\\')
            {
                dirPath += '\\';
            }

            string folderRoot = Path.GetPathRoot(dirPath);
            if (folderRoot == dirPath)
            {
                return dirPath;
            }

            // For a path ending in a backslash, GetDirectoryName returns the same path without
            // that backslash, which is how the separator is removed.
            return Path.GetDirectoryName(dirPath);
        }

        /// <summary>
        /// 获取文件夹名称
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static string GetFolderName(string dirPath)
        {
            // Example: "C:\Books\Novels\" and "C:\Books\Novels" both give "Novels".
            if (string.IsNullOrEmpty(dirPath))
            {
                return string.Empty;
            }
            // A trailing backslash is dropped before GetFileName takes the last segment; a drive
            // root such as "C:\" gives "C:".
            if (dirPath[dirPath.Length - 1] == '\\')
            {
                string trimmed = dirPath.Substring(0, dirPath.Length - 1);
                string name = Path.GetFileName(trimmed);
                return string.IsNullOrEmpty(name) ? trimmed : name;
            }
            return Path.GetFileName(dirPath);
        }

        public static string GetExtractDirPath(string dirPath)
        {
            // Unlike GetStandardDirPath, this guarantees a trailing backslash, so callers such as
            // GetUsersPath can append a name by plain concatenation. "C:" becomes "C:\" and "C:\a"
            // becomes "C:\a\"; input shorter than two characters gives empty.
            if (string.IsNullOrEmpty(dirPath))
            {
                return string.Empty;
            }

            if (dirPath.Length < 2)
            {
                return string.Empty;
            }

            if (dirPath[dirPath.Length - 1] != '\\')
            {
                dirPath += '\\';
            }

            return dirPath;
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="dirPath"></param>
        public static bool CreateDirectory(string dirPath)
        {
            try
            {
                // A plain file already at the path is deleted first, because a directory cannot be
                // created where a file of that name exists. Returns true when the directory
                // already existed or was created, and false on any exception, including a failed
                // delete.
                if (File.Exists(dirPath))
                {
                    File.Delete(dirPath);
                }

                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 删除文件至回收站
        /// </summary>
        /// <param name="filePath"></param>
        public static int SendToRecycleBin(string filePath)
        {
            // Returns the value SHFileOperation gives, where 0 means success; the non-NT branch
            // returns 0 after its delete.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // No shell and no recycle bin: the folder is deleted.
                Directory.Delete(filePath, true);
                return 0;
            }
            NativeMethods.SHFILEOPSTRUCT op = new NativeMethods.SHFILEOPSTRUCT();
            op.wFunc = FO_DELETE;
            op.fFlags = (ushort)(FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_SILENT | FOF_NOERRORUI);
            // SHFileOperation reads pFrom as a list of null-terminated paths ended by an empty
            // entry, so a single path needs two trailing nulls.
            op.pFrom = filePath + '\0' + '\0';
            return NativeMethods.SHFileOperation(ref op);
        }

        //定义常用操作
        private const uint FO_DELETE = 3;         //删除
        private const ushort FOF_ALLOWUNDO = 0x0040; //允许撤销；若设置而又不能撤销类型的删除，则所有文件移入回收站
        private const ushort FOF_NOCONFIRMATION = 0x0010; //对所有应答“是”，但不对文件夹和其它操作的影响产生影响
        private const ushort FOF_SILENT = 0x0004;   //不创建进度显示项
        private const ushort FOF_NOERRORUI = 0x0400;  //禁止指出错信息

        /// <summary>
        /// 一键优化图标
        /// </summary>
        public static void RebuildIconCache()
        {
            // Sends one shell change notification with fixed event and flag values and no item
            // pointers; no result is checked.
            NativeMethods.SHChangeNotify(0x08000000, 0x1000, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// 打印Logical树
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="obj"></param>
        public static void PrintLogicalTree(int depth, object obj)
        {
            // Walks the logical tree depth first, adding one to depth per level. Logical children
            // that are not a DependencyObject, such as plain strings, end their branch.
            if (!(obj is DependencyObject))
            {
                return;
            }
            foreach (object child in LogicalTreeHelper.GetChildren((DependencyObject)obj))
            {
                PrintLogicalTree(depth + 1, child);
            }
        }

        public static void PrintVisualTree(int depth, DependencyObject obj)
        {
            // Visits visual children by index, depth first. Unlike the logical walk it needs a
            // DependencyObject, and a null obj throws inside GetChildrenCount.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                PrintVisualTree(depth + 1, VisualTreeHelper.GetChild(obj, i));
            }
        }

        /// <summary>
        /// 判断窗体是不是模态
        /// </summary>
        /// <param name="wnd"></param>
        /// <returns></returns>
        public static bool IsModel(Window wnd)
        {
            // Reads the private _showingAsDialog field of Window by reflection, so it depends on
            // that WPF internal name. If GetField finds no such field, the call throws
            // NullReferenceException.
            return (bool)typeof(Window).GetField("_showingAsDialog",
                   BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wnd);
        }

        /// <summary>
        /// 强制把窗口带到前端
        /// </summary>
        /// <param name="wnd"></param>
        /// <returns></returns>
        public static bool ForceForegroundWindow(Window wnd)
        {
            // Returns true at once when the window is already in the foreground. Otherwise, when
            // the window's thread differs from the foreground window's thread, their input is
            // attached so the two threads share input state during SetForegroundWindow, and it is
            // detached afterwards. The return value is SetForegroundWindow's; the ShowWindow call
            // after it picks its command by whether the window is minimized and does not change
            // the result.
            IntPtr hWnd = new WindowInteropHelper(wnd).Handle;
            IntPtr foreWnd = NativeMethods.GetForegroundWindow();
            if (hWnd == foreWnd)
            {
                return true;
            }
            bool bRet = false;
            // Passing zero as the second argument means the process id is not wanted; only the
            // thread id is returned.
            uint foreThreadID = NativeMethods.GetWindowThreadProcessId(foreWnd, IntPtr.Zero);
            uint threadID = NativeMethods.GetWindowThreadProcessId(hWnd, IntPtr.Zero);
            if (threadID != foreThreadID)
            {
                NativeMethods.AttachThreadInput(foreThreadID, threadID, 1);
                bRet = NativeMethods.SetForegroundWindow(hWnd);
                NativeMethods.AttachThreadInput(foreThreadID, threadID, 0);
            }
            else
            {
                bRet = NativeMethods.SetForegroundWindow(hWnd);
            }

            //IsIconic
            if (NativeMethods.IsIconic(hWnd))
            {
                NativeMethods.ShowWindow(hWnd, 9);
            }
            else
            {
                NativeMethods.ShowWindow(hWnd, 5);
            }

            return bRet;
        }

        /// <summary>
        /// 强制把窗口带到前端
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        public static bool ForceForegroundWindow(IntPtr hwnd)
        {
            // Same steps as the Window overload, for a raw handle, so it also works for windows
            // not wrapped by a WPF Window. The handle goes straight to the native calls without
            // any check.
            IntPtr foreWnd = NativeMethods.GetForegroundWindow();
            if (hwnd == foreWnd)
            {
                return true;
            }
            bool bRet = false;
            uint threadID = NativeMethods.GetWindowThreadProcessId(hwnd, IntPtr.Zero);
            uint foreThreadID = NativeMethods.GetWindowThreadProcessId(foreWnd, IntPtr.Zero);
            if (threadID != foreThreadID)
            {
                NativeMethods.AttachThreadInput(foreThreadID, threadID, 1);
                bRet = NativeMethods.SetForegroundWindow(hwnd);
                NativeMethods.AttachThreadInput(foreThreadID, threadID, 0);
            }
            else
            {
                bRet = NativeMethods.SetForegroundWindow(hwnd);
            }

            //IsIconic
            if (NativeMethods.IsIconic(hwnd))
            {
                NativeMethods.ShowWindow(hwnd, 9);
            }
            else
            {
                NativeMethods.ShowWindow(hwnd, 5);
            }

            return bRet;
        }

        /// <summary>
        /// 设置密码框选中文字
        /// 
        /// 密码框两个selection方法都是internal,所以调用起来比较麻烦
        /// </summary>
        /// <param name="passwordBox"></param>
        /// <param name="start"></param>
        /// <param name="length"></param>
        public static void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            // PasswordBox has no public way to select text, so its non-public Select is invoked by
            // reflection with start and length boxed as ints. GetMethod looks it up by name only,
            // and the call throws if no such method is found.
            passwordBox.GetType().GetMethod(
                "Select", BindingFlags.Instance | BindingFlags.NonPublic
                ).Invoke(passwordBox, new object[] { start, length });
        }

        public static ImageSource GetImageSource(string imageFile)
        {
            // BeginInit and EndInit bracket the settings, so decoding starts only after all of
            // them are set. OnLoad reads the whole image into memory at EndInit, so the file is
            // not held open afterwards. imageFile must be an absolute path or URI, or the Uri
            // constructor throws.
            BitmapImage source = new BitmapImage();
            source.BeginInit();
            source.UriSource = new Uri(imageFile);
            source.CacheOption = BitmapCacheOption.OnLoad;
            source.EndInit();
            return source;
        }

        public static ImageSource GetImageSource(string imageFile, int decodeWidth)
        {
            BitmapImage source = new BitmapImage();
            source.BeginInit();
            source.UriSource = new Uri(imageFile);
            source.CacheOption = BitmapCacheOption.OnLoad;
            // Decoding at a smaller width saves memory; with no DecodePixelHeight set, the height
            // is scaled to keep the aspect ratio.
            source.DecodePixelWidth = decodeWidth;
            source.EndInit();
            return source;
        }

        /// <summary>
        /// 获取新文件路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetNewFilePath(string path)
        {
            // Finds a free name by inserting -1, -2, ... before the extension. Example: if
            // "C:\a\b.txt" and "b-1.txt" exist and "b-2.txt" does not, "C:\a\b-2.txt" is returned.
            // A path with no directory or no file-name part, such as a drive root, gives empty.
            path = GetStandardDirPath(path); //格式化，去掉后面的反斜杠
            string dir = Path.GetDirectoryName(path);
            string fileName = Path.GetFileNameWithoutExtension(path);
            string fileExt = Path.GetExtension(path);

            if (string.IsNullOrEmpty(dir) || string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            int repeat = 0;
            // The postfix repeat++ counts each taken name. If b-999 is free, the loop ends with
            // repeat at 999 and returns it; if b-999 is also taken, the next check fails while
            // repeat becomes 1000, which the test below turns into empty.
            while (File.Exists(path) && ((repeat++) < s_MaxRepeat))
            {
                path = Path.Combine(dir, string.Format("{0}-{1}{2}", fileName, repeat, fileExt));
            }

            if (repeat > s_MaxRepeat)
            {
                return string.Empty;
            }
            return path;
        }

        /// <summary>
        /// 使用媒体播放器播放提示音乐
        /// </summary>
        /// <param name="filePath"></param>
        public static void PlayMusicTip(string filePath)
        {
            // A missing file is ignored without logging. SoundPlayer.Play plays a WAV file without
            // blocking the caller, and exceptions from creating or starting the player are logged.
            if (File.Exists(filePath))
            {
                try
                {
                    SoundPlayer sp = new SoundPlayer(filePath);
                    sp.Play();
                }
                catch (Exception)
                {
                    GlobalTrace.CommonLog.Error("Error in playing music tip");
                }
            }
        }

        public static string GetPhotoMd5(string imagePath)
        {
            // Hashes any file's contents, not only images, opening the file with FileShare.Read so
            // other readers can keep it open. The result is 32 lowercase hex characters, two per
            // hash byte via "x2", or null on any error. The finally block closes the stream even
            // on the early return in the catch.
            FileStream fs = null;
            string strRet = null;
            try
            {
                fs = new FileStream(imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(fs);
                StringBuilder sbmd5 = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sbmd5.Append(hash[i].ToString("x2"));
                }
                strRet = sbmd5.ToString();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

            return strRet;
        }

        /// <summary>
        /// 上传的文件的文件类型限制
        /// </summary>
        /// <param name="sExtensionName"></param>
        /// <returns></returns>
        public static bool UploadFileExtensionName(string sExtensionName)
        {
            // Expects the extension with its leading dot, as Path.GetExtension returns it: ".PNG"
            // passes but "png" fails. ToLower makes the comparison case-insensitive, and a null
            // argument throws.
            if (sExtensionName.ToLower() == ".jpg" || sExtensionName.ToLower() == ".jpeg" ||
                    sExtensionName.ToLower() == ".jpe" || sExtensionName.ToLower() == ".jfif" ||
                    sExtensionName.ToLower() == ".gif" || sExtensionName.ToLower() == ".png" ||
                    sExtensionName.ToLower() == ".bmp")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 是否为磁盘满的异常
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool IsOutOfDiskSpaceException(Exception ex)
        {
            // Only IOException and its subclasses can match. The HRESULT is read from the
            // non-public _HResult field by reflection and compared with one fixed value; any other
            // code gives false.
            if (ex == null || !(ex is IOException))
            {
                return false;
            }
            int errCode = (int)typeof(IOException).GetField("_HResult", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ex);

            if (errCode == unchecked((int)0x80070070))
            {
                return true;
            }

            return false;
        }

        public static String GetStringByID(String id)
        {
            // Looks a string resource up in the application's resources. Returns empty when there
            // is no Application, when the key is missing, when the resource is not a string (the
            // as cast gives null) or when the lookup throws.
            if (Application.Current == null)
            {
                return String.Empty;
            }

            String str = String.Empty;
            try
            { str = Application.Current.Resources[id] as String; }
            catch (Exception)
            {

            }

            if (String.IsNullOrEmpty(str))
            {
                return String.Empty;
            }
            return str;
        }

        /// <summary>
        /// 检查文件关联情况
        /// </summary>
        /// <param name="sFileExt"></param>
        /// <returns></returns>
        public static bool CheckFileBinding(string sFileExt)
        {
            // Delegates to CheckPhoebeBinding and returns its answer.
            if (CheckPhoebeBinding(sFileExt))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 简单检查某文件是否关联到Phoebe
        /// </summary>
        /// <param name="sFileExt"></param>
        /// <returns></returns>
        private static bool CheckPhoebeBinding(string sFileExt)
        {
            // Gets the extension's registry key through GetFileExtKey with bIsforGetValue true,
            // then checks the Progid value and after it the Application value for the literal
            // name; Contains is case-sensitive. A value that is not a string makes the cast throw,
            // and the catch turns that into false.
            string sValue = sFileExt.ToLower();

            RegistryKey regKey = null;

            try
            {
                regKey = GetFileExtKey(sValue, true);
                if (regKey == null)
                {
                    return false;
                }
                //pdgfile
                sValue = (string)regKey.GetValue("Progid");
                if (sValue != null && sValue.Contains("Phoebe"))
                {
                    return true;
                }
                //pdcfile
                sValue = (string)regKey.GetValue("Application");
                if (sValue != null && sValue.Contains("Phoebe"))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("[ERROR][When Check File Ext Bind]: " + e.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Passes isForceCreate false, so a missing UserChoice key is never created on this path.
        /// </summary>
        private static RegistryKey GetFileExtKey(string fileExt, bool bIsforGetValue)
        {
            return GetFileExtKey(fileExt, false, bIsforGetValue);
        }

        /// <summary>
        /// Resolves a key under HKEY_CURRENT_USER\...\FileExts\&lt;ext&gt;. On major version 5 or
        /// below, it opens the extension key writable. Otherwise, with bIsforGetValue true, it
        /// opens UserChoice read-only and, if that is missing, either creates UserChoice
        /// (isForceCreate) or opens the extension key writable. With bIsforGetValue false, it
        /// deletes UserChoice and creates it again empty, so that call changes the registry. Errors
        /// are logged and give null.
        /// </summary>
        private static RegistryKey GetFileExtKey(string fileExt, bool isForceCreate, bool bIsforGetValue)
        {
            fileExt = fileExt.ToLower();
            RegistryKey topKey = Registry.CurrentUser;
            try
            {
                if (Environment.OSVersion.Version.Major <= 5)
                {
                    topKey = topKey.OpenSubKey(
                        @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + fileExt, true);
                }
                else
                {
                    if (bIsforGetValue)
                    {
                        topKey = topKey.OpenSubKey(
                            @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + fileExt + @"\UserChoice");
                        if (topKey == null)
                        {
                            topKey = Registry.CurrentUser;

                            if (isForceCreate)
                            {
                                topKey = topKey.CreateSubKey(
                                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + fileExt + @"\UserChoice");
                            }
                            else
                            {
                                topKey = topKey.OpenSubKey(
                                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + fileExt, true);
                            }
                        }
                    }
                    else
                    {
                        // The false argument stops DeleteSubKey from throwing when UserChoice is
                        // absent; a UserChoice with subkeys still makes it throw, and the catch
                        // then logs and returns null.
                        topKey.DeleteSubKey(
                            @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + fileExt + @"\UserChoice", false);
                        topKey = topKey.CreateSubKey(
                            @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + fileExt + @"\UserChoice");
                        if (topKey == null)
                        {
                            topKey = Registry.CurrentUser;
                            if (isForceCreate)
                            {
                                topKey = topKey.CreateSubKey(
                                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + fileExt + @"\UserChoice");
                            }
                            else
                            {
                                topKey = topKey.OpenSubKey(
                                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + fileExt, true);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("[ERROR][When Get Ext RegKey]: " + e.Message);
                return null;
            }

            return topKey;
        }

        public static DoubleAnimation CreateDoubleAnimation(double from, double to, double second, bool autoResverse = false)
        {
            // Example: (0, 1, 0.5) animates from 0 to 1 over half a second; with autoResverse true
            // it then plays back down to 0, doubling the total time.
            DoubleAnimation da = new DoubleAnimation();
            da.From = from;
            da.To = to;
            da.Duration = new Duration(TimeSpan.FromSeconds(second));
            da.AutoReverse = autoResverse;

            return da;
        }

        public static void AdjustWindowStartUpLocation(Window window)
        {
            // Each call adds another Loaded handler, so calling it twice on the same window runs
            // window_Loaded twice.
            window.Loaded += new RoutedEventHandler(window_Loaded);
        }

        /// <summary>
        /// A delegate that avoid the window to get out of screen after appeared
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void window_Loaded(object sender, RoutedEventArgs e)
        {
            // A minimized or collapsed owner cannot be centered on, so the screen is used instead,
            // and a window without an owner is left alone. Otherwise the window is centered on the
            // owner's rendered size. Example: owner origin (200, 100) in device-independent units,
            // owner 800×600 and window 400×300 give Top 100 + 300 − 150 = 250 and Left 200 + 400 −
            // 200 = 400.
            Window window = sender as Window, owner = window.Owner;
            if (owner != null)
            {
                if (owner.Visibility == Visibility.Collapsed || owner.WindowState == WindowState.Minimized)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
                    // PointToScreen returns device pixels, so the point is turned into the
                    // device-independent units used by Top and Left.
                    System.Windows.Point ownerOrigin = owner.PointToScreen(new System.Windows.Point(0, 0));
                    ownerOrigin = PresentationSource.FromVisual(owner).CompositionTarget.TransformFromDevice.Transform(ownerOrigin);
                    window.Top = ownerOrigin.Y + owner.ActualHeight / 2 - window.ActualHeight / 2;
                    window.Left = ownerOrigin.X + owner.ActualWidth / 2 - window.ActualWidth / 2;
                }
            }
        }

        /// <summary>
        /// 将Bitmap转换为BitmapSource
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static BitmapSource ConvertBitmapToBitmapSource(Bitmap source)
        {
            // GetHbitmap creates a GDI bitmap that the caller owns. The finally block deletes it
            // on success and failure alike, after CreateBitmapSourceFromHBitmap has built the
            // BitmapSource from it. Freeze makes the result read-only and usable from any thread.
            // Returns null for null input or on failure.
            if (source == null)
            {
                return null;
            }

            BitmapSource result = null;
            IntPtr hbitmap = source.GetHbitmap();
            try
            {
                result =
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                result.Freeze();
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Error("ConvertBitmapToBitmapSource: " + ex.Message.ToString());
                result = null;
            }
            finally
            {
                DeleteObject(hbitmap);
            }
            return result;
        }

        /// <summary>
        /// 字节转化
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public static string FormatFileSize(long fileSize)
        {
            // Uses decimal units (1000, not 1024) and the current culture's number format.
            // Anything under 1000 bytes, including 0 or a negative size, shows as "1KB". From 1000
            // to 1000000 inclusive it shows one decimal of KB, so 1536 gives "1.5KB" and 1000000
            // gives "1000.0KB". Above that it shows two decimals of MB, so 2500000 gives "2.50MB".
            string strSize;
            if (fileSize < 1000)
            {
                strSize = "1KB";
            }
            else if (fileSize >= 1000 && fileSize <= 1000000)
            {
                double kBytes = fileSize / (double)1000;
                strSize = kBytes.ToString("F1") + "KB";
            }
            else
            {
                strSize = (fileSize / (double)1000000).ToString("F2") + "MB";
            }
            return strSize;
        }

        public static bool OpenURLbyDefaultBrowser(string url)
        {
            try
            {
                // Process.Start with a bare URL goes through the shell, which opens the default
                // handler registered for it. If that throws, a browser executable at a fixed path
                // under Program Files is started with the URL as its argument. Returns false only
                // when both attempts throw; a started process is not checked further.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                try
                {
                    GlobalTrace.CommonLog.Error("First default Explorer Error: " + ex.Message.ToString());
                    //强制使用IE打开网页
                    string sInternetExplorerfullFilename = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Internet Explorer\IEXPLORE.EXE";
                    System.Diagnostics.Process.Start(sInternetExplorerfullFilename, url);
                }
                catch (Exception exInternetExp)
                {
                    GlobalTrace.CommonLog.Error("Second Call IE Error: " + exInternetExp.Message.ToString());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 判断当前文件目录是否合法
        /// </summary>
        /// <param name="sFolderPath"></param>
        /// <returns></returns>
        public static bool IsExceedMaxFolderPathLength(string sFolderPath)
        {
            // Null or empty counts as not too long. With the default limit of 247, a 247-character
            // path gives false and a 248-character path gives true. IsExceedMaxFilePathLength
            // below does the same against MaxFilePathLength.
            if (string.IsNullOrEmpty(sFolderPath))
            {
                return false;
            }

            if (sFolderPath.Length <= MaxFolderPathLength)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断当期文件路径是否合法
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <returns></returns>
        public static bool IsExceedMaxFilePathLength(string sFilePath)
        {
            if (string.IsNullOrEmpty(sFilePath))
            {
                return false;
            }

            if (sFilePath.Length <= MaxFilePathLength)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// SysTrayWnd
        /// </summary>
        /// <returns></returns>
        public static IntPtr GetSysTrayWnd()
        {
            // Check if running in NT and XP or higher
            if (Environment.OSVersion.Platform != PlatformID.Win32NT ||
                 Environment.OSVersion.Version.Major < 5)
                return IntPtr.Zero;

            // Descends the taskbar's window hierarchy by class name: Shell_TrayWnd, then
            // TrayNotifyWnd, then ToolbarWindow32 directly when the minor version is 0, or by way
            // of SysPager otherwise. Each step searches among the children of the handle found by
            // the step before.
            IntPtr ipTray = NativeMethods.FindWindow("Shell_TrayWnd", null);
            ipTray = NativeMethods.FindWindowEx(ipTray, IntPtr.Zero, "TrayNotifyWnd", null);

            if (Environment.OSVersion.Version.Minor == 0)
            {
                // Windows 2000
                ipTray = NativeMethods.FindWindowEx(ipTray, IntPtr.Zero, "ToolbarWindow32", null);
                return ipTray;
            }
            else
            {
                // Windows XP or higher
                ipTray = NativeMethods.FindWindowEx(ipTray, IntPtr.Zero, "SysPager", null);
                ipTray = NativeMethods.FindWindowEx(ipTray, IntPtr.Zero, "ToolbarWindow32", null);
                return ipTray;
            }
        }

        /// <summary>
        /// 刷新托盘图标区域
        /// </summary>
        public static void RefreshTrayIconArea()
        {
            // Sends synthetic WM_MOUSEMOVE messages over the tray toolbar's client area on a
            // 10-pixel grid, each one synchronous through SendMessage. Example: a 200×40 client
            // area gives x from 0 to 190 and y from 0 to 30, so 20 × 4 = 80 messages. Nothing is
            // sent when the tray window is not found.
            IntPtr SysTrayWnd = GetSysTrayWnd();
            if (SysTrayWnd == IntPtr.Zero)
                return;

            // draw a mouse-move at every pixel location of the windows tray area
            NativeMethods.RECT rc;
            rc = new NativeMethods.RECT();
            NativeMethods.GetClientRect(SysTrayWnd, out rc);

            for (int x = 0; x < rc.Right; x += 10)
                for (int y = 0; y < rc.Bottom; y += 10)
                    NativeMethods.SendMessage(SysTrayWnd, WM_MOUSEMOVE, 0, MakeLParam(x, y));
        }

        public const int WM_MOUSEMOVE = 0x0200;

        /// <summary>
        /// Packs x into the low 16 bits and y into the high 16 bits, the layout mouse messages use.
        /// Example: (30, 20) gives 20 &lt;&lt; 16 | 30 = 1310750. LoWord is masked to 16 bits;
        /// HiWord is shifted without a mask, so bits above its low 16 are pushed out of the int.
        /// </summary>
        public static int MakeLParam(int LoWord, int HiWord)
        {
            return ((HiWord << 16) | (LoWord & 0xFFFF));
        }


        /// <summary>
        /// 使用指定程序打开文件
        /// </summary>
        /// <param name="sapp"></param>
        /// <param name="filePath"></param>
        /// <param name="openPath"></param>
        public static void OpenFileWithApp(string sapp, string filePath, string openPath)
        {
            // Launches filePath with the program named by sapp, an executable name such as
            // "notepad.exe". The command template is openPath when one is given; otherwise it is
            // the default value of HKEY_CLASSES_ROOT\Applications\<sapp>\shell\open\command or, if
            // that key is missing, shell\edit\command. Templates without the %1 placeholder are
            // skipped, and every failure returns without a message.
            if (string.IsNullOrEmpty(sapp))
            {
                return;
            }

            sapp = sapp.ToLower();

            RegistryKey baseKey = Registry.ClassesRoot;
            RegistryKey _open = null;
            string regpath = @"Applications\" + sapp + @"\shell\open\command";
            string regpathForEdit = @"Applications\" + sapp + @"\shell\edit\command";
            string appopenPath = string.Empty;

            if (string.Empty != openPath && openPath != null)
            {
                appopenPath = openPath;
            }
            else
            {
                try
                {
                    if ((_open = baseKey.OpenSubKey(regpath)) == null)//find it
                    {
                        if ((_open = baseKey.OpenSubKey(regpathForEdit)) == null)//can't find it
                        {
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    return;
                }

                appopenPath = Convert.ToString(_open.GetValue(string.Empty));
                baseKey.Close();
                _open.Close();
            }

            if (!appopenPath.Contains("%1"))
            {
                //shell\open\command have not expecting param,such as rundll32
                return;
            }

            try
            {
                // The template is lowercased before %1 is replaced, so the file path keeps its
                // case while the program part is matched against the lowercased sapp.
                appopenPath = appopenPath.ToLower();
                if (appopenPath.StartsWith("rundll32"))
                {
                    // rundll32 exception ,such as shell32.dll,OpenAs_RunDLL %1
                    appopenPath = appopenPath.Replace("%1", filePath);
                    const string rundll32FileName = @"rundll32.exe";

                    // The first 13 characters are "rundll32.exe" plus one separator; everything
                    // after them becomes the argument string.
                    string ProgString = appopenPath.Substring(rundll32FileName.Length + 1, appopenPath.Length - rundll32FileName.Length - 1);

                    ProcessStartInfo startInfo = new ProcessStartInfo(rundll32FileName, ProgString);
                    Process.Start(startInfo);
                    return;
                }
                else
                {
                    //make sure file path have quot or not 
                    if (appopenPath.Contains("\"%1\""))
                    {
                        appopenPath = appopenPath.Replace("%1", filePath);
                    }
                    else
                    {
                        appopenPath = appopenPath.Replace("%1", "\"" + filePath + "\"");
                    }
                    int qutLength = 0;
                    if (appopenPath.StartsWith("\""))
                    {
                        qutLength = 1;
                    }

                    // The command is split at the end of the first occurrence of sapp, plus the
                    // closing quote when the command starts with one. Example: for the template
                    // "c:\windows\notepad.exe" "%1" in quotes as shown, with file d:\a.txt, sapp
                    // starts at index 12, fileName is the first 24 characters (the quoted program
                    // path), and the argument begins one character later, giving "d:\a.txt" in
                    // quotes.
                    int appPathLength = appopenPath.IndexOf(sapp);

                    //shell\open\command have not expecting param
                    string fileName = appopenPath.Substring(0, appPathLength + sapp.Length + qutLength);

                    string fileArgument = appopenPath.Substring(fileName.Length + qutLength, appopenPath.Length - fileName.Length - qutLength);

                    if (!fileName.StartsWith("\""))
                    {
                        fileName = @"""" + fileName + @"""";
                    }

                    Process.Start(fileName, fileArgument);
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// 替换字符串中间包含的空格
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ReplaceMidWhiteSpace(string str)
        {
            // Collapses each run of spaces that precedes a non-space character into one space and
            // drops trailing spaces; a leading run also becomes a single space. Example: "  a   b
            // " gives " a b". Only the ' ' character counts, so tabs are kept, and an all-space
            // string gives empty.
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }

            string sTmp = string.Empty;
            int count = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == ' ')
                {
                    count++;
                }
                else
                {
                    if (count >= 1)
                    {
                        sTmp += ' ';
                    }
                    sTmp += str[i];
                    count = 0;
                }
            }

            return sTmp;
        }

        /// <summary>
        /// Tick offset added by both time converters below after they scale milliseconds to
        /// 100-nanosecond ticks.
        /// </summary>
        private static long lLeft = 621355968000000000L;

        /// <summary>
        /// 从Long型转化为时间
        /// </summary>
        /// <param name="time">时间Long型</param>
        /// <returns>时间</returns>
        public static string GetTimeFromLongToString(long time)
        {
            string smallTime;
            try
            {
                // time is multiplied by 10000 to turn milliseconds into ticks, then shifted by
                // lLeft. The resulting DateTime has unspecified kind, which ToLocalTime treats as
                // UTC. A value outside DateTime's range throws ArgumentOutOfRangeException, which
                // is caught here to give empty; success gives "yyyy-MM-dd".
                long llScaleTime = time * 10000 + lLeft;
                DateTime scaleTime = new DateTime(llScaleTime).ToLocalTime();
                smallTime = scaleTime.ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                smallTime = string.Empty;
            }

            return smallTime;
        }

        /// <summary>
        /// Returned by GetTimeFromLongToDateTime when conversion throws, so callers can compare the
        /// result against it.
        /// </summary>
        public static DateTime defalutErrorTime = new DateTime(1970, 01, 01);


        /// <summary>
        /// 从long型转化为datetime型
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DateTime GetTimeFromLongToDateTime(long time)
        {
            // time 为 1970年以来的的毫秒数
            DateTime scaleTime;
            try
            {
                // Same scaling and shift as GetTimeFromLongToString, but the local DateTime itself
                // is returned.
                long llScaleTime = time * 10000 + lLeft;
                scaleTime = new DateTime(llScaleTime).ToLocalTime();
            }
            catch (Exception)
            {
                scaleTime = defalutErrorTime;
            }

            return scaleTime;
        }

        /// <summary>
        /// 将当前时间转化为long型
        /// </summary>
        /// <returns></returns>
        public static long GetTimeToLong()
        {
            // Counts milliseconds from 1970-01-01 to the current UTC time by subtracting tick
            // counts, then drops the fraction with the cast.
            DateTime Jan1st1970 = new DateTime(1970, 1, 1);
            DateTime utcNow = DateTime.Now.ToUniversalTime();
            TimeSpan ts = new TimeSpan(utcNow.Ticks - Jan1st1970.Ticks);
            return (long)ts.TotalMilliseconds;
        }

        /// <summary>
        /// 获得字符串的实际长度
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static int GetChineseCharactersToCharLength(string sStr)
        {
            // Counts each character in the range U+4E00 to U+9FA5 as two and every other UTF-16
            // char as one. Example: "ab" followed by two such characters gives 4 + 2 = 6. Each
            // character is tested alone against the regex.
            Byte[] myByte = Encoding.GetEncoding("GB2312").GetBytes(sStr);
            Regex regex = new Regex("[\u4e00-\u9fa5]+", RegexOptions.Compiled);

            int realLength = sStr.Length;
            for (int i = 0; i < sStr.Length; i++)
            {
                if (regex.IsMatch(sStr.Substring(i, 1)))
                {
                    realLength++;
                }
            }
            return realLength;
        }


        /// <summary>
        /// 判断非法字符判断
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool ContainsInvalidCharacter(string FileName)
        {
            // Null or empty counts as invalid. Each fileFilter entry is checked by plain substring
            // search, so "a:b" returns true at the first match.
            if (string.IsNullOrEmpty(FileName))
            {
                return true;
            }

            foreach (string sFilter in fileFilter)
            {
                if (FileName.Contains(sFilter))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Nine characters that Windows does not allow in file names. As a static field initializer
        /// it is set before any static method first reads it, even though it is declared below the
        /// method that uses it.
        /// </summary>
        private static string[] fileFilter = new string[] { ":", @"\", "/", "*", "?", "\"", "<", ">", "|" };

        /// <summary>
        /// 去除非法字符
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public static string RemoveInvalidCharacters(string sFileName)
        {
            // Removes every occurrence of each fileFilter entry, so "a:b?.txt" gives "ab.txt". The
            // result can be empty, for example from "??", so callers still need to check it.
            if (string.IsNullOrEmpty(sFileName))
            {
                return string.Empty;
            }

            foreach (string sFilter in fileFilter)
            {
                if (sFileName.Contains(sFilter))
                {
                    sFileName = sFileName.Replace(sFilter, string.Empty);
                }
            }

            return sFileName;
        }

        /// <summary>
        /// 发送云中服务消息
        /// </summary>
        /// <param name="WM"></param>
        /// <param name="flag"></param>
        public static void SendDiskFullMessage(int WM, int flag)
        {
            // Passes a lambda to UIDispatcher.Invoke_Asyn. Inside it, WM is sent to the main
            // window's handle with flag as wParam and 0 as lParam, and nothing is sent when that
            // window has no handle yet.
            UIDispatcher.Invoke_Asyn(() =>
            {
                WindowInteropHelper wndHelper = new WindowInteropHelper(Application.Current.MainWindow);
                if (wndHelper == null)
                {
                    return;
                }
                IntPtr hwnd = wndHelper.Handle;
                if (hwnd != IntPtr.Zero)
                {
                    NativeMethods.SendMessage(hwnd, WM, flag, 0);
                }
            });
        }

        /// <summary>
        /// 重启云中
        /// </summary>
        public static void Recovery()
        {
            // Writes a batch file to "recovery.bat" in the current working directory, starts it,
            // and ends this process with exit code -1. The script waits by pinging the local host
            // twice, force-kills processes with the image name shown, starts the current
            // executable again with -recovery, and then deletes itself with del %0.
            string str = @"@echo off " + "\r\n" +
                "ping 127.0.0.1 -n 2 > NUL " + "\r\n" +
                "taskkill /f /im zalnovel.exe > NUL " + "\r\n" +
                string.Format(@"start call ""{0}"" -recovery > NUL ", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\r\n" +
                "del %0" + "\r\n";
            File.AppendAllText("recovery.bat", str);
            System.Diagnostics.Process.Start("recovery.bat");
            Environment.Exit(-1);
        }

        /// <summary>
        /// 复制指定的目录到另外一个目录共计使用
        /// </summary>
        /// <param name="Src"></param>
        /// <param name="Dst"></param>
        public static void CopyDirectory(string Src, string Dst)
        {
            // Copies Src into Dst recursively, creating Dst and each subfolder and overwriting
            // existing files. A separator is appended to Dst so names can be joined by
            // concatenation. GetFileSystemEntries returns full paths, and Path.GetFileName keeps
            // only the last part for the target. Errors such as a missing Src propagate to the
            // caller.
            if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
            {
                Dst += Path.DirectorySeparatorChar;
            }
            if (!Directory.Exists(Dst))
            {
                Directory.CreateDirectory(Dst);
            }

            string[] sSubDir = Directory.GetFileSystemEntries(Src);
            foreach (string element in sSubDir)
            {
                if (Directory.Exists(element))
                {
                    CopyDirectory(element, Dst + Path.GetFileName(element));
                }
                else
                {
                    File.Copy(element, Dst + Path.GetFileName(element), true);
                }
            }
        }

        /// <summary>
        /// 删除指定目录
        /// </summary>
        /// <param name="dir"></param>
        public static void DeleteDirectory(string dir)
        {
            // Deletes the files first, then each subfolder recursively, then the now-empty folder
            // with a non-recursive Directory.Delete. A missing or empty path is ignored; other
            // errors propagate, for example from a read-only file.
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            {
                return;
            }

            string[] sSubFile = Directory.GetFiles(dir);

            foreach (string file in sSubFile)
            {
                // GetFiles returns full paths, and Path.Combine returns its second argument
                // unchanged when that argument is rooted, so this gives the same full path.
                File.Delete(Path.Combine(dir, file));
            }

            string[] sSubDir = Directory.GetDirectories(dir);
            foreach (string element in sSubDir)
            {
                DeleteDirectory(element);
            }

            Directory.Delete(dir);
        }

        public static void PostMsgToWindow(int nMsg, int wParam)
        {
            // Finds a top-level window by its exact title (a null class name matches any class)
            // and posts the message without waiting for it to be handled; nothing happens when no
            // such window exists. lParam is always 0.
            IntPtr ptrHande = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "云中书城");
            if (ptrHande != IntPtr.Zero)
            {
                NativeMethods.PostMessage(ptrHande, nMsg, wParam, 0);
            }
        }
        public static string GetPrivateBookPath()
        {
            // Returns the application folder plus "privatebooks\" with a trailing separator; the
            // folder is not created here. If GetAppPath gives empty, the result is the relative
            // path "privatebooks\".
            return System.IO.Path.Combine(GetAppPath(), @"privatebooks\");
        }
    }
}
