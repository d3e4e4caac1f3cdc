/*
 * Holds the seller ID, book product ID, book ID and billing type that chapter-ordering work items
 * share. Subclasses supply Execute, and this base only gives each work its own WorkEventArgs.
 */
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 章节订购基类
    /// </summary>
    public abstract class OrderChaptersBase : Work
    {
        public OrderChaptersBase(string sdid, int rpid, int bookId, string billingType)
        {
            SDID = sdid;
            RpId = rpid;
            BookId = bookId;
            BillingType = billingType;
        }

        /// <summary>
        /// 销售方ID
        /// </summary>
        public string SDID
        {
            get; set;
        }

        /// <summary>
        /// 书籍产品ID
        /// </summary>
        public int RpId
        {
            get; set;
        }

        /// <summary>
        /// 书籍ID
        /// </summary>
        public int BookId
        {
            get; set;
        }

        /// <summary>
        /// 计费类型
        /// </summary>
        public string BillingType
        {
            get; set;
        }

        /// <summary>
        /// Creates a new WorkEventArgs for each order work, so no two instances share a result
        /// status.
        /// </summary>
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }
    }
}
