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
    /// 同步单本书籍
    /// Syncs one book's chapter list from the store, then downloads its readable chapters that are
    /// not yet local, reporting progress through StateManager. It runs in a SyncWorkQueue slot and
    /// always gives the slot back through FinishSyncBook. Args.Result is a SyncBookResult; Status
    /// is SUCCESS only when the list was synced and every chapter needing download arrived.
    /// </summary>
    public class SyncBook : Work
    {
        private readonly BOOK_FORMAT format;

        private bool chapterInfoReported;

        private bool hasLocalChapterInfo;

        private bool beforeDownloadEnded;

        private bool finished;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncBook"/> class for a TXT shelf book.
        /// </summary>
        public SyncBook(int rpid, int bookid, string sdid)
            : this(rpid, bookid, sdid, BOOK_FORMAT.TXT)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncBook"/> class.
        /// </summary>
        /// <param name="rpid">The rpid.</param>
        /// <param name="bookid">The book identifier.</param>
        /// <param name="sdid">The sdid.</param>
        /// <param name="format">章节文件格式</param>
        public SyncBook(int rpid, int bookid, string sdid, BOOK_FORMAT format)
        {
            RpId = rpid;
            BookId = bookid;
            SDID = sdid;
            this.format = format;
        }

        /// <summary>
        /// 章节列表同步这一步结束后、开始下载章节前触发（失败时也触发），每次运行只触发一次
        /// </summary>
        public event WorkEventHandler EndedBeforeDownload;

        public int RpId { get; private set; }

        public int BookId { get; private set; }

        public string SDID { get; private set; }

        /// <summary>
        /// 书名，运行时从本地书籍表读出，供日志使用
        /// </summary>
        public string BookName { get; private set; }

        /// <summary>
        /// 由书架发起的同步，随 BookSyncEnded 事件传给界面
        /// </summary>
        public bool SubmitBySyncShelf { get; set; }

        private bool IsStopped
        {
            get { return IsCanceled || SmartThreadPool.IsWorkItemCanceled; }
        }

        /// <summary>
        /// ・Constructs the args.
        /// </summary>
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = new SyncBookResult()
            {
                RpId = RpId,
                BookId = BookId,
                SubmitBySyncShelf = SubmitBySyncShelf
            };
        }

        /// <summary>
        /// ・Executes this work.
        /// </summary>
        /// <returns>执行成功与否</returns>
        public override bool Execute()
        {
            if (Args == null)
            {
                ConstructArgs();
            }

            bool success = false;
            try
            {
                GlobalTrace.CommonLog.Info("SyncBook.cs:" + RpId + "_" + BookId + " 开始同步。");
                success = SyncChapterInfo() && DownloadBookChapters();
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("SyncBook.cs:" + RpId + "_" + BookId + " 同步失败。", e);
                Args.Exception = e;
                success = false;
            }

            try
            {
                Args.Status = success ? WorkStatus.SUCCESS : WorkStatus.FAILURE;
                // A failed re-sync of a book whose chapters are already local is not reported as
                // missing chapter info, so the book stays readable.
                if (!IsStopped && !chapterInfoReported && !hasLocalChapterInfo)
                {
                    chapterInfoReported = true;
                    StateManager.Instance.OnBookChapterInfoSyncEnded(RpId, BookId, -1, 0, false);
                }
                OnEndedBeforeDownload();
                // A cancelled work (pool cancelled, e.g. on logout) reports nothing more; the
                // others tell the shelf how the book ended.
                if (!IsStopped)
                {
                    SyncWorkQueue.SyncWorksSingleton.InformDownloaded(RpId, BookId, SDID, success);
                    StateManager.Instance.OnBookSyncEnded(RpId, BookId, SubmitBySyncShelf, success);
                }
                GlobalTrace.CommonLog.Info("SyncBook.cs:" + BookName + "_" + RpId + "_" + BookId + (success ? " 同步完成。" : " 同步未完成。"));
            }
            finally
            {
                StateManager.Instance.Unregister(RpId, BookId);
                Finish();
            }
            return success;
        }

        /// <summary>
        /// Normally Execute has already given the slot back; this covers a work cancelled after it
        /// was handed to the pool, which skips Execute.
        /// </summary>
        public override bool PostExcute()
        {
            Finish();
            return true;
        }

        /// <summary>
        /// 同步章节列表并保存：章节、章节数、用户书籍的章节标签
        /// </summary>
        private bool SyncChapterInfo()
        {
            Book book = DBService.FetchBookByBizPK(RpId, BookId);
            UserBook userBook = DBService.UserUBook(SDID, RpId, BookId);
            if (book == null || userBook == null || userBook.IsDeleted)
            {
                GlobalTrace.CommonLog.Info("SyncBook.cs:" + RpId + "_" + BookId + " 本地书籍不存在或已删除。");
                return false;
            }
            BookName = book.BookName;
            hasLocalChapterInfo = userBook.IsChapterInfoExists || DBService.BookChapters(RpId, BookId).Count > 0;
            StateManager.Instance.Register(book, book.ChapterCount);

            if (IsStopped)
            {
                return false;
            }

            // An empty tag asks for the whole list: UpdateBookChapters deletes every local chapter
            // missing from the list it is given, so it must get the complete list.
            Book_SyncChapterInfo request = new Book_SyncChapterInfo(RpId, BookId, string.Empty);
            Context.FillResponse(request);
            Api_ChapterSyncInfo response = request.GetResponse();
            if (response == null)
            {
                GlobalTrace.CommonLog.Error("SyncBook.cs:Book_SyncChapterInfo失败，原因：" + request.GetReturnCode() + "|" + request.GetReturnMessage());
                return false;
            }
            if (IsStopped)
            {
                return false;
            }

            ICollection<Chapter> chapters = ProtoConverter.ChapterInfoList_To_ChapterList(response.item, RpId, BookId);
            if (!DBService.UpdateBookChapters(SDID, RpId, BookId, chapters))
            {
                GlobalTrace.CommonLog.Error("SyncBook.cs:" + RpId + "_" + BookId + " 保存章节失败。");
                return false;
            }

            // Counted from the stored list, so an empty reply (which changes nothing) keeps the
            // old count.
            int chapterCount = DBService.BookChapters(RpId, BookId).Count;
            int oldChapterCount;
            DBService.UpdateBookChapterCount(RpId, BookId, chapterCount, out oldChapterCount);
            if (oldChapterCount != chapterCount)
            {
                DBService.UpdateUserBookChapterInfo(SDID, RpId, BookId, chapterCount, oldChapterCount);
            }
            StateManager.Instance.Update(RpId, BookId, chapterCount);

            // 章节已入库，保存服务器的章节标签：CheckUpdates 以 InsertTag 判断之后是否有更新
            userBook = DBService.UserUBook(SDID, RpId, BookId);
            if (userBook != null)
            {
                userBook.InsertTag = response.chapterInsertTag;
                userBook.UpdateTag = response.chapterUpdateTag;
                userBook.ChapterTag = response.chapterTag;
                userBook.IsChapterInfoExists = true;
                DBService.UpdateUserBook(userBook);
            }
            return true;
        }

        /// <summary>
        /// 下载需要下载的章节（免费章节及已订购章节），并保存章节数信息
        /// </summary>
        private bool DownloadBookChapters()
        {
            SyncAuthorize();
            if (IsStopped)
            {
                return false;
            }

            // Reading order, so the first chapters arrive first.
            List<Chapter> chapters = DBService.GetChaptersNeedDownload(SDID, RpId, BookId)
                .OrderBy(c => c.DisplayOrder).ThenBy(c => c.ChapterId).ToList();
            int localCount = DBService.DownloadedBookChapters(RpId, BookId).Count;
            // Progress is tried / (local + needed), so it reaches 100 when every chapter was tried.
            chapterInfoReported = true;
            StateManager.Instance.OnBookChapterInfoSyncEnded(RpId, BookId, localCount + chapters.Count, localCount, true);

            Args.Status = WorkStatus.SUCCESS;
            OnEndedBeforeDownload();

            if (chapters.Count > 0)
            {
                foreach (Chapter chapter in chapters)
                {
                    if (string.IsNullOrEmpty(chapter.SNBPath))
                    {
                        chapter.SNBPath = CommonUtils.GenSnbPath(RpId, BookId, chapter.ChapterId);
                    }
                }
                // Run here rather than queued, so the book keeps its queue slot while downloading
                // and a pool cancel reaches the download loop.
                DownloadChapters work = new DownloadChapters(chapters, format, true);
                work.Execute();
            }
            if (IsStopped)
            {
                return false;
            }

            int failedCount = chapters.Count(c => c.DownloadStatus != 1);
            DBService.SaveBookChapterCountInfo(RpId, BookId, SDID, localCount + chapters.Count - failedCount, failedCount);
            if (failedCount > 0)
            {
                GlobalTrace.CommonLog.Info("SyncBook.cs:" + BookName + "_" + RpId + "_" + BookId + " 下载失败章节数：" + failedCount + "/" + chapters.Count);
                return false;
            }

            // The update flag is cleared only when all chapters are here, so a whole-shelf sync
            // tries an unfinished book again; a complete book is from then on only checked for
            // updates (CheckUpdates, SyncWholeShelf).
            UserBook userBook = DBService.UserUBook(SDID, RpId, BookId);
            if (userBook != null && (userBook.HasUpdate || userBook.NewChapterCount != 0 || !userBook.CheckUpdate))
            {
                userBook.HasUpdate = false;
                userBook.NewChapterCount = 0;
                userBook.CheckUpdate = true;
                DBService.UpdateUserBook(userBook);
            }
            return true;
        }

        /// <summary>
        /// 取回本书已授权章节的密钥，使已购章节进入需要下载的章节；失败时只下载免费章节
        /// </summary>
        private void SyncAuthorize()
        {
            // 公共账户没有登录会话
            if (ApiPoolData.Instance.IsDefaultSDID(SDID))
            {
                return;
            }
            // UpdateBookChapters gives every paid chapter a user chapter; none unordered means
            // nothing to ask for.
            if (!DBService.BookUserChapters(SDID, RpId, BookId).Any(uc => !uc.IsOrdered))
            {
                return;
            }

            try
            {
                Book_GetAuthorize request = new Book_GetAuthorize(RpId, BookId);
                Context.FillResponse(request);
                Api_List_Authorize response = request.GetResponse();
                if (response == null)
                {
                    GlobalTrace.CommonLog.Info("SyncBook.cs:Book_GetAuthorize失败，原因：" + request.GetReturnCode() + "|" + request.GetReturnMessage());
                    return;
                }
                ICollection<ChapterDownloadInfo> keys = ProtoConverter.AuthorizeList_To_ChptDownloadInfoList(response.item);
                DBService.SaveUserChapterDownKeys(SDID, RpId, BookId, keys);
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("SyncBook.cs:" + RpId + "_" + BookId + " 获取章节授权失败。", e);
            }
        }

        private void OnEndedBeforeDownload()
        {
            if (beforeDownloadEnded)
            {
                return;
            }
            beforeDownloadEnded = true;
            WorkEventHandler handler = EndedBeforeDownload;
            if (handler != null)
            {
                handler(this, Args);
            }
        }

        /// <summary>
        /// 交还同步队列中的位置（只做一次）
        /// </summary>
        private void Finish()
        {
            if (finished)
            {
                return;
            }
            finished = true;
            SyncWorkQueue.SyncWorksSingleton.FinishSyncBook(this);
        }
    }
}
