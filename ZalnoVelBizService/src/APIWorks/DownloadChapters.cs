/*
 * Downloads a list of chapter files to local paths under the global SNB folder, one chapter per
 * step of the CollectionWork loop. OnStepStart creates the target folder. DoNext fetches a
 * download URL when needed and calls DownloadRemoteFile up to three times. OnStepCompleted reports
 * the outcome and advances Current, and that is what ends the loop through HasNext. The fields
 * currentChapter and lastStepState carry the current step's chapter and result from DoNext to
 * OnStepCompleted and DownloadRemoteFile. After all steps, OnWholeStepCompleted writes the
 * downloaded status of the chapters whose files exist back to the database in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Qualarel.Api;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizModel.Entity;
using System.IO;
using System.Security.Cryptography;
using System.Net;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 章节下载工作
    /// 任务：把某些章节文件下载到本地，若发现已经在本地，则直接调用事件
    /// </summary>
    public class DownloadChapters : CollectionWork
    {
        /// <summary>
        /// Set by DoNext at the start of each step, then read by OnStepCompleted and
        /// DownloadRemoteFile, so those members only make sense after DoNext has run for the step.
        /// </summary>
        private Chapter currentChapter;
        protected BOOK_FORMAT fileFormat;
        /// <summary>
        /// Result of the last DoNext, which OnStepCompleted reports as the step's success or
        /// failure.
        /// </summary>
        private bool lastStepState;

        /// <summary>
        /// When true, each step's result also goes to StateManager, in addition to the
        /// ChapterDownloadEnded event.
        /// </summary>
        private bool IsRegistered;

        public DownloadChapters(List<Chapter> chapters, BOOK_FORMAT bookFormat, bool isRegistered = false)
        {
            this.Chapters = chapters;
            fileFormat = bookFormat;
            Current = 0;
            IsRegistered = isRegistered;
            // Args starts as SUCCESS; DoNext sets it to FAILURE only when there is no network
            // connection.
            Args = new WorkEventArgs() { Status = WorkStatus.SUCCESS };
        }

        public DownloadChapters(Chapter chapter, BOOK_FORMAT bookFormat, bool isRegistered = false)
        {
            // Wraps the single chapter in a new list, so the rest of the class treats one chapter
            // the same way as many.
            this.Chapters = new List<Chapter>();
            this.Chapters.Add(chapter);
            fileFormat = bookFormat;
            Current = 0;
            IsRegistered = isRegistered;
            Args = new WorkEventArgs() { Status = WorkStatus.SUCCESS };
        }

        public List<Chapter> Chapters { get; set; }
        public int Current { get; set; }
        public bool SubmitBySyncShelf { get; set; }

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        protected override void OnStepCompleted()
        {
            if (this.IsRegistered)
            {
                ThreadPool.StateManager.Instance.OnChapterDownloadEnded(currentChapter.RpID, currentChapter.BookId, currentChapter.ChapterId, this.lastStepState);
            }
            if (ChapterDownloadEnded != null)
            {
                ChapterDownloadResult result = new ChapterDownloadResult();
                result.RpId = currentChapter.RpID;
                result.BookId = currentChapter.BookId;
                result.IsSuccess = this.lastStepState;
                result.ChapterID = currentChapter.ChapterId;
                ChapterDownloadEnded(this, new WorkEventArgs() { Status = lastStepState ? WorkStatus.SUCCESS : WorkStatus.FAILURE, Result = result });
            }
            // The base loop calls this after every DoNext, whether or not the step succeeded.
            // Advancing Current here is what makes HasNext false in the end.
            this.Current++;
        }

        protected override void OnWholeStepCompleted()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (var chapter in Chapters)
                {
                    // A chapter is counted only if it is marked downloaded in memory and its file
                    // is also present on disk.
                    if (chapter.DownloadStatus == 1 && CommonUtils.FileExists(GlobalData.SnbPath + "\\" + chapter.SNBPath))
                    {
                        sb.Append(chapter.ChapterId).Append(',');
                    }
                }
                if (sb.Length > 0)
                {
                    // Drops the trailing comma, so chapter IDs 5 and 7 become "5,7".
                    sb.Length = sb.Length - 1;
                    // Every listed chapter is written under the RpID and BookId of the first
                    // chapter in the list.
                    DBService.UpdateChapterDownloadStatus(Chapters[0].RpID, Chapters[0].BookId, sb.ToString(), 1);
                }
            }
            catch (Exception ex) { }
        }

        public event WorkEventHandler ChapterDownloadEnded;
        public override bool HasNext
        {
            // True while Current points at an existing chapter; an empty list ends the work
            // without running any step.
            get { return this.Current < this.Chapters.Count; }
        }

        public override bool Execute()
        {
            return base.Execute();
        }

        protected override void OnStepStart()
        {
            if (Chapters.Count > 0)
            {
                // Only the folder of the first chapter's path is created. For example, SNB folder
                // R and path "12\3.snb" give the folder "R\12".
                String localPath = GlobalData.SnbPath + "\\" + Chapters[0].SNBPath;
                String dir = localPath.Substring(0, localPath.LastIndexOf('\\'));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
        }

        public override bool DoNext()
        {
            currentChapter = Chapters[Current];
            // With no network connection the step fails at once, with no URL request and no
            // download attempt.
            if (!GlobalData.NetworkConnected)
            {
                Args.Status = WorkStatus.FAILURE;
                lastStepState = false;
                return false;
            }

            bool ret = false;
            //下载失败时重新获取下载链接再试，最多尝试三次
            int tryCount = 3;
            String localPath = GlobalData.SnbPath + "\\" + currentChapter.SNBPath;
            do
            {
                // tryCount is decremented before use, so the three passes see 2, 1 and 0. The
                // first pass fetches a URL only if the chapter has none; the second and third
                // always fetch a fresh one.
                tryCount--;
                //没有下载链接或第一次尝试失败后重新获取下载链接
                if (string.IsNullOrEmpty(currentChapter.DownloadUrl) || tryCount < 2)
                {
                    GlobalTrace.CommonLog.Error("DownloadChapters.cs: " + currentChapter.RpID + "_" + currentChapter.BookId + "_" + currentChapter.ChapterId + "下载snb失败，重新获取url。");
                    Book_GetDownloadUrl request = new Book_GetDownloadUrl(currentChapter.RpID, currentChapter.BookId);
                    request.setChapterIds(currentChapter.ChapterId.ToString());
                    Qualarel.Api.BaseRequest.Context.FillResponse(request);
                    Api_List_PackageInfo packageList = request.GetResponse();
                    if (packageList == null)
                    {
                        GlobalTrace.CommonLog.Info("DownloadChapters.cs: " + currentChapter.RpID + "_" + currentChapter.BookId + "_" + currentChapter.ChapterId + "获取下载url失败。");
                        // A continue in a do-while jumps to the loop condition, so a failed URL
                        // request still uses up one of the three attempts.
                        continue;
                    }
                    ICollection<ChapterDownloadInfo> chapters = ProtoConverter.PackageList_To_ChptDownloadInfoList(packageList.item);
                    // If the response does not hold exactly one entry, the chapter keeps whatever
                    // URL it already had, which may be empty.
                    if (chapters.Count == 1)
                    {
                        currentChapter.DownloadUrl = chapters.ElementAt<ChapterDownloadInfo>(0).DownURL;

                        if (!DBService.SaveBookChapterUrl(currentChapter.RpID, currentChapter.BookId,
                                                          currentChapter.ChapterId,
                                                          chapters.ElementAt<ChapterDownloadInfo>(0).DownURL,
                                                          chapters.ElementAt<ChapterDownloadInfo>(0).SnbHash))
                        {
                            // If saving the new URL and hash fails, this pass ends before
                            // downloading, although DownloadUrl has already been updated in
                            // memory.
                            continue;
                        }
                    }
                }
                // With no URL the pass does nothing and ret stays false.
                if (!string.IsNullOrEmpty(currentChapter.DownloadUrl))
                {
                    bool md5Valid = true;
                    ret = DownloadRemoteFile(currentChapter.DownloadUrl, localPath, 8, ref md5Valid);
                    // MD5Valid reflects only the last attempt that actually downloaded; if no
                    // attempt did, it keeps its earlier value.
                    this.currentChapter.MD5Valid = md5Valid;
                }

            } while (!ret && tryCount > 0);

            if (ret)
            {
                this.currentChapter.DownloadStatus = 1;
            }

            // A failed hash check is saved for the chapter; a valid hash writes nothing.
            if (!this.currentChapter.MD5Valid)
            {
                DBService.UpdateChapterMD5Status(currentChapter.RpID, currentChapter.BookId, currentChapter.ChapterId, currentChapter.MD5Valid);
            }

            lastStepState = ret;
            return ret;
        }

        /// <summary>
        /// Replaces the file at filename with the body fetched from url and keeps the old file as a
        /// .bak copy until the new one is in place. timeout is in seconds, so the 8 passed by
        /// DoNext becomes an 8000 ms request timeout. Returns true only when the download completes
        /// and, if the chapter has an SnbHash, the body's MD5 matches it. md5valid is cleared only
        /// on a mismatch.
        /// </summary>
        private bool DownloadRemoteFile(string url, string filename, uint timeout, ref bool md5valid)
        {
            bool bResult = false;

            try
            {
                string tempFile = filename + ".tmp";

                string backupFile = filename + ".bak";

                /// Backup
                CommonUtils.MoveFile(filename, backupFile);

                //  Connector.
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.KeepAlive = true;
                req.Connection = "keepalive";
                req.Timeout = (int)timeout * 1000; //timeout,
                req.Proxy = null;
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();

                //  Write the file.
                int BufferSize = 8192;
                // The body is copied into memory as well as into the temp file, so its MD5 can be
                // computed after the download without reading the file back.
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (Stream fileStream = File.Open(tempFile, FileMode.Create, FileAccess.Write))
                        {
                            //  Write bytes.
                            int bytesSize;
                            byte[] downloadBuffer = new byte[BufferSize];
                            while ((bytesSize = responseStream.Read(downloadBuffer, 0, BufferSize)) != 0)
                            {
                                fileStream.Write(downloadBuffer, 0, bytesSize);
                                ms.Write(downloadBuffer, 0, bytesSize);
                            }
                            //  Flush and Close.
                        }
                        responseStream.Close();
                    }
                    bResult = true;
                    if (!string.IsNullOrEmpty(currentChapter.SnbHash))
                    {
                        using (MD5 md5 = new MD5CryptoServiceProvider())
                        {
                            ms.Position = 0;
                            byte[] hash = md5.ComputeHash(ms);
                            // BitConverter gives uppercase hex pairs joined by dashes; removing
                            // the dashes and comparing case-insensitively lets a lowercase stored
                            // hash match.
                            string dstHash = BitConverter.ToString(hash).Replace("-", "");
                            if (!string.IsNullOrEmpty(dstHash) && !currentChapter.SnbHash.Equals(dstHash, StringComparison.OrdinalIgnoreCase))
                            {
                                GlobalTrace.CommonLog.Error("DownloadChapters.cs\\DownloadRemoteFile:验证Hash失败。");
                                bResult = false;
                                md5valid = false;
                            }
                        }
                    }
                }

                /// Rename.
                File.Move(tempFile, filename);
                // The rename above runs whether or not the hash matched, so only the return value
                // and md5valid show a mismatch. The backup is deleted once the new file is in
                // place.
                if (File.Exists(backupFile))
                {
                    File.Delete(backupFile);
                }
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Error(ex);
                bResult = false;
                // The backup is restored only when no file is at filename, so a file that was
                // already renamed into place is kept.
                if (!File.Exists(filename) && File.Exists(filename + ".bak"))
                {
                    File.Move(filename + ".bak", filename);
                }
            }
            return bResult;
        }
    }
}
