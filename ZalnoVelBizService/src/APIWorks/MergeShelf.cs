/*
 * Copies the shared default shelf, the books stored under SDID "000000", into this SDID's shelf,
 * adding only books this SDID does not already hold. It works only on the local database and
 * always reports SUCCESS.
 */
namespace ZalnoVel.BizService.APIWorks
{
    using System;
    using System.Collections.Generic;
    using Qualarel.Api.Entity;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.ThreadPool;
    using ZalnoVel.Common.Utils;
using Qualarel.Api.Request;

    /// <summary>
    /// 用户登录、注册推荐时，合并公用书架
    /// </summary>
    public class MergeShelf : Work
    {
        /// <summary>
        /// ・Gets or sets the SDID.
        /// </summary>
        /// <value>
        /// The SDID.
        /// </value>
        public String SDID { get; set; }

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
            // Builds Args here if it is still null, because Status is set unconditionally at the
            // end.
            if (Args == null)
            {
                ConstructArgs();
            }

            ICollection<UserBook> default_books = DBService.UserUBooks("000000");

            List<UserBook> newUserBooks = new List<UserBook>();
            if (default_books != null && default_books.Count > 0)
            {
                foreach (UserBook book in default_books)
                {
                    if (DBService.UserUBook(SDID, book.RpID, book.BookId) == null)
                    {
                        // Id is zeroed and SDID replaced on the same objects that were read for
                        // the default account, so they now describe new rows for this user.
                        book.Id = 0;
                        book.SDID = SDID;
                        newUserBooks.Add(book);
                    }
                }

                // All new rows are added in one transaction. When there are no new books, an empty
                // batch is still committed.
                DBUtils.Begin();
                DBUtils.BatchAdd(newUserBooks);
                DBUtils.Commit();
            }

            Args.Status = WorkStatus.SUCCESS;
            return true;
        }
    }
}
