/*
 * Queues chapter sync work for the books on an account's local shelf. Reserved books are marked
 * downloaded and handed to SyncWorkQueue supervision without a sync job. The other books, most
 * recently read first, get a below-normal SyncBook job when they are not checked for updates or
 * when they have an update. The rest are reported finished at once. Args.Result is the list of
 * books that got a job.
 */
namespace ZalnoVel.BizService.APIWorks
{
    using System.Collections.Generic;
    using System.Linq;
    using Amib.Threading;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.ThreadPool;
    using ZalnoVel.Common.Datas;
    using ZalnoVel.Common.Utils;

    /// <summary>
    /// 同步整个书架
    /// </summary>
    public class SyncWholeShelf : Work
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncWholeShelf"/> class.
        /// </summary>
        /// <param name="sdid">The sdid.</param>
        public SyncWholeShelf(string sdid)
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
        /// ・Constructs the args.
        /// </summary>
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        /// <summary>
        /// ・Executes this work.
        /// </summary>
        /// <returns>执行成功与否</returns>
        public override bool Execute()
        {
            GlobalTrace.CommonLog.Info("SyncWholeShelf.cs:" + SDID + " 开始。");
            ICollection<UserBook> reserverBooks = DBService.UserUBooksReserved(SDID);
            foreach (var book in reserverBooks)
            {
                //为防止第一次同步书架时，self.downloaded主要是还原的数据库中的值
                book.Downloaded = true;
                SyncWorkQueue.SyncWorksSingleton.SuperviseUserBook(book);
            }

            // Ties on LastReadTime are broken by the newest UpdateShelfStatusTime, and SyncBook
            // jobs are queued in this order.
            ICollection<UserBook> downloadBooks = DBService.UserUBooksWithoutReserved(SDID).OrderByDescending(b => b.LastReadTime).ThenByDescending(b => b.UpdateShelfStatusTime).ToList();
            IList<UserBook> worksNeeded = new List<UserBook>();
            foreach (var book in downloadBooks)
            {
                // Books with CheckUpdate false always get a sync job. Checked books get one only
                // when HasUpdate is set.
                if (!book.CheckUpdate)
                {
                    worksNeeded.Add(book);
                }
                else
                {
                    //单本书籍有更新时才需要通知界面进度，其他时候让书籍的封面提示更新，就好了。
                    if (book.HasUpdate)
                    {
                        worksNeeded.Add(book);
                    }
                    else
                    {
                        // Checked books without updates get zero-count chapter and book sync-ended
                        // notifications immediately, and are then marked downloaded before
                        // supervision.
                        StateManager.Instance.OnBookChapterInfoSyncEnded(book.RpID, book.BookId, 0, 0, true);
                        StateManager.Instance.OnBookSyncEnded(book.RpID, book.BookId, true, true);
                        book.Downloaded = true;
                    }
                }
            }
            GlobalTrace.CommonLog.Info("SyncWholeShelf.cs:" + SDID + " 全同步书籍数:" + downloadBooks.Count);
            // Every non-reserved book is supervised before any job is added, including books that
            // got no job.
            SyncWorkQueue.SyncWorksSingleton.SuperviseUserBooks(downloadBooks);

            foreach (var book in worksNeeded)
            {
                SyncBook sw = new SyncBook(book.RpID, book.BookId, SDID, BOOK_FORMAT.TXT);
                sw.SubmitBySyncShelf = true;
                sw.Priority = WorkItemPriority.BelowNormal;
                SyncWorkQueue.SyncWorksSingleton.AddSyncWork(sw);
            }
            // When no jobs were queued, the whole-shelf end event is raised here with a null
            // argument.
            if (worksNeeded.Count == 0)
            {
                StateManager.Instance.OnWholeShelfSyncEnded(this, null);
            }
            Args.Result = worksNeeded;
            return true;
        }
    }
}
