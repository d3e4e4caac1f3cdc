namespace ZalnoVel.BizService.APIWorks
{
    using Qualarel.Api.Entity;
    using Qualarel.Api.Request;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.ThreadPool;
    using ZalnoVel.Common.Datas;
    using ZalnoVel.Common.Utils;

    /// <summary>
    /// 删除书籍
    /// </summary>
    public class DeleteBook : Work
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteBook"/> class.
        /// </summary>
        /// <param name="rpid">The rpid.</param>
        /// <param name="bookId">The book identifier.</param>
        public DeleteBook(int rpid, int bookId, string sdid)
        {
            RpId = rpid;
            BookId = bookId;
            SDID = sdid;
        }

        /// <summary>
        /// ・Gets or sets the rpid.
        /// </summary>
        /// <value>
        /// The rpid.
        /// </value>
        public int RpId { get; set; }

        /// <summary>
        /// ・Gets or sets the book identifier.
        /// </summary>
        /// <value>
        /// The book identifier.
        /// </value>
        public int BookId { get; set; }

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
            // Args is recreated here, so Status stays at its default unless a branch below sets
            // it.
            Args = new WorkEventArgs();
        }

        /// <summary>
        /// ・Executes this work.
        /// </summary>
        /// <returns>执行成功与否</returns>
        public override bool Execute()
        {
            if (GlobalData.NetworkConnected)
            {
                // The row is assumed present; a null from UserUBook would throw on the next line.
                UserBook userBook = DBService.UserUBook(SDID, RpId, BookId);
                userBook.IsDeleted = true;
                // Marks the row deleted first so it counts as deleted even if the server call
                // fails.
                DBUtils.Update(userBook);

                //如果是公共账户+直接删除
                if (ApiPoolData.Instance.IsDefaultSDID(SDID))
                {
                    Args.Status = WorkStatus.SUCCESS;
                    return true;
                }

                SyncWorkQueue.SyncWorksSingleton.RemoveFromQueue(RpId, BookId, SDID);

                User_DelShelfBook delShelfBook = new User_DelShelfBook(RpId + "_" + BookId);
                Context.FillResponse(delShelfBook);
                Api_State resp_state = delShelfBook.GetResponse();

                // The local row is removed only after the server confirms; otherwise it stays
                // marked deleted.
                if (resp_state != null)
                {
                    Book_CancelSubscribe request = new Book_CancelSubscribe(RpId, BookId);
                    Context.FillResponse(request);
                    DBUtils.Delete(userBook);
                    Args.Status = WorkStatus.SUCCESS;
                }
            }
            else
            {
                // Offline: the row stays marked deleted so a later shelf sync can upload the
                // deletion.
                UserBook userBook = DBService.UserUBook(SDID, RpId, BookId);
                userBook.IsDeleted = true;
                DBUtils.Update(userBook);
                SyncWorkQueue.SyncWorksSingleton.RemoveFromQueue(RpId, BookId, SDID);
            }

            return true;
        }
    }
}
