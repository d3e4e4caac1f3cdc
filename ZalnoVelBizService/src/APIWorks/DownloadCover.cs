/*
 * A work item that downloads one book's cover to disk, records the outcome on the Book object and
 * in the database, and then reports it. Execute builds its event args on first use and returns
 * early if the work or its pool item was canceled. It then either logs the missing URL or calls
 * DownloadFile, which streams the image into a temporary file and moves it into place only when it
 * is non-empty. A canceled run returns false without raising CoverDownloadEnded. Every other run
 * raises it once, with Args.Status already set.
 */
namespace ZalnoVel.BizService.APIWorks
{
    using System;
    using System.IO;
    using System.Net;
    using Amib.Threading;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.ThreadPool;
    using ZalnoVel.Common.Utils;

    /// <summary>
    /// 下载书籍封面
    /// Fetches the book's CoverImageUrl into GlobalData.CoverPath under
    /// CommonUtils.GenCoverFileName, marks the cover downloaded in the database and raises
    /// StateManager.CoverDownloadEnded with a CoverDownloadResult, also on failure.
    /// </summary>
    public class DownloadCover : Work
    {
        /// <summary>
        /// 连接与读取超时（毫秒）
        /// </summary>
        private const int TIMEOUT = 10000;

        /// <summary>
        /// The caller's Book instance; on success this class sets its CoverDownloaded and
        /// CoverImageLocalURL.
        /// </summary>
        private readonly Book book;

        /// <summary>
        /// The same object is stored in Args.Result and passed to OnCoverDownloadEnded, so both see
        /// the same RpId, BookId and CoverLocalPath. CoverLocalPath is set only on success.
        /// </summary>
        private CoverDownloadResult result;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadCover"/> class.
        /// </summary>
        /// <param name="book">需要下载封面的书籍</param>
        public DownloadCover(Book book)
        {
            this.book = book;
        }

        /// <summary>
        /// ・Constructs the args.
        /// </summary>
        protected override void ConstructArgs()
        {
            // Creates a fresh args object on every call, replacing any earlier result.
            Args = new WorkEventArgs();
            result = new CoverDownloadResult()
            {
                RpId = book.RpId,
                BookId = book.BookId
            };
            Args.Result = result;
        }

        /// <summary>
        /// ・Executes this work.
        /// </summary>
        /// <returns>执行成功与否</returns>
        public override bool Execute()
        {
            if (Args == null)
            {
                // Execute builds the args itself when they are missing. After this, Args is
                // non-null for the Status assignment further down.
                ConstructArgs();
            }
            // Returns here before any file, database or event work, so Args.Status keeps whatever
            // value it had before.
            if (IsCanceled || SmartThreadPool.IsWorkItemCanceled)
            {
                return false;
            }

            // Only the bare file name is stored on the book and in the database. The folder is
            // prepended just for the write.
            string fileName = CommonUtils.GenCoverFileName(book.RpId, book.BookId);
            bool success = false;
            if (string.IsNullOrEmpty(book.CoverImageUrl))
            {
                GlobalTrace.CommonLog.Info("DownloadCover.cs:" + book.RpId + "_" + book.BookId + " 没有封面地址。");
            }
            else
            {
                success = DownloadFile(book.CoverImageUrl, GlobalData.CoverPath + "\\" + fileName);
            }

            // If the download-status update fails, the stored name is not rewritten, yet the
            // in-memory book below is still updated.
            if (success)
            {
                // The stored local name is only rewritten when it differs from the file just saved.
                if (DBService.UpdateBookCoverDownloadStatus(book.RpId, book.BookId, true)
                    && book.CoverImageLocalURL != fileName)
                {
                    DBService.UpdateBookCover(book.RpId, book.BookId, fileName);
                }
                // These assignments run whatever the database calls returned, so the in-memory
                // book always reflects the file that was just saved.
                book.CoverDownloaded = true;
                book.CoverImageLocalURL = fileName;
                result.CoverLocalPath = fileName;
                Args.Status = WorkStatus.SUCCESS;
            }
            else
            {
                Args.Status = WorkStatus.FAILURE;
            }

            // Raised after Status is set, for both success and failure.
            StateManager.Instance.OnCoverDownloadEnded(this, result);
            return success;
        }

        /// <summary>
        /// 下载到临时文件，完整收到后再改名，避免留下半个封面被当作已下载
        /// </summary>
        private bool DownloadFile(string url, string fileName)
        {
            // The temporary file sits next to the target, so the final move stays inside the same
            // folder.
            string tempFile = fileName + ".tmp";
            try
            {
                // Runs on every download and has no effect when the folder already exists.
                Directory.CreateDirectory(GlobalData.CoverPath);

                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // Timeout bounds the wait for GetResponse, and ReadWriteTimeout bounds each read
                // of the body. A stalled transfer therefore fails after 10 seconds without data.
                request.Timeout = TIMEOUT;
                request.ReadWriteTimeout = TIMEOUT;
                // A null proxy makes the request connect directly, skipping the system proxy
                // settings.
                request.Proxy = null;

                long length;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // GetResponse throws for error statuses, so this branch handles other non-200
                    // answers. The temporary file has not been created yet, so nothing needs
                    // removing.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        GlobalTrace.CommonLog.Error("DownloadCover.cs:" + url + " 下载失败，状态" + (int)response.StatusCode);
                        return false;
                    }
                    using (Stream inStream = response.GetResponseStream())
                    {
                        using (Stream outStream = File.Open(tempFile, FileMode.Create, FileAccess.Write))
                        {
                            inStream.CopyTo(outStream);
                            // The length is read while the output stream is still open, after the
                            // copy has finished.
                            length = outStream.Length;
                        }
                    }
                }

                // An empty body counts as a failure, and its temporary file is deleted so that no
                // zero-byte cover is left behind.
                if (length == 0)
                {
                    GlobalTrace.CommonLog.Error("DownloadCover.cs:" + url + " 封面为空。");
                    File.Delete(tempFile);
                    return false;
                }

                // Only a complete, non-empty download ever reaches the final name.
                CommonUtils.MoveFile(tempFile, fileName);
                return true;
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Error("DownloadCover.cs:" + url + " 下载失败。", ex);
                // Removing the temporary file is best effort. Errors here are swallowed so that
                // the method returns false instead of throwing.
                try
                {
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }
    }
}
