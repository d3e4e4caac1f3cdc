/*
 * Converts a batch of private books with the shared SnbConvertManager and uploads each result to a
 * server as a multipart POST, reporting per-book status and progress through events. Execute marks
 * every book unfinished and queues files whose extension is in NoConvertFileExts for upload
 * directly. It hands the rest to the converter as one semicolon-separated list. Converter
 * messages, handled through subscriptions made in ConstructArgs, move converted books into the
 * upload queue and signal an AutoResetEvent. Execute's loop uploads one book at a time until no
 * book is unfinished or uploading stops; Abort, a converter exit, or a server disk-full reply ends
 * the batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizService.Native;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks
{
    public class UploadPrivateBook : Work
    {
        public List<PrivateBook> PrivateBooks { get; set; }
        public CONVPDF PdfConvArg { get; set; }
        public string UploadUrl { get; set; }
        public List<string> NoConvertFileExts { get; set; }
        public IntPtr MsgHwnd { get; set; }
        /// <summary>
        /// Set by Abort, and checked both by Execute's loop and after each 4 KB chunk in
        /// UploadSingleFile.
        /// </summary>
        private bool StopUploading { get; set; }

        /// <summary>
        /// Books ready to upload. Execute fills it before conversion starts and the converter
        /// handler adds to it afterwards, so from then on every access locks its SyncRoot.
        /// </summary>
        private Queue<PrivateBook> UploadQueue = new Queue<PrivateBook>(2048);
        /// <summary>
        /// Every book not yet finished. Execute's loop runs while this is non-empty, so each book
        /// must leave it through CompleteBook, Fail or Abort.
        /// </summary>
        private Queue<PrivateBook> UnCompletedQuene = new Queue<PrivateBook>(2048);
        /// <summary>
        /// Maps the converter's book index to its book. Keys count only the books sent for
        /// conversion, in the order of the list.
        /// </summary>
        private Dictionary<int, PrivateBook> ConvertDict = new Dictionary<int, PrivateBook>(2048);

        public event EventHandler<UploadEventArgs> BookStatusChanged;
        public event EventHandler<UploadEventArgs> UploadProgressChanged;
        public event EventHandler<UploadEventArgs> CurrentBookChanged;

        /// <summary>
        /// Wakes the upload loop as soon as the converter handler queues a book.
        /// </summary>
        private AutoResetEvent notifyUploadEvent = new AutoResetEvent(false);

        public UploadPrivateBook(List<PrivateBook> books, CONVPDF pdfConvArg, string uploadUrl, List<string> noneConvertFileExts, IntPtr msgHwnd)
        {
            PrivateBooks = books;
            PdfConvArg = pdfConvArg;
            UploadUrl = uploadUrl;
            NoConvertFileExts = noneConvertFileExts;
            MsgHwnd = msgHwnd;
        }

        /// <summary>
        /// Subscribes this instance to the singleton converter's events; Execute unsubscribes at
        /// its end, so the handlers live for one run.
        /// </summary>
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            SnbConvertManager.Instance.OnWIN32ConvertMsg += Instance_OnWIN32ConvertMsg;
            // 转换进程中止事件处理
            SnbConvertManager.Instance.OnConvertExited += Instance_OnConvertExited;
        }

        /// <summary>
        /// A converter exit marks every unfinished book as a failed conversion and empties the
        /// unfinished queue, which ends Execute's loop.
        /// </summary>
        private void Instance_OnConvertExited(object sender, EventArgs e)
        {
            Fail();
        }

        /// <summary>
        /// 遍历剩余未添加图书，置状态为失败
        /// </summary>
        private void Fail()
        {
            while (UnCompletedQuene.Count > 0)
            {
                SetBookStatus(UnCompletedQuene.Dequeue(), UploadStatus.转换失败);
            }
        }


        private void Instance_OnWIN32ConvertMsg(object sender, WIN32ConvertArgs e)
        {
            switch (e.Msg.Msg)
            {
                case SnbConvertManager.WIN32_CONVERT_PROGRESS:
                    SetUploadProgress(ConvertDict[e.Msg.BookIndex], e.Msg.Progress);
                    break;
                case SnbConvertManager.WIN32_CONVERT_DONE:
                    // Builds "<private book folder>\name[ext]". Example: D:\a\novel.pdf gives
                    // ...\novel[pdf], and the book's TargetPath becomes ...\novel[pdf].snb.
                    string tempPath = Path.Combine(GlobalUtil.GetPrivateBookPath(), string.Format("{0}[{1}]", Path.GetFileNameWithoutExtension(ConvertDict[e.Msg.BookIndex].Path), Path.GetExtension(ConvertDict[e.Msg.BookIndex].Path).Trim('.')));
                    ConvertDict[e.Msg.BookIndex].TargetPath = tempPath + ".snb";
                    SetBookStatus(ConvertDict[e.Msg.BookIndex], e.Msg.RetCode == 0 ? UploadStatus.转换完成 : UploadStatus.转换失败);
                    // A successful conversion goes into the upload queue under its lock and wakes
                    // the loop. A failed one leaves the unfinished queue at once, so the loop does
                    // not wait for it.
                    if (e.Msg.RetCode == 0)
                    {
                        lock (((ICollection)UploadQueue).SyncRoot)
                        {
                            UploadQueue.Enqueue(ConvertDict[e.Msg.BookIndex]);
                        }
                        notifyUploadEvent.Set();
                    }
                    else
                    {
                        CompleteBook(ConvertDict[e.Msg.BookIndex]);
                    }
                    
                    // Removes the directory at the same path without the .snb suffix;
                    // DeleteTempDir ignores any error.
                    DeleteTempDir(tempPath);
                    break;
                case SnbConvertManager.WIN32_CONVERT_START:
                    SetBookStatus(ConvertDict[e.Msg.BookIndex], UploadStatus.正在转换);
                    break;
                case SnbConvertManager.WIN32_CONVERT_ALLDONE:
                    break;
            }
        }

        private void DeleteTempDir(string path)
        {
            try
            {
                GlobalUtil.DeleteDirectory(path);
            }
            catch(Exception ex)
            {
            }
        }

        // 中途终止时，对未进行的添加书设置失败状态
        /// <summary>
        /// 中止转换和上传
        /// </summary>
        /// <param name="diskNotEnough">是否因为空间不足而中断转换和上传</param>
        public void Abort(bool diskNotEnough = false)
        {
            // Stops the converter first, then sets StopUploading so that a running upload ends
            // after its next chunk.
            SnbConvertManager.Instance.Abort();

            StopUploading = true;
            // 中途终止时点击的，直接设置为用户终止即可
            while (UnCompletedQuene.Count > 0)
            {
                // Every book still unfinished, including one that is mid-upload, gets the stop
                // reason as its status.
                SetBookStatus(UnCompletedQuene.Dequeue(), diskNotEnough ? UploadStatus.已终止出现磁盘空间不足 : UploadStatus.已终止所有书籍的添加);
            }
        }

        public override bool Execute()
        {
            // 是否因为服务器资源不足而中断
            bool isServerDiskNotEnough = false;
            // Counts only the books sent to the converter, so it matches each book's position in
            // the list given to StartConvert. Example: A (no conversion needed), B.pdf and C.epub
            // give "B.pdf;C.epub;", with ConvertDict[0] = B and ConvertDict[1] = C.
            int bookIndex = 0;

            StringBuilder sb = new StringBuilder();
            foreach (PrivateBook book in PrivateBooks)
            {
                UnCompletedQuene.Enqueue(book);

                // 不需要转换的书籍，直接加入到待上传队列中去
                if (NoConvertFileExts.Contains(book.ExtName))
                {
                    book.TargetPath = book.Path;
                    // 待上传队列
                    UploadQueue.Enqueue(book);
                    continue;
                }

                // 需要转换的先放到这个队列里面
                sb.Append(book.Path).Append(";");
                ConvertDict[bookIndex] = book;

                bookIndex++;
            }

            // 启动convert
            SnbConvertManager.Instance.StartConvert(sb.ToString(), MsgHwnd, (int)PdfConvArg);

            ///////////////////////////////////////// 开始上传 /////////////////////////////////////
            while (UnCompletedQuene.Count != 0 && !StopUploading)
            {
                PrivateBook book = null;
                lock (((ICollection)UploadQueue).SyncRoot)
                {
                    if (UploadQueue.Count > 0)
                    {
                        book = UploadQueue.Dequeue();
                    }
                }
                if (book == null)
                {
                    // Waits up to two seconds for a converted book, then rechecks the loop
                    // condition, so a queue emptied by Fail or Abort is noticed even without a
                    // signal.
                    notifyUploadEvent.WaitOne(2000);
                    continue;
                }
                this.currentBook = book;
                OnCurrentBookChanged(book);
                // UploadBook returns true only for a server disk-full reply, and the remaining
                // books are then marked as stopped for lack of disk space.
                isServerDiskNotEnough = UploadBook(book);
                if (isServerDiskNotEnough)
                {
                    Abort(true);
                    break;
                }
            }

            // SUCCESS is set whatever happened to individual books; each book's own Status holds
            // its outcome.
            Args.Status = WorkStatus.SUCCESS;
            //反注册事件，防止重复处理
            SnbConvertManager.Instance.OnWIN32ConvertMsg -= Instance_OnWIN32ConvertMsg;
            SnbConvertManager.Instance.OnConvertExited -= Instance_OnConvertExited;
            return true;
        }

        /// <summary>
        /// The book whose progress the upload callback reports; it is set just before each upload.
        /// </summary>
        PrivateBook currentBook;

        /// <summary>
        /// The server replies with JSON holding an integer "retcode": 0 means uploaded, 2 means the
        /// server is out of disk space, and anything else is a failure. A null or empty reply
        /// counts as a user stop when StopUploading is set, and as a failure otherwise. Whatever
        /// the result, the book leaves the unfinished queue at the end.
        /// </summary>
        private bool UploadBook(PrivateBook book)
        {
            bool diskNotEnough = false;

            SetBookStatus(book, UploadStatus.正在上传);

            try
            {
                // 不合法的URL直接退出
                Uri uri = new Uri(UploadUrl);
                // A malformed UploadUrl has already thrown in the Uri constructor above, and the
                // catch below turns that into a failed status.
                string retContent = this.UploadSingleFile(UploadUrl, book.TargetPath, Path.GetFileName(book.TargetPath), new UploadCallback(UploadCallbackImp));
                if (retContent != null && !string.IsNullOrEmpty(retContent))
                {
                    JObject json = JObject.Parse(retContent);
                    if ((int)json["retcode"] == 0)
                    {
                        // Progress is set to 100 here because the percentages from
                        // UploadSingleFile stay below 100.
                        SetUploadProgress(book, 100);
                        SetBookStatus(book, UploadStatus.公有书籍完成);
                    }
                    // 服务器端磁盘不足，导致上传文件失败
                    else if ((int)json["retcode"] == 2)
                    {
                        diskNotEnough = true;
                        SetUploadProgress(book, 100);
                        SetBookStatus(book, UploadStatus.已终止出现磁盘空间不足);
                    }
                    else
                    {
                        SetBookStatus(book, UploadStatus.公有书籍失败);
                    }
                }
                else
                {
                    // 如果是用户主动中止的
                    if (StopUploading)
                    {
                        SetBookStatus(book, UploadStatus.已终止所有书籍的添加);
                    }
                    else
                    {
                        SetBookStatus(book, UploadStatus.公有书籍失败);
                    }
                }
            }
            catch (Exception e)
            {
                SetBookStatus(book, UploadStatus.公有书籍失败);
                GlobalTrace.CommonLog.Error("Error occured in upload private book:", e);
            }

            CompleteBook(book);
            return diskNotEnough;
        }

        /// <summary>
        /// Under the queue's lock, removes and returns the oldest unfinished book, or returns null
        /// when none is left.
        /// </summary>
        private PrivateBook CompleteFirstBook()
        {
            lock (((ICollection)UnCompletedQuene).SyncRoot)
            {
                if (UnCompletedQuene.Count == 0)
                {
                    return null;
                }
                return UnCompletedQuene.Dequeue();
            }
        }

        /// <summary>
        /// Rotates the queue once, dropping only the first entry that is the same object as book
        /// and keeping the others in order. Example: [A, B, C] with B gives [A, C]; a book that is
        /// not in the queue leaves it unchanged.
        /// </summary>
        private void CompleteBook(PrivateBook book)
        {
            lock (((ICollection)UnCompletedQuene).SyncRoot)
            {
                int count = UnCompletedQuene.Count;
                bool removed = false;
                for (int i = 0; i < count; i++)
                {
                    PrivateBook item = UnCompletedQuene.Dequeue();
                    if (!removed && item == book)
                    {
                        removed = true;
                        continue;
                    }
                    UnCompletedQuene.Enqueue(item);
                }
            }
        }

        private void OnCurrentBookChanged(PrivateBook book)
        {
            // Raised with the book passed in; currentBook has just been set to that same book by
            // Execute.
            if (currentBook != null && CurrentBookChanged != null)
            {
                CurrentBookChanged(this, new UploadEventArgs { Book = book });
            }
        }

        /// <summary>
        /// Target of the upload callback; forwards each percentage to the book now uploading.
        /// </summary>
        private void UploadCallbackImp(int nValue)
        {
            if(currentBook != null)
            {
                SetUploadProgress(currentBook, nValue);
            }
        }

        private void SetUploadProgress(PrivateBook book, int nValue)
        {
            // Fires the event only on a change, so repeated equal percentages from a chunked
            // upload raise no extra events.
            if (book.UploadProgress != nValue)
            {
                book.UploadProgress = nValue;
                if (UploadProgressChanged != null)
                {
                    UploadProgressChanged(this, new UploadEventArgs { Book = book });
                }
            }
        }

        private void SetBookStatus(PrivateBook book, UploadStatus uploadStatus)
        {
            // Fires the event only when the status actually changes.
            if (book.Status != uploadStatus)
            {
                book.Status = uploadStatus;
                if (BookStatusChanged != null)
                {
                    BookStatusChanged(this, new UploadEventArgs { Book = book });
                }
            }
        }

        /// <summary>
        /// Sends the file as one multipart/form-data part named "upload_book" and returns the
        /// response body. It returns null after a user stop or any logged error. Because the
        /// request body is not buffered, ContentLength is computed in advance from the header
        /// bytes, the file size and the closing boundary.
        /// </summary>
        private string UploadSingleFile(string addr, string filePath, string saveName, UploadCallback callback)
        {
            string result = null;
            // Turns off Expect: 100-continue both process-wide and on this request's service
            // point, so the body is sent without waiting for an interim reply.
            ServicePointManager.Expect100Continue = false;

            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fileStream);

            // The boundary is dashes plus the current tick count in hex. The same string appears
            // in the Content-Type, at the part start and on the closing line.
            string strBoundary = "----------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + strBoundary + "--\r\n");

            StringBuilder sb = new StringBuilder();
            sb.Append("--");
            sb.Append(strBoundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"upload_book\"; filename=\"");
            sb.Append(saveName);
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            const string contentType = "application/octet-stream";
            sb.Append(contentType);
            sb.Append("\r\n");
            sb.Append("\r\n");

            string strPostHeader = sb.ToString();
            // Encoded as UTF-8 so non-ASCII file names survive. Its byte count, not its character
            // count, goes into ContentLength.
            byte[] postHeaderBytes = Encoding.UTF8.GetBytes(strPostHeader);
            // 注意指定URL
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(addr));
            httpWebRequest.Method = "POST";
            httpWebRequest.ServicePoint.Expect100Continue = false;
            // 阻塞5分钟
            httpWebRequest.Timeout = 300000;

            // 是多个图书分隔的都相同
            httpWebRequest.ContentType = "multipart/form-data; boundary=" + strBoundary;
            long length = fileStream.Length + postHeaderBytes.Length + boundaryBytes.Length;
            long fileLength = fileStream.Length;
            httpWebRequest.ContentLength = length;
            // With buffering off, bytes go out as they are written, so ContentLength must already
            // be set before GetRequestStream.
            httpWebRequest.AllowWriteStreamBuffering = false;

            try
            {
                try
                {
                    int bufferLength = 4096;

                    //每次上传4k
                    byte[] buffer = new byte[bufferLength];
                    //已上传的字节数
                    long offset = 0;
                    int size = r.Read(buffer, 0, bufferLength);
                    try
                    {
                        Stream requestStream = httpWebRequest.GetRequestStream();

                        requestStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);

                        while (size > 0)
                        {
                            requestStream.Write(buffer, 0, size);
                            offset += size;
                            if (callback != null)
                            {
                                try
                                {
                                    // The percentage is taken against the total length, including
                                    // header and trailer, so it never reaches 100. Example: a
                                    // 1,000,000-byte file with 200 header bytes and 50 trailer
                                    // bytes gives 1,000,000 * 100 / 1,000,250 = 99 after the last
                                    // chunk. An exception from the callback is logged and the
                                    // upload continues.
                                    callback((int)(offset * 100 / length));
                                }
                                catch (Exception ex)
                                {
                                    GlobalTrace.CommonLog.Info("Exception occurred in upload snb callback", ex);
                                }
                            }
                            // Checked after each chunk. Closing the stream ends the body early,
                            // and the response is then skipped below, so the method returns null.
                            if (this.StopUploading)
                            {
                                requestStream.Close();

                                GlobalTrace.CommonLog.Info(string.Format("user canceled file upload:{0}", filePath));
                                break;
                            }
                            size = r.Read(buffer, 0, bufferLength);
                        }

                        requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);

                        requestStream.Flush();

                        requestStream.Close();
                    }
                    catch (Exception writeEx)
                    {
                        // 网络不正常时写入会抛异常，这里忽略
                    }
                    // Also reached after a swallowed write error. Unless stopped, GetResponse then
                    // returns the server's reply or throws into the outer catch, which leaves
                    // result null.
                    if (this.StopUploading)
                    {
                        GlobalTrace.CommonLog.Info(string.Format("user canceled file upload:{0}", filePath));
                    }
                    else
                    {
                        WebResponse response = httpWebRequest.GetResponse();

                        Stream stream = response.GetResponseStream();
                        StreamReader streamReader = new StreamReader(stream);
                        result = streamReader.ReadToEnd();
                        stream.Close();
                        streamReader.Close();
                    }
                }
                catch (Exception e)
                {
                    GlobalTrace.CommonLog.Error(string.Format("error occurred in upload {0} to {1} ", filePath, addr), e);
                }
            }
            finally
            {
                // The file is closed on success, stop or error alike.
                fileStream.Close();
                r.Close();
            }
            return result;
        }

        /// <summary>
        /// Receives the upload percentage, always below 100.
        /// </summary>
        public delegate void UploadCallback(Int32 nValue);
    }

    /// <summary>
    /// Carries the affected book to the BookStatusChanged, UploadProgressChanged and
    /// CurrentBookChanged handlers.
    /// </summary>
    public class UploadEventArgs : EventArgs
    {
        public PrivateBook Book { get; set; }
    }
}
