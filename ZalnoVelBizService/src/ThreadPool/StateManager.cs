/*
 * Tracks chapter download progress for books registered under a key built from RpId and BookId,
 * and passes completion notices from workers on to subscribers through events. Register creates
 * one progress record per key. OnBookChapterInfoSyncEnded fills in the chapter counts, and each
 * OnChapterDownloadEnded call adds a success or a failure and reports a snapshot.
 * GetChapterCountInfo and Update read or adjust the totals, and Unregister or Clear drop records.
 * Every read or write of the dictionary happens under a lock on the instance, and events that
 * depend on it are raised only after the lock is released.
 */
using System;
using System.Collections.Generic;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.APIWorks;
namespace ZalnoVel.BizService.ThreadPool
{
    /// <summary>
    /// 管理器指向状态的单类。
    /// </summary>
    public class StateManager
    {
        /// <summary>
        /// Mutable counters for one registered book. They are changed in place, so any access must
        /// stay inside lock(this), as every method here does.
        /// </summary>
        protected class WrapperBook
        {
            public Book book;
            public int totalChapterCount;
            public int downloadableChapterCount;
            /// <summary>
            /// Starts at 0 on Register. OnBookChapterInfoSyncEnded overwrites it, and then each
            /// successful chapter download adds one.
            /// </summary>
            public int localChapterCount;
            public int failureDownloadedChapterCount;
            
        }
        /// <summary>
        /// Keys have the form rpid_bookid, so RpId 3 and BookId 42 give "3_42". Every method builds
        /// the key the same way, and a different format would silently miss entries.
        /// </summary>
        private IDictionary<string, WrapperBook> books = new Dictionary<string, WrapperBook>();//指定资源堆栈,rpid+bookid,bookid，该队列中存放未同步完成的bookid
        /// <summary>
        /// 全书籍信息同步完成的事件
        /// </summary>
        public event WorkEventHandler AllBookInfoSyncEnded;
        /// <summary>
        /// 全书籍详情同步完成的事件
        /// </summary>
        public event WorkEventHandler BooksDetailInfoSyncEnded;
        /// <summary>
        /// 书架书籍更新完成的事件
        /// </summary>
        public event WorkEventHandler CheckUpdateEnded;
        /// <summary>
        /// 全用户书架同步完成的事件
        /// </summary>
        public event WorkEventHandler WholeShelfSyncEnded;
        /// <summary>
        /// 下载书籍章节信息完成的事件
        /// </summary>
        public event WorkEventHandler BookChapterInfoSyncEnded;
        /// <summary>
        /// 书籍信息同步完成的事件
        /// </summary>
        public event WorkEventHandler BookSyncEnded;
        /// <summary>
        /// 下载章节完成的事件
        /// </summary>
        public event WorkEventHandler ChapterDownloadEnded;
        /// <summary>
        /// 下载封面完成的事件
        /// </summary>
        public event WorkEventHandler CoverDownloadEnded;
        /// <summary>
        /// 从书架中删除书籍的事件
        /// </summary>
        public event WorkEventHandler BookForceDeleted;

        public StateManager()
        {
        }

        /// <summary>
        /// Creates the shared instance lazily on first access. The constructor is public, so
        /// separate instances can also exist, each with its own dictionary and event subscribers.
        /// </summary>
        public static StateManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StateManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 向状态管理类中注册需同步的书籍
        /// </summary>
        public bool Register(Book _book, int _totalChapterCount)
        {
            lock (this)
            {
                // If the key already exists, the record is left as it is. Registering again does
                // not reset the counters or replace the total.
                var key = _book.RpId + "_" + _book.BookId;
                if (!books.ContainsKey(key))
                {
                    books[key] = new WrapperBook()
                    {
                        book = _book,
                        totalChapterCount = _totalChapterCount,
                        localChapterCount = 0,
                        downloadableChapterCount = 0,
                        failureDownloadedChapterCount = 0
                    };
                }
                // Returns true both for a new record and for one that already existed.
                return true;
            }
        }

        /// <summary>
        /// 判断某本书是否已经或正在同步
        /// </summary>
        public bool IsRegistered(int rpid, int bookid)
        {
            lock (this)
            {
                var key = rpid + "_" + bookid;
                return books.ContainsKey(key);
            }
        }

        /// <summary>
        /// 解除所有信息的绑定，以结束绑定周期。
        /// </summary>
        public void Unregister(int rpId, int bookId)
        {
            lock (this)
            {
                var key = rpId + "_" + bookId;
                try
                {
                    // Dictionary.Remove returns false for a missing key, so unregistering an
                    // unknown book does nothing.
                    books.Remove(key);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 书籍章节同步完成后触发
        /// </summary>
        public void OnBookChapterInfoSyncEnded(int rpId, int bookId, int chapterCount, int localChapterCount, bool isSuccess)
        {
            lock (this)
            {
                var key = rpId + "_" + bookId;
                // For an unregistered book the method returns here, and no event is raised.
                if (!books.ContainsKey(key))
                {
                    // 该书未登记在册
                    return;
                }
                // A chapterCount of -1 leaves the stored counts untouched, but the event below is
                // still raised with the values that were passed in.
                if (chapterCount != -1)
                {
                    var book = books[key];
                    book.downloadableChapterCount = chapterCount;
                    book.localChapterCount = localChapterCount;
                }
            }
            // The event is built and raised after the lock is released, so handlers do not hold up
            // other threads waiting on this instance.
            var args = new WorkEventArgs();
            args.Result = new SyncChapterInfoResult()
            {
                RpId = rpId,
                BookId = bookId,
                ChapterCount = chapterCount,
                LocalChapterCount = localChapterCount,
                IsSuccess = isSuccess
            };
            args.Status = isSuccess ? WorkStatus.SUCCESS : WorkStatus.FAILED;
            // With no subscribers the event is null and nothing is raised.
            if (BookChapterInfoSyncEnded != null)
            {
                BookChapterInfoSyncEnded(this, args);
            }
        }

        /// <summary>
        /// 检查更新完成后触发
        /// </summary>
        public void OnCheckUpdateEnded(Object sender, IList<Book> updateBooks, string sdid)
        {
            var args = new WorkEventArgs();
            // This method and the other two list-based notifications always report SUCCESS. Their
            // payload pairs the book list with the given sdid.
            args.Result = new BookInfoSyncResult(updateBooks, sdid);
            args.Status = WorkStatus.SUCCESS;
            if (CheckUpdateEnded != null)
            {
                CheckUpdateEnded(sender, args);
            }
        }
        /// <summary>
        /// 书架中的书籍信息同步完毕后触发
        /// </summary>
        public void OnBookInfoSyncEnded(Object sender, IList<Book> books, string sdid)
        {
            var args = new WorkEventArgs();
            args.Result = new BookInfoSyncResult(books, sdid);
            args.Status = WorkStatus.SUCCESS;
            if (AllBookInfoSyncEnded != null)
            {
                AllBookInfoSyncEnded(sender, args);
            }
        }

        /// <summary>
        /// 全书籍详情同步完成后触发
        /// </summary>
        public void OnBookDetailInfoSyncEnded(Object sender, IList<Book> books, string sdid)
        {
            var args = new WorkEventArgs();
            args.Result = new BookInfoSyncResult(books, sdid);
            args.Status = WorkStatus.SUCCESS;
            if (BooksDetailInfoSyncEnded != null)
            {
                BooksDetailInfoSyncEnded(sender, args);
            }
        }

        /// <summary>
        /// 下载封面完成后触发
        /// </summary>
        /// <param name="downloadResult">封面下载结果</param>
        public void OnCoverDownloadEnded(Object sender, CoverDownloadResult downloadResult)
        {
            // Status is not set here, so it keeps whatever default WorkEventArgs gives it.
            var args = new WorkEventArgs();
            args.Result = downloadResult;
            if (CoverDownloadEnded != null)
            {
                CoverDownloadEnded(sender, args);
            }
        }

        /// <summary>
        /// 删除书籍成功后触发
        /// </summary>
        public void OnBookForceDeleted(Object sender, SyncBookResult syncResult)
        {
            var args = new WorkEventArgs();
            args.Result = syncResult;
            if (BookForceDeleted != null)
            {
                BookForceDeleted(sender, args);
            }
        }

        public void OnWholeShelfSyncEnded(Object sender, Object a)
        {
            // The event carries a fresh WorkEventArgs with no Result or Status assigned.
            var args = new WorkEventArgs();
            if (WholeShelfSyncEnded != null)
            {
                WholeShelfSyncEnded(sender, args);
            }
        }

        /// <summary>
        /// 每下载成功解密成功一个章节就调用这个方法来触发事件
        /// </summary>
        public void OnChapterDownloadEnded(int rpId, int bookId, int chapterId, bool isSuccess)
        {
            var args = new WorkEventArgs();
            WrapperBook book = null;
            lock (this)
            {
                var key = rpId + "_" + bookId;
                // Progress for unregistered books, including those removed by Unregister or Clear,
                // is dropped without raising an event.
                if (!books.ContainsKey(key))
                {
                    // 该书未登记在册
                    return;
                }
                book = books[key];
                // Example: with 10 downloadable chapters, local 4 and failures 1, a success makes
                // local 5, and ChapterCountHasTried becomes 6.
                if (isSuccess)
                {
                    book.localChapterCount++;
                }
                else
                {
                    book.failureDownloadedChapterCount++;
                }
                args.Status = isSuccess ? WorkStatus.SUCCESS : WorkStatus.FAILED;
                // The snapshot is taken inside the lock, so its counts match the update made by
                // this call even when other threads report chapters at the same time.
                args.Result = new ChapterDownloadResult()
                {
                    RpId = rpId,
                    BookId = bookId,
                    ChapterID = chapterId,
                    ChapterCount = book.downloadableChapterCount,
                    LocalChapterCount = book.localChapterCount,
                    ChapterCountHasTried = book.localChapterCount + book.failureDownloadedChapterCount,
                    IsSuccess = isSuccess
                };
            }
            if (ChapterDownloadEnded != null)
            {
                ChapterDownloadEnded(this, args);
            }
        }

        /// <summary>
        /// 上传每本书的修改信息完成后触发
        /// </summary>
        public void OnBookSyncEnded(int rpId, int bookId, bool submitBySyncShelf, bool success = true)
        {
            // success defaults to true. No dictionary lookup is done here, so this event also
            // fires for books that were never registered.
            var args = new WorkEventArgs()
            {
                Status = success ? WorkStatus.SUCCESS : WorkStatus.FAILED
            };
            args.Result = new SyncBookResult()
            {
                SubmitBySyncShelf = submitBySyncShelf,
                RpId = rpId,
                BookId = bookId
            };
            if (BookSyncEnded != null)
            {
                BookSyncEnded(this, args);
            }
        }

        /// <summary>
        /// 查询书的章节下载信息
        /// success为true才有返回值
        /// </summary>
        public bool GetChapterCountInfo(int rpId, int bookId, out int totalChapterCount, out int successChapterCount, out int failedChapterCount)
        {
            // totalChapterCount comes from Register or Update, not from the downloadable count set
            // by OnBookChapterInfoSyncEnded.
            lock (this)
            {
                var key = rpId + "_" + bookId;
                if (!books.
                    ContainsKey(key))
                {
                    // For an unknown key all three outputs are -1 and the method returns false.
                    totalChapterCount = -1;
                    successChapterCount = -1;
                    failedChapterCount = -1;
                    return false;
                }
                totalChapterCount = books[key].totalChapterCount;
                successChapterCount = books[key].localChapterCount;
                failedChapterCount = books[key].failureDownloadedChapterCount;
            }
            return true;
        }

        /// <summary>
        /// Replaces only the total chapter count of a registered book and leaves the progress
        /// counters alone. It returns false when the key is not registered.
        /// </summary>
        internal bool Update(int rpId, int bookId, int count)
        {
            lock (this)
            {
                var key = rpId + "_" + bookId;
                if (!books.ContainsKey(key))
                {
                    return false;
                }
                books[key].totalChapterCount = count;
            }
            return true;
        }

        #region 清空程序状态。

        /// <summary>
        /// Drops every record at once. Later progress calls for those books return early until they
        /// are registered again.
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                books.Clear();
            }
        }

        #endregion

        /// <summary>
        /// 信息同步工作结果。
        /// </summary>
        public class BookInfoSyncResult
        {
            /// <summary>
            /// Stores the list reference exactly as given, together with the shelf identifier it
            /// was synced for.
            /// </summary>
            public BookInfoSyncResult(IList<Book> books, string sdid)
            {
                this.Books = books;
                this.SDID = sdid;
            }

            /// <summary>
            /// 当前同步的书籍。
            /// </summary>
            public IList<Book> Books
            {
                get;
                set;
            }
            /// <summary>
            /// 同步该书籍列表的书架SDID。
            /// </summary>
            public string SDID
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Backing field for Instance. It stays null until Instance is first read.
        /// </summary>
        private static StateManager _instance;
    }
}
