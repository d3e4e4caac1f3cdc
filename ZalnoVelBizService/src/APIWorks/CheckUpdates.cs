/*
 * Checks the user's shelf books for new chapters against the server in batches and records what it
 * finds. Execute loads this SDID's books that need checking and sends them to Book_SyncBookList in
 * groups of at most 50. It marks each UserBook whose server insert tag differs and that has new
 * chapters, then fetches full info for those books with Book_GetInfoList. The collected books and
 * the changed UserBooks are written back together through DBService.UpdateUserBooksAndBooksUpdats,
 * and the book list becomes Args.Result. A static flag shared by all instances keeps a second run
 * from doing any work while one is active.
 */
namespace ZalnoVel.BizService.APIWorks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Qualarel.Api.Entity;
    using Qualarel.Api.Request;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.ThreadPool;
    using ZalnoVel.Common.Datas;
    using ZalnoVel.Common.Utils;


    /// <summary>
    /// 按用户书架批量检查书籍更新
    /// </summary>
    public class CheckUpdates : Work
    {
        /// <summary>
        /// Shared by every instance. It is set for the length of Execute and cleared on each exit
        /// path, including the finally block.
        /// </summary>
        private static bool executing = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckUpdates"/> class.
        /// </summary>
        /// <param name="sdid">The sdid.</param>
        public CheckUpdates(string sdid)
        {
            SDID = sdid;
            // ConstructArgs creates Args only when it is null, so Result stays null until a run
            // succeeds.
            ConstructArgs();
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
            if (Args == null)
            {
                Args = new WorkEventArgs();
                Args.Result = null;
            }
        }

        /// <summary>
        /// ・Executes this work.
        /// </summary>
        /// <returns>执行成功与否</returns>
        public override bool Execute()
        {
            // When another run is in progress, this one reports SUCCESS at once without querying
            // and leaves Result null. SyncShelf treats a null Result as nothing to report.
            if (executing)
            {
                Args.Status = WorkStatus.SUCCESS;
                return true;
            }

            executing = true;
            try
            {
                ICollection<UserBook> userBooks = DBService.UserBooksWithCheckUpdate(SDID);
                //根据userBooks的id批量获取对应的book信息。
                ICollection<BizModel.Entity.Book> books = new List<BizModel.Entity.Book>();
                //其中连载书籍有更新的UserBook.
                IList<UserBook> updateUserBooks = new List<UserBook>();
                // Maps "rpid_bookid" to the local UserBook, so each item in the server reply can
                // be matched back to the row it came from.
                IDictionary<string, UserBook> rpIdBookIdUserBooks = new Dictionary<string, UserBook>();
                foreach (UserBook userBook in userBooks)
                {
                    // Dictionary.Add throws ArgumentException if two UserBooks share the same rpid
                    // and bookid. The finally block still clears the running flag.
                    rpIdBookIdUserBooks.Add(new KeyValuePair<string, UserBook>(userBook.RpID.ToString() + '_' + userBook.BookId, userBook));
                }

                UserBook userBook1;

                //Book_SyncBookList每次最多提交50个Book info
                const int sync_item_count = 50;
                int i = 0;
                int j = 0;

                StringBuilder isb;
                // i walks the whole collection and j counts within one batch. With 120 books the
                // batches hold 50, 50 and 20 items.
                while (i < userBooks.Count)
                {
                    isb = new StringBuilder();
                    for (j = 0; i < userBooks.Count && j < sync_item_count; ++j, ++i)
                    {
                        var userBook = userBooks.ElementAt(i);
                        // Each item is "rpid_bookid_inserttag,", so the local insert tag travels
                        // alongside the ids.
                        isb.Append(userBook.RpID).Append('_').Append(userBook.BookId).Append('_').Append(userBook.InsertTag).Append(',');
                    }

                    if (isb.Length > 0)
                    {
                        // Drops the trailing comma left by the last item.
                        isb.Length -= 1;
                    }

                    // Checked before each batch request. If the pool's current SDID no longer
                    // matches this work's SDID, the run ends with FAILURE and nothing is written
                    // by UpdateUserBooksAndBooksUpdats.
                    if (SDID != ApiPoolData.Instance.SDID)
                    {
                        Args.Status = WorkStatus.FAILURE;
                        executing = false;
                        return false;
                    }

                    Book_SyncBookList syncRequest = new Book_SyncBookList(isb.ToString());
                    syncRequest.setNeedAuthInfo(true);

                    Context.FillResponse(syncRequest);
                    Api_List_BookUpdateInfo resp_list = syncRequest.GetResponse();
                    if (resp_list == null)
                    {
                        GlobalTrace.CommonLog.Error("CheckUpdates.cs:Book_SyncBookList失败，原因：" + syncRequest.GetReturnCode() + "|" + syncRequest.GetReturnMessage());
                        // A failed batch is logged and skipped. i has already moved past it, so
                        // those books are not retried in this run and keep their old flags.
                        continue;
                    }

                    StringBuilder updateBooks = new StringBuilder();
                    foreach (var bookInfo in resp_list.item)
                    {
                        // The indexer expects every returned rpid/bookid pair to be one of the
                        // keys that were sent.
                        userBook1 = rpIdBookIdUserBooks[bookInfo.rpid.ToString() + '_' + bookInfo.bookid];

                        // A book counts as updated only when the server insert tag differs from
                        // the local one and at least one new chapter is reported.
                        if (userBook1.InsertTag !=  bookInfo.chapterInsertTag && bookInfo.newChapterCount > 0)
                        {
                            if (userBook1.InsertTag == -1)
                            {
                                //用户第一次下载书籍时，localDB.UserBook为空。自第一次成功后下载后InsertTag > -1
                                userBook1.InsertTag = bookInfo.chapterInsertTag;
                                userBook1.UpdateTag = bookInfo.chapterUpdateTag;
                                // For a first-time book only the tags are stored, with single
                                // quotes in SDID doubled for the SQL literal. The book is not
                                // marked as updated and is not added to the info request.
                                DBUtils.Excute("UPDATE UserBook Set l_inserttag = " + bookInfo.chapterInsertTag + ", l_updatetag = " + bookInfo.chapterUpdateTag + " WHERE s_sdid = '" + (SDID ?? string.Empty).Replace("'", "''") + "' AND i_bookid = " + userBook1.BookId + " AND i_rpid = " + userBook1.RpID);
                                continue;
                            }

                            //有更新时才应该将服务器上新的InsertTag保存。否则将本地还未插入的更新章节数查询不到。
                            userBook1.HasUpdate = true;
                            userBook1.NewChapterCount = bookInfo.newChapterCount;
                            // Builds the "rpid_bookid" list for Book_GetInfoList from flagged
                            // books only.
                            updateBooks.Append(bookInfo.rpid).Append('_').Append(bookInfo.bookid).Append(',');
                            updateUserBooks.Add(userBook1);
                        }
                    }

                    //
                    //获取有更新的书籍的最近更新章节名称及章节ID。
                    //
                    if (updateBooks.Length > 0)
                    {
                        updateBooks.Length -= 1;
                        GlobalTrace.CommonLog.Info("CheckUpdates.cs:BooksHasUpdate--------------" + updateBooks);
                        Book_GetInfoList book_listRequest = new Book_GetInfoList(updateBooks.ToString());
                        book_listRequest.setSchema(4);
                        Context.FillResponse(book_listRequest);
                        Api_List_BookInfo resp_infos = book_listRequest.GetResponse();
                        if (resp_infos == null)
                        {
                            GlobalTrace.CommonLog.Error("CheckUpdates.cs:Book_GetInfoList失败，原因：" + book_listRequest.GetReturnCode() + "|" + book_listRequest.GetReturnMessage());
                            // On failure the flagged UserBooks of this batch stay marked
                            // HasUpdate, but their Book entries are absent from the result.
                            continue;
                        }
                        else
                        {
                            var updatedBookTemp = ProtoConverter.BookDetailList_To_BookList(resp_infos.detail);
                            // Concat followed by ToList builds a new List each batch, so books
                            // stays a List<Book>. SyncShelf relies on this when it casts Result.
                            books = books.Concat(updatedBookTemp).ToList();
                        }
                    }
                }

                GlobalTrace.CommonLog.Info("CheckUpdates.cs:更新总数：" + books.Count);
                // userBooks is passed whole, carrying the HasUpdate and NewChapterCount values set
                // in place above, together with the collected Book info.
                if (!DBService.UpdateUserBooksAndBooksUpdats(SDID, userBooks, books))
                {
                    Args.Status = WorkStatus.FAILURE;
                    executing = false;
                    return false;
                }

                Args.Status = WorkStatus.SUCCESS;
                Args.Result = books;
                executing = false;
                return true;
            }
            finally
            {
                executing = false;
            }
        }
    }
}
