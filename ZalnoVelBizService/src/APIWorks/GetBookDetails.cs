namespace ZalnoVel.BizService.APIWorks
{
    using System.Collections.Generic;
    using System.Linq;
    using Amib.Threading;
    using Qualarel.Api.Entity;
    using Qualarel.Api.Request;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.ThreadPool;
    using ZalnoVel.Common.Utils;

    /// <summary>
    /// 获取书籍详情
    /// Fetches the details of the given shelf books with Book_GetInfoList (schema 4), saves them
    /// to the Book table and raises StateManager.BooksDetailInfoSyncEnded. Args.Result is the list
    /// of books whose details arrived; Status is SUCCESS only when every chunk arrived and was
    /// saved.
    /// </summary>
    public class GetBookDetails : Work
    {
        /// <summary>
        /// 每次请求最多提交的书籍数，与 CheckUpdates 相同
        /// </summary>
        private const int MAX_BOOKS_PER_REQUEST = 50;

        private readonly IList<Book> books;

        private readonly string sdid;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetBookDetails"/> class.
        /// </summary>
        /// <param name="books">需要详情的书籍</param>
        /// <param name="sdid">书架所属用户的SDID</param>
        public GetBookDetails(ICollection<Book> books, string sdid)
        {
            this.books = books == null ? new List<Book>() : books.ToList();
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
        /// <returns>执行成功与否</returns>
        public override bool Execute()
        {
            if (Args == null)
            {
                ConstructArgs();
            }

            List<Book> details = new List<Book>();
            bool allReceived = true;
            // Chunks of at most 50 "rpid_bookid" ids; a failed chunk is logged and skipped.
            for (int i = 0; i < books.Count; i += MAX_BOOKS_PER_REQUEST)
            {
                if (IsCanceled || SmartThreadPool.IsWorkItemCanceled)
                {
                    allReceived = false;
                    break;
                }

                string bookIds = string.Join(",", books.Skip(i).Take(MAX_BOOKS_PER_REQUEST)
                    .Select(b => b.RpId + "_" + b.BookId).ToArray());
                Book_GetInfoList request = new Book_GetInfoList(bookIds);
                request.setSchema(4);
                Context.FillResponse(request);
                Api_List_BookInfo response = request.GetResponse();
                if (response == null)
                {
                    GlobalTrace.CommonLog.Error("GetBookDetails.cs:Book_GetInfoList失败，原因：" + request.GetReturnCode() + "|" + request.GetReturnMessage());
                    allReceived = false;
                    continue;
                }

                details.AddRange(ProtoConverter.BookDetailList_To_BookList(response.detail));
            }

            Args.Result = details;
            if (details.Count > 0)
            {
                // An empty sdid saves only the Book rows: the shelf links already exist, and a book
                // removed from the shelf meanwhile must not be linked again.
                if (!DBService.AddOrUpdateUserBooks(string.Empty, details))
                {
                    GlobalTrace.CommonLog.Error("GetBookDetails.cs:保存书籍详情失败。");
                    Args.Status = WorkStatus.FAILURE;
                    return false;
                }
                StateManager.Instance.OnBookDetailInfoSyncEnded(this, details, sdid);
            }

            GlobalTrace.CommonLog.Info("GetBookDetails.cs:书籍详情数：" + details.Count + "/" + books.Count);
            Args.Status = allReceived ? WorkStatus.SUCCESS : WorkStatus.FAILURE;
            return allReceived;
        }
    }
}
