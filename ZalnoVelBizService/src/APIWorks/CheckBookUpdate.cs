namespace ZalnoVel.BizService.APIWorks
{
    using System.Collections.Generic;
    using System.Linq;
    using Qualarel.Api.Entity;
    using Qualarel.Api.Request;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.ThreadPool;
    using ZalnoVel.Common.Utils;

    /// <summary>
    /// 检查单本书籍更新
    /// The single-book form of CheckUpdates, for a chapter-update push. Status is SUCCESS only
    /// when the book has new chapters; then the user book is flagged HasUpdate and Args.Result is
    /// the Book with its latest-chapter details (null when those could not be fetched).
    /// </summary>
    public class CheckBookUpdate : Work
    {
        private readonly int rpId;

        private readonly int bookId;

        private readonly string sdid;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBookUpdate"/> class.
        /// </summary>
        /// <param name="rpid">The rpid.</param>
        /// <param name="bookId">The book identifier.</param>
        /// <param name="sdid">The sdid.</param>
        public CheckBookUpdate(int rpid, int bookId, string sdid)
        {
            this.rpId = rpid;
            this.bookId = bookId;
            this.sdid = sdid;
        }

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
        /// <returns>执行成功与否（有无更新看 Args.Status）</returns>
        public override bool Execute()
        {
            if (Args == null)
            {
                ConstructArgs();
            }
            Args.Status = WorkStatus.FAILURE;

            UserBook userBook = DBService.UserUBook(sdid, rpId, bookId);
            if (userBook == null || userBook.IsDeleted)
            {
                return false;
            }

            // Same item form as CheckUpdates: "rpid_bookid_inserttag".
            Book_SyncBookList syncRequest = new Book_SyncBookList(rpId + "_" + bookId + "_" + userBook.InsertTag);
            syncRequest.setNeedAuthInfo(true);
            Context.FillResponse(syncRequest);
            Api_List_BookUpdateInfo syncResponse = syncRequest.GetResponse();
            if (syncResponse == null)
            {
                GlobalTrace.CommonLog.Error("CheckBookUpdate.cs:Book_SyncBookList失败，原因：" + syncRequest.GetReturnCode() + "|" + syncRequest.GetReturnMessage());
                return false;
            }

            Api_BookUpdateInfo bookInfo = syncResponse.item.FirstOrDefault(b => b.rpid == rpId && b.bookid == bookId);
            if (bookInfo == null || userBook.InsertTag == bookInfo.chapterInsertTag || bookInfo.newChapterCount <= 0)
            {
                return true;
            }

            // 用户第一次下载书籍前 InsertTag 为 -1：与 CheckUpdates 一样只记下标签，不算作更新
            if (userBook.InsertTag == -1)
            {
                userBook.InsertTag = bookInfo.chapterInsertTag;
                userBook.UpdateTag = bookInfo.chapterUpdateTag;
                DBService.UpdateUserBook(userBook);
                return true;
            }

            // 新的 InsertTag 不在这里保存，由 SyncBook 同步章节后保存
            userBook.HasUpdate = true;
            userBook.NewChapterCount = bookInfo.newChapterCount;

            ICollection<Book> books = new List<Book>();
            Book_GetInfoList infoRequest = new Book_GetInfoList(rpId + "_" + bookId);
            infoRequest.setSchema(4);
            Context.FillResponse(infoRequest);
            Api_List_BookInfo infoResponse = infoRequest.GetResponse();
            if (infoResponse == null)
            {
                GlobalTrace.CommonLog.Error("CheckBookUpdate.cs:Book_GetInfoList失败，原因：" + infoRequest.GetReturnCode() + "|" + infoRequest.GetReturnMessage());
            }
            else
            {
                books = ProtoConverter.BookDetailList_To_BookList(infoResponse.detail);
            }

            if (!DBService.UpdateUserBooksAndBooksUpdats(sdid, new List<UserBook>() { userBook }, books))
            {
                return false;
            }

            GlobalTrace.CommonLog.Info("CheckBookUpdate.cs:" + rpId + "_" + bookId + " 有更新，新章节数：" + bookInfo.newChapterCount);
            Args.Result = books.FirstOrDefault();
            Args.Status = WorkStatus.SUCCESS;
            return true;
        }
    }
}
