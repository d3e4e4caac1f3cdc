/*
 * Wraps the native SnbDecoder library to read chapter text out of SNB files and to create an RSA
 * key pair that is handed to the library for storing. The shared instance initialises the library
 * once, with the cache folder, and terminates it in its finalizer. OpenChapter looks up the
 * chapter in the database and, for paid chapters, the user's purchase and decrypt key. It then
 * opens the SNB file, reads the path of its first internal file, sets the key, unpacks that file
 * into memory, checks it with ResultValid and extracts the text with TextParse. Each native handle
 * it opens is closed before it returns, and the outcome is reported as a small integer code.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.BizService.Native
{
    public class SnbEngine
    {
        static SnbEngine instance;

        public static SnbEngine Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SnbEngine();
                }

                return instance;
            }
        }

        /// <summary>
        /// File and config paths are marshalled as wide strings, but internal paths and keys as
        /// ANSI strings, as the attributes specify.
        /// </summary>
        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_Init([MarshalAs(UnmanagedType.LPWStr)] string serial,
            [MarshalAs(UnmanagedType.LPWStr)] string inConfigDir);

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_Terminate();

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr NSAPI_OpenSnbFile([MarshalAs(UnmanagedType.LPWStr)] string inSnbfname);

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_CloseSnbFile(IntPtr pack);

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_GetSnbInternalFilePath(IntPtr pack,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder fnameBuf, UInt16 szBuf);

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_UnpackSnbInternalFileToMem(IntPtr pack,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath, [MarshalAs(UnmanagedType.LPArray)] byte[] mem,
            int pos, int size);

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_UnpackSnbInternalFileSize(IntPtr pack,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath);

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_GenerateRSAKeyPair(
            [MarshalAs(UnmanagedType.LPArray)] byte[] pubKeyBuf, int pubKeyBufLen,
            [MarshalAs(UnmanagedType.LPArray)] byte[] keyPairBuf,
            int keyPairLen);

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_StoreRSAKey([MarshalAs(UnmanagedType.LPArray)] byte[] keyPairBuf);

        [DllImport("SnbDecoder.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int NSAPI_SetExternalKey(IntPtr pack, [MarshalAs(UnmanagedType.LPStr)] string relativePath,
            [MarshalAs(UnmanagedType.LPStr)] string key);

        /// <summary>
        /// Runs once, when Instance first creates the object, so every later NSAPI call on the
        /// shared instance follows it.
        /// </summary>
        private SnbEngine()
        {
            NSAPI_Init("NoMatter", GlobalData.CachePath);
        }

        /// <summary>
        /// Termination happens only when the garbage collector finalises the instance, so there is
        /// no fixed point in the program at which it runs.
        /// </summary>
        ~SnbEngine()
        {
            NSAPI_Terminate();
        }

        /// <summary>
        /// Finds the first CDATA section, then returns the text of the next CDATA section after it,
        /// trimmed at the end. Example:
        /// "&lt;a&gt;&lt;![CDATA[x]]&gt;&lt;/a&gt;&lt;b&gt;&lt;![CDATA[Hi ]]&gt;&lt;/b&gt;" gives
        /// "Hi". With fewer than two sections an IndexOf returns -1 and a later call throws;
        /// OpenChapter turns that into -2.
        /// </summary>
        public string TextParse(string source)
        {
            string startTag = @"<![CDATA[";
            string endTag = @"]]>";
            int prmo = source.IndexOf(startTag);
            int promoEnd = source.IndexOf(endTag, prmo);
            string prmoText = source.Substring(prmo + startTag.Length, promoEnd - prmo - startTag.Length);
            int start = source.IndexOf(startTag, promoEnd);
            int end = source.IndexOf(endTag, start);
            string realText = source.Substring(start + startTag.Length, end - start - startTag.Length);
            return realText.TrimEnd();
        }

        /// <summary>
        /// failedCount and lastOpenFailed count repeated failures to decrypt the same paid chapter
        /// across calls; they live on the shared instance.
        /// </summary>
        private const int FAILED_DEFAULT_COUNT = 2;
        private int failedCount = 0;
        private string lastOpenFailed = null;
        /// <summary>
        /// A buffer is valid when it holds at least one non-zero byte; an empty buffer counts as
        /// invalid.
        /// </summary>
        private bool ResultValid(Byte[] result, string strSDID, int rpId, int bookId, int chapterId, bool isFree)
        {
            var valid = false;
            foreach (var b in result)
            {
                if (b != 0)
                {
                    valid = true;
                    break;
                }
            }
            // Free chapters are only checked and never add to the failure count.
            if (isFree)
            {
                //免费章节
                return valid;
            }
            if (!valid)
            {
                // Example: key "U_1_2_3" fails for the first time, so lastOpenFailed becomes that
                // key and failedCount becomes 1. A second failure of the same key makes 2 and
                // queues the upload, and a third makes 3 and queues nothing. Once the count is two
                // or more, a failure on a different key keeps the count instead of resetting it to
                // 1.
                string strKEY = strSDID + "_" + rpId + "_" + bookId + "_" + chapterId;
                if (strKEY == lastOpenFailed)
                {
                    failedCount++;
                }
                else
                {
                    lastOpenFailed = strKEY;
                    if (failedCount < FAILED_DEFAULT_COUNT)
                    {
                        failedCount = 1;
                    }
                }
                GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\ResultValid(): 解密" + strKEY + "失败，章节内容为空，次数：" + failedCount);
                // The UpdateRsaPublicKey work is only queued on the common thread pool; the
                // chapter is still reported as invalid.
                if (failedCount == FAILED_DEFAULT_COUNT)
                {
                    var work = new UpdateRsaPublicKey();
                    ThreadPoolUtils.AddToCommon(work);
                    GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\ResultValid(): 解密" + strKEY + "失败，章节内容为空，次数超过三次，重新上传本地解密私钥。");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the public key as UTF-8 text, or null when the native library fails either to
        /// generate the pair or to store it.
        /// </summary>
        public string GenerateKeyPair()
        {
            const int bufLen = 5012;
            var pubKeyBuf = new byte[bufLen];
            var keyPairBuf = new byte[bufLen];
            if (NSAPI_GenerateRSAKeyPair(pubKeyBuf, bufLen, keyPairBuf, bufLen) != 0)
            {
                GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\GenerateKeyPair(): NSAPI_GenerateRSAKeyPair失败。");
                return null;
            }
            if (NSAPI_StoreRSAKey(keyPairBuf) != 0)
            {
                GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\GenerateKeyPair(): NSAPI_StoreRSAKey失败。");
                return null;
            }
            int i;
            // The key is read as zero-terminated: bytes before the first zero are decoded, or the
            // whole buffer if it has no zero.
            for (i = 0; i < bufLen; ++i)
            {
                if (pubKeyBuf[i] == 0)
                {
                    break;
                }
            }
            return Encoding.UTF8.GetString(pubKeyBuf, 0, i);
        }

        /// <summary>
        /// Returns 0 and sets result on success. Failure codes: -1 chapter not in the database; -2
        /// file unreadable, or free chapter with invalid content; -3 paid chapter not bought; -4
        /// key missing or wrong; -5 file not on disk. result is null on every failure, and also
        /// stays null with 0 when the unpacked size is zero or less.
        /// </summary>
        public int OpenChapter(string strSDID, int rpId, int bookId, int chapterId, ref string result)
        {
            string myKey = null;
            result = null;

            var chapter = DBService.FetchChapterByBizPK(rpId, bookId, chapterId);
            if (chapter == null)
            {
                GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():章节不存在。");
                return -1;
            }
            if (!chapter.IsFree)
            {
                // An empty SDID means the current user; the resolved SDID is also used in the
                // failure key and in the log.
                if (string.IsNullOrEmpty(strSDID))
                {
                    var user = DBService.CurrentUser();
                    strSDID = user.SDID;
                }
                var userChapter = DBService.FetchUserChapterByBizPK(strSDID, rpId, bookId, chapterId);
                if (userChapter == null)
                {
                    GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():打开SNB失败，收费章节未购买。");
                    return -3;
                }

                // A purchase record without a key gives -4 when IsOrdered is set and -3 otherwise.
                if (string.IsNullOrEmpty(userChapter.DecryptKey))
                {
                    if (userChapter.IsOrdered)
                    {
                        GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():打开SNB失败，KEY不正确。");
                        return -4;
                    }
                    GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():打开SNB失败，收费章节未购买。");
                    return -3;
                }
                myKey = userChapter.DecryptKey;
            }

            // The stored SNBPath is relative and is joined to GlobalData.SnbPath with a backslash.
            string chapterPath = GlobalData.SnbPath + "\\" + chapter.SNBPath;
            if (!CommonUtils.FileExists(chapterPath))
            {
                return -5;
            }
            IntPtr snbHandle = NSAPI_OpenSnbFile(chapterPath);
            if (snbHandle == IntPtr.Zero)
            {
                NSAPI_CloseSnbFile(snbHandle);
                GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():打开SNB失败，SNB文件被损坏。");
                return -2;
            }
            int retVal;
            //作为读取到的SNBF文件内部路径的保存
            var descriptionBuf = new StringBuilder(1024);
            //获取到其第一个文件（文件内容为SNBF文件内部路径+内部文件结束符）的相对路径
            retVal = NSAPI_GetSnbInternalFilePath(snbHandle, descriptionBuf, 1024);
            // The length passed to the library equals the StringBuilder's capacity of 1024; any
            // non-zero return means the internal path could not be read.
            if (retVal != 0)
            {
                NSAPI_CloseSnbFile(snbHandle);
                GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():打开SNB失败，SNB文件被损坏。");
                return -2;
            }
            string descriptionPath = descriptionBuf.ToString();
            //设置加密文件解密密钥
            if (!string.IsNullOrEmpty(myKey))
            {
                // Only paid chapters get a key; free chapters are unpacked without one.
                NSAPI_SetExternalKey(snbHandle, descriptionPath,
            myKey);
            }

            //获取到加密文件解密后数据大小
            var fileSize = NSAPI_UnpackSnbInternalFileSize(snbHandle,
                descriptionPath);
            // A size of zero or less skips unpacking; the method then still returns 0 with result
            // null.
            if (fileSize > 0)
            {
                var publicBuf = new byte[fileSize];
                //获取到加密文件内容
                retVal = NSAPI_UnpackSnbInternalFileToMem(snbHandle, descriptionPath,
                    publicBuf,
                    0, fileSize); //如果密钥不对(会读到空数据)
                // A negative result on a paid chapter is treated as a wrong key: DecryptKey on the
                // chapter record is cleared and saved through DBUtils.Update before -4 is
                // returned.
                if (retVal < 0)
                {
                    if (chapter.IsFree)
                    {
                        NSAPI_CloseSnbFile(snbHandle);
                        GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():打开SNB失败，SNB文件被损坏。");
                        return -2;
                    }
                    chapter.DecryptKey = "";
                    DBUtils.Update(chapter);
                    NSAPI_CloseSnbFile(snbHandle);
                    GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():打开SNB失败，KEY不正确。");
                    return -4;
                }
                // Exceptions from ResultValid, the UTF-8 decoding or TextParse all become -2 after
                // the handle is closed.
                try
                {
                    // Content that is all zero bytes gives -2 for a free chapter and -4 for a paid
                    // one, the same codes as an unpack failure.
                    if (!ResultValid(publicBuf, strSDID, rpId, bookId, chapterId, chapter.IsFree))
                    {
                        NSAPI_CloseSnbFile(snbHandle);
                        if (chapter.IsFree)
                        {
                            return -2;
                        }
                        return -4;
                    }
                    result = TextParse(Encoding.UTF8.GetString(publicBuf));
                }
                catch (Exception)
                {
                    NSAPI_CloseSnbFile(snbHandle);
                    GlobalTrace.CommonLog.Fatal("SnbEngine.cs\\OpenChapter():打开SNB失败，NB文件不存在或文件被损坏。");
                    return -2;
                }
            }
            NSAPI_CloseSnbFile(snbHandle); ;
            GlobalTrace.CommonLog.Info(new StringBuilder()
                .Append("SnbEngine.cs\\OpenChapter():打开SNB")
                .Append(strSDID)
                .Append('_')
                .Append(rpId)
                .Append('_')
                .Append(bookId)
                .Append('_')
                .Append(chapterId)
                .Append("成功。"));
            return 0;
        }
    }
}
