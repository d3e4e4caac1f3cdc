/*
 * Base class for query works. It stores the user id and the book keys, and builds Args in its
 * constructor.
 */
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.BizService.APIWorks
{
    public abstract class QueryBase : Work
    {
        public QueryBase(string sdid, int rpId, int bookId)
        {
            SDID = sdid;
            RpId = rpId;
            BookId = bookId;

            // This is a virtual call, so an overriding ConstructArgs runs before the derived
            // constructor's body has run.
            ConstructArgs();
        }

        protected string SDID { set; get; }
        protected int RpId { set; get; }
        protected int BookId { set; get; }
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }
    }//End of class
}
