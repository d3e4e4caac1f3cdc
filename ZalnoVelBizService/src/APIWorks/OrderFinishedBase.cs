/*
 * Base class for the works that run after an order. It holds the book's keys and two optional
 * handlers, which subclasses pass on to the download work they queue. It also provides
 * UpdateBalance, which refreshes the user's balance and coupon amount from the server.
 */
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Datas;
using Qualarel.Api.Request;
using Qualarel.Api.Entity;

namespace ZalnoVel.BizService.APIWorks
{
    public abstract class OrderFinishedBase : Work
    {
        protected int RpId { set; get; }
        protected int BookId { set; get; }
        protected int readingchapterID { set; get; }
        /// <summary>
        /// When set, subclasses subscribe it to the queued download work's Ended event.
        /// </summary>
        public WorkEventHandler SpecEnded { set; get; }
        // 章级EX化下载通知
        public WorkEventHandler ChapterEXDownloaded { set; get; }

        public OrderFinishedBase(int rpId, int bookId)
        {
            RpId = rpId;
            BookId = bookId;
        }

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        /// <summary>
        /// A null response leaves both stored balances unchanged. On success, the current user row
        /// in the database and the balance cached in ApiPoolData are both updated, so readers of
        /// either source see the new value.
        /// </summary>
        protected void UpdateBalance()
        {
            User_GetUserInfo request = new User_GetUserInfo();
            Context.FillResponse(request);
            Api_UserbaseInfo response = request.GetResponse();
            if (response != null)
            {
                User user = DBService.CurrentUser();
                user.Balance = response.balance;
                user.CouponAmount = response.couponamount;
                DBService.UpdateCurrentUser(user);

                ApiPoolData.Instance.Balance = response.balance;
            }
        }
    }
}
