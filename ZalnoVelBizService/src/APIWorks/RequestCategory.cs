/*
 * A thread-pool work whose Execute returns false without sending any request; ConstructArgs
 * presets Args.Result to "Error".
 */
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 请求图书分类信息
    /// </summary>
    public class RequestCategory : ThreadPool.Work
    {
        protected override void ConstructArgs()
        {
            Args = new ThreadPool.WorkEventArgs();
            Args.Result = "Error";
        }

        public RequestCategory()
        {

        }

        public override bool Execute()
        {
            return false;
        }
    }
}
