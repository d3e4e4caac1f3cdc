/*
 * Pushes shelf deletions made while offline to the server for one user, identified by SDID.
 * Execute reads the books that DBService lists as deleted and sends a cancel-subscribe request for
 * each one. It also gathers them into comma-separated "RpId_BookId" lists, which DoDelete posts in
 * batches of at most 50 through User_DelShelfBook. A batch's books are removed from the local
 * store only when its request returns a state. The work ends with SUCCESS status whatever the
 * server answers.
 */
using Qualarel.Api.Entity;
using Qualarel.Api.Request;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalnoVel.BizService.APIWorks
{
    public class UploadOfflineDelete : Work
    {
        public string SDID { get; set; }

        public UploadOfflineDelete(String sdid) 
        {
            SDID = sdid;
        }

        protected override void ConstructArgs()
        {
            this.Args = new WorkEventArgs();
        }

        /// <summary>
        /// Args is built on demand, because Execute sets Args.Status at the end and needs an Args
        /// object even when nothing was constructed beforehand.
        /// </summary>
        public override bool Execute()
        {
            if (Args == null)
            {
                ConstructArgs();
            }
            ICollection<Book> deleteOffBooks = DBService.UserDeletedBooks(SDID, true);
            if (deleteOffBooks != null)
            {
                StringBuilder sb = new StringBuilder();
                int index = 0;
                List<Book> tempList = new List<Book>();

                foreach (Book book in deleteOffBooks)
                {
                    // Each book adds an "RpId_BookId," entry; for example, RpId 3 and BookId 17
                    // append "3_17,".
                    sb.Append(book.RpId).Append("_")
                        .Append(book.BookId).Append(",");

                    index++;
                    tempList.Add(book);
                    // A full batch of 50 is sent at once; DoDelete empties the builder and
                    // tempList after every server call.
                    if (index == 50)
                    {
                        DoDelete(sb, tempList);
                        index = 0;
                    }

                    // The cancel-subscribe request goes out for every book, whether or not its
                    // shelf batch has been sent yet, and its outcome is only logged.
                    Book_CancelSubscribe bookCancelSubscribeRequest =
                        new Book_CancelSubscribe(book.RpId, book.BookId);
                    Context.FillResponse(bookCancelSubscribeRequest);
                    Api_State api_State_CancelSubscribe = bookCancelSubscribeRequest.GetResponse();
                    if (api_State_CancelSubscribe != null)
                    {
                        GlobalTrace.CommonLog.Info("UploadOfflineDelete.cs:Book_CancelSubscribe " + 
                            book.RpId + "_" + book.BookId + "成功");
                    }
                    else
                    {
                        GlobalTrace.CommonLog.Info("UploadOfflineDelete.cs:Book_CancelSubscribe " +
                            book.RpId + "_" + book.BookId + "失败");
                    }
                }
                // Sends whatever is left over after the loop, between 0 and 49 books; an empty
                // builder sends nothing because DoDelete checks its length.
                DoDelete(sb, tempList);
            }
            if (deleteOffBooks != null)
            {
                // The deleted-book collection is emptied, and the local reference is dropped, once
                // every batch has been handled.
                deleteOffBooks.Clear();
            }
            deleteOffBooks = null;
            // Success is reported even when requests failed, since failures are only written to
            // the log.
            Args.Status = WorkStatus.SUCCESS;
            return true;
        }

        private void DoDelete(StringBuilder sb, List<Book> tempList)
        {
            // With no entries gathered, no request is made and the builder and list stay as they
            // are.
            if (sb.Length >= 1)
            {
                sb.Length -= 1; //最有一个是逗号
                User_DelShelfBook userDelShelfBookRequest =
                    new User_DelShelfBook(sb.ToString());

                Context.FillResponse(userDelShelfBookRequest);
                Api_State api_State_DelShelfBook = userDelShelfBookRequest.GetResponse();

                // A non-null state counts as success; only then is each book in this batch deleted
                // locally for this SDID.
                if (api_State_DelShelfBook != null)
                {
                        GlobalTrace.CommonLog.Info("UploadOfflineDelete.cs/DoDelete():User_DelShelfBook 书籍id列表:"
                            + sb.ToString() + "成功");

                        foreach (Book book in tempList)
                        {
                            DBService.RemoveUserBook(SDID, book.RpId, book.BookId);
                        }
                }
                else
                {
                    GlobalTrace.CommonLog.Info("UploadOfflineDelete.cs/DoDelete():User_DelShelfBook 书籍id列表:"
                        + sb.ToString() + "失败，原因:" +
                        userDelShelfBookRequest.GetReturnCode() +
                        "|" + userDelShelfBookRequest.GetReturnMessage());
                }

                // Both buffers are reset after a success and after a failure alike, so the next
                // batch starts empty and no book is sent twice.
                sb.Remove(0, sb.Length);
                tempList.Clear();
            }
        }
    }
}
