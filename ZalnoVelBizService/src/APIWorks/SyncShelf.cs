/*
 * Synchronizes an account's local bookshelf with the server and reports what changed. Execute
 * skips the default account and otherwise runs UpdateShelf. UpdateShelf uploads offline deletes,
 * pulls the server shelf newer than the stored update tag, filters and stores it, checks for new
 * chapters and queues cover downloads, stopping at the first failed step. Added, removed and
 * updated books are gathered in the SyncShelfResult held in _result and exposed as Args.Result.
 * SyncShelfResult is a plain holder for those three lists and the SDID.
 */
namespace ZalnoVel.BizService.APIWorks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Amib.Threading;
    using Qualarel.Api.Entity;
    using Qualarel.Api.Request;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.ThreadPool;
    using ZalnoVel.Common.Datas;
    using ZalnoVel.Common.Utils;

    /// <summary>
    /// 同步书架
    /// </summary>
    public class SyncShelf : Work
    {
        /// <summary>
        /// Created by ConstructArgs and written by the steps below without null checks, so
        /// ConstructArgs must have run before Execute.
        /// </summary>
        private SyncShelfResult _result = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncShelf"/> class.
        /// </summary>
        /// <param name="sdid">The sdid.</param>
        public SyncShelf(string sdid)
        {
            SDID = sdid;
        }

        /// <summary>
        /// ・Gets or sets the SDID.
        /// </summary>
        /// <value>
        /// The SDID.
        /// </value>
        public string SDID { get; set; }

        /// <summary>
        /// ・Gets or sets a value indicating whether [asynchronous check updates].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [asynchronous check updates]; otherwise, <c>false</c>.
        /// </value>
        public bool AsyncCheckUpdates { get; set; }

        /// <summary>
        /// ・Constructs the args.
        /// </summary>
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            _result = new SyncShelfResult();
            Args.Result = _result;
            // SDID is copied when Args is built, so a later change to SDID does not reach the
            // result.
            _result.SDID = SDID;
        }

        /// <summary>
        /// ・Executes this work.
        /// </summary>
        /// <returns>执行成功与否</returns>
        public override bool Execute()
        {
            GlobalTrace.CommonLog.Info("SyncShelf.cs:" + SDID + " 开始。");
            // The default account is never synced. The || short-circuits, UpdateShelf is not
            // called and the status is FAILURE.
            if (ApiPoolData.Instance.IsDefaultSDID(SDID) || !UpdateShelf())
            {
                GlobalTrace.CommonLog.Info("SyncShelf.cs:" + SDID + " 失败。");
                Args.Status = WorkStatus.FAILURE;
            }
            else
            {
                GlobalTrace.CommonLog.Info("SyncShelf.cs:" + SDID + " 成功。");
                Args.Status = WorkStatus.SUCCESS;
                // Only a successful sync raises the book-info-sync-ended notification.
                StateManager.Instance.OnBookInfoSyncEnded(this, null, SDID);
            }

            Args.Result = _result;
            // Always returns true; the outcome is carried by Args.Status.
            return true;
        }

        private bool CheckUpdate()
        {
            var worker = new CheckUpdates(SDID);
            // In async mode the CheckUpdates work runs on the common pool and its books go to
            // StateManager.OnCheckUpdateEnded, not into _result. In sync mode they are copied into
            // _result.UpdateBooks.
            if (AsyncCheckUpdates)
            {
                worker.Ended += (object s, WorkEventArgs a) =>
                {
                    if (a.Status == WorkStatus.SUCCESS
                    && a.Result != null)
                    {
                        // The as cast yields null if Result is not a List<Book>. CheckUpdates
                        // stores a List, so the cast succeeds.
                        IList < ZalnoVel.BizModel.Entity.Book> books = a.Result as List<ZalnoVel.BizModel.Entity.Book>;
                        StateManager.Instance.OnCheckUpdateEnded(this, books, SDID);
                    }
                };
                ThreadPoolUtils.AddToCommon(worker);
            }
            else
            {
                // A CheckUpdates run that finds another one already active reports SUCCESS with a
                // null Result, so nothing is added here.
                worker.Execute();
                if (worker.Args.Status == WorkStatus.SUCCESS
                && worker.Args.Result != null)
                {
                    IList<BizModel.Entity.Book> books = worker.Args.Result as List<BizModel.Entity.Book>;
                    foreach (var book in books)
                    {
                        // The last-update chapter fields are copied onto the BookExt in addition
                        // to what the Book constructor receives.
                        var bookExt = new BookExt(book)
                        {
                            LastUpdateChapterId = book.LastUpdateChapterId,
                            LastUpdateChapterName = book.LastUpdateChapterName,
                            LastUpdateChapterts = book.LastUpdateChapterts,
                        };
                        if (_result.UpdateBooks == null)
                        {
                            _result.UpdateBooks = new List<BookExt>();
                        }

                        _result.UpdateBooks.Add(bookExt);
                    }
                }
            }

            // Always true, so this step never makes UpdateShelf fail.
            return true;
        }

        /// <summary>
        /// Order matters: offline deletes go up before the server shelf is pulled, and the update
        /// check runs on the merged local shelf. The first step that returns false stops the rest,
        /// including cover downloads.
        /// </summary>
        private bool UpdateShelf()
        {
            //将离线做过的删除操作上传
            if (!UpdateLocalBooksToNet())
            {
                return false;
            }
            if (!UpdateNetBooksToLocal())
            {
                return false;
            }
            if (!CheckUpdate())
            {
                return false;
            }

            DownloadCovers();
            return true;
        }

        private bool UpdateLocalBooksToNet()
        {
            var worker = new UploadOfflineDelete(SDID);
            // The whole sync depends on UploadOfflineDelete's Execute result.
            return worker.Execute();
        }

        private bool UpdateNetBooksToLocal()
        {
            User user = DBService.FetchUserBySDID(SDID);
            User_GetBookshelf getShelfReq = new User_GetBookshelf();
            // Sends the locally stored shelf tag. The tag advances only after GetBookDetails ends,
            // so a sync started before then sends the old tag again.
            getShelfReq.setUpdateTag(user.ShelfUpdateTag);
            Context.FillResponse(getShelfReq);
            Api_Bookshelf getShelfResp = getShelfReq.GetResponse();

            if (getShelfResp == null)
            {
                GlobalTrace.CommonLog.Info("SyncShelf.cs/UpdateNetBooksToLocal(): User_GetBookshelf 失败，原因" + getShelfReq.GetReturnCode() + "|" + getShelfReq.GetReturnMessage());
                return false;
            }

            // Nothing changes locally unless the server tag is newer than the stored one.
            // Otherwise this step still succeeds.
            if (user.ShelfUpdateTag < getShelfResp.updateTag)
            {
                //获取网络最新书架上的书籍
                ICollection<BizModel.Entity.Book> books = ProtoConverter.BookItemList_To_BookList(getShelfResp.item).OrderBy(b => b.UpdateShelfStatusTime).ToList();
                //新用户首次登陆可能使用离线添加加的书
                bool isFirstTimeSync = user.ShelfUpdateTag == 0;
                // Removes entries from books in place, so the count logged and stored below is the
                // filtered one.
                CheckShelfBooksChanged(books, isFirstTimeSync);
                GlobalTrace.CommonLog.Info("SyncShelf.cs/UpdateNetBooksToLocal(): UpdateLocalBooksInfo 新增书籍数:" + books.Count);
                //更新本地用户书架数据
                if (!UpdateLocalBooksInfo(books))
                {
                    return false;
                }

                foreach (var book in books)
                {
                    if (_result.AddedBooks == null)
                    {
                        _result.AddedBooks = new List<BookExt>();
                    }
                    var bookExt = new BookExt(book);
                    // Each added book in the result gets the current time as its last read time.
                    bookExt.LastReadTime = DateTime.Now;
                    _result.AddedBooks.Add(bookExt);
                }

				// Book details are fetched on the common pool, and this method returns without
				// waiting for them.
				GetBookDetails detailsWork = new GetBookDetails(books, SDID);
				detailsWork.Ended += (s, a) =>
				{
                    //设置案更新时间标签
                    user = DBService.FetchUserBySDID(SDID);
                    // getShelfResp is captured by the handler. The user row is re-read first, so
                    // the tag is written onto its current state.
                    user.ShelfUpdateTag = getShelfResp.updateTag;
                    DBService.UpdateCurrentUser(user);
                };
                //异步获取书籍详细信息
				ThreadPoolUtils.AddToCommon(detailsWork);
            }
            return true;
        }

        private bool UpdateLocalBooksInfo(ICollection<BizModel.Entity.Book> books)
        {
            // Its result decides whether the pulled shelf counts as stored.
            return DBService.AddOrUpdateUserBooks(SDID, books);
        }

        private void DownloadCovers()
        {
            // These are books the database lists as lacking a cover. A cover file already on disk
            // is only recorded; any other book is queued for download.
            ICollection<BizModel.Entity.Book> books = DBService.BooksWithoutCover();
            IList<Work> workers = new List<Work>();
            ICollection<BizModel.Entity.Book> offlineCoversBooks = new List<BizModel.Entity.Book>();
            foreach (var book in books)
            {
                // The path is CoverPath, a backslash, then the file name generated from the
                // rpid/bookid pair.
                string fileName = GlobalData.CoverPath + "\\" + CommonUtils.GenCoverFileName(book.RpId, book.BookId);
                if (!CommonUtils.FileExists(fileName))
                {
                    DownloadCover downwork = new DownloadCover(book);
                    // Downloads are queued at below-normal priority.
                    downwork.Priority = WorkItemPriority.BelowNormal;
                    workers.Add(downwork);
                }
                else
                {
                    book.CoverDownloaded = true;
                    offlineCoversBooks.Add(book);
                    WorkEventArgs args = new WorkEventArgs();
                    CoverDownloadResult cdresult = new CoverDownloadResult()
                    {
                        RpId = book.RpId,
                        BookId = book.BookId,
                        CoverLocalPath = book.CoverImageLocalURL,
                    };
                    args.Result = cdresult;
                }
            }

            // Books whose cover was found on disk are marked downloaded in one batch call.
            DBService.UpdateBooksCoverDownloadStatus(offlineCoversBooks, true);
            // Workers are submitted in the reverse of the database order.
            ThreadPoolUtils.AddToSync(workers.Reverse().ToList());
        }

        private void CheckShelfBooksChanged(ICollection<BizModel.Entity.Book> networkBooks, bool userFirstSync)
        {
            // Books to drop from networkBooks are collected here and removed after the loop,
            // because removing from a list while a foreach walks it throws
            // InvalidOperationException.
            ICollection<BizModel.Entity.Book> removeBooks = new List<BizModel.Entity.Book>();
            //1.获取预留书列表
            ICollection<BizModel.Entity.Book> reservedBooks = DBService.ReservedBooks();
            // Reserved books become a string of "rpid_bookid," items. Wrapping both sides in
            // commas makes the match whole-item: ",3_10,5_7," contains ",5_7," but not ",15_7,".
            string reservedBookIds = String.Empty;
            foreach (BizModel.Entity.Book book in reservedBooks)
            {
                reservedBookIds += String.Format("{0}_{1},", book.RpId, book.BookId);
            }

            //2.遍历网络书架列表，检测第一次更新下是否有书籍误删
            foreach (BizModel.Entity.Book networkBook in networkBooks)
            {
                string rpidBookId = networkBook.RpId + "_" + networkBook.BookId;
                //第一次更新时。
                if (networkBook.IsDeleted)
                {
                    // A book deleted on the server is removed locally on any later sync. On the
                    // first sync only reserved books are removed, so other local copies survive,
                    // though they are still dropped from the list to add.
                    if (!userFirstSync || ("," + reservedBookIds).Contains("," + rpidBookId + ","))
                    {
                        if (_result.RemovedBooks == null)
                        {
                            _result.RemovedBooks = new List<BookExt>();
                        }
                        var bookExt = DBService.UBookExt(SDID, networkBook.RpId, networkBook.BookId);
                        if (bookExt != null)
                        {
                            _result.RemovedBooks.Add(bookExt);
                        }

                        DBService.RemoveUserBook(SDID, networkBook.RpId, networkBook.BookId);
                        SyncWorkQueue.SyncWorksSingleton.RemoveFromQueue(networkBook.RpId, networkBook.BookId, SDID);
                        GlobalTrace.CommonLog.Info("SyncShelf.cs/CheckShelfBooksChanged(): 删除书籍" + networkBook.BookName + "_" + networkBook.RpId + "_" + networkBook.BookId);
                    }
                    removeBooks.Add(networkBook);
                }
                else if (networkBook.BookFormat != (uint)BOOK_FORMAT.TXT)
                {
                    // Books in any format other than TXT are dropped from the list without
                    // touching the local shelf.
                    removeBooks.Add(networkBook);
                }
                else if (networkBook.AuditStatus == -1)
                {
                    // AuditStatus -1 removes the book locally and from the sync queue, the same as
                    // a server deletion.
                    if (_result.RemovedBooks == null)
                    {
                        _result.RemovedBooks = new List<BookExt>();
                    }
                    var bookExt = DBService.UBookExt(SDID, networkBook.RpId, networkBook.BookId);
                    if (bookExt != null)
                    {
                        _result.RemovedBooks.Add(bookExt);
                    }
                    DBService.RemoveUserBook(SDID, networkBook.RpId, networkBook.BookId);
                    SyncWorkQueue.SyncWorksSingleton.RemoveFromQueue(networkBook.RpId, networkBook.BookId, SDID);
                    removeBooks.Add(networkBook);
                }
                else if (("," + reservedBookIds).Contains("," + rpidBookId + ","))
                {
                    // Reserved books that are not deleted are dropped, so they are not passed to
                    // AddOrUpdateUserBooks.
                    removeBooks.Add(networkBook);
                }
            }

            foreach (BizModel.Entity.Book removeBook in removeBooks)
            {
                networkBooks.Remove(removeBook);
            }
        }
    }

    /// <summary>
    /// 同步书架结果
    /// </summary>
    public class SyncShelfResult
    {

        /// <summary>
        /// ・Gets or sets the SDID.
        /// </summary>
        /// <value>
        /// The SDID.
        /// </value>
        public string SDID { get; set; }

        /// <summary>
        /// ・Gets or sets the removed books.
        /// </summary>
        /// <value>
        /// The removed books.
        /// </value>
        public List<BookExt> RemovedBooks { get; set; }

        /// <summary>
        /// ・Gets or sets the added books.
        /// </summary>
        /// <value>
        /// The added books.
        /// </value>
        public List<BookExt> AddedBooks { get; set; }

        /// <summary>
        /// ・Gets or sets the update books.
        /// </summary>
        /// <value>
        /// The update books.
        /// </value>
        public List<BookExt> UpdateBooks { get; set; }
    }
}
