using System;
using Amib.Threading;
using Qualarel.Api;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.ThreadPool
{
    /// <summary>
    /// 工作项基类
    /// A unit of background work. The pool calls WorkHandler, which builds Args when the work has
    /// none yet, runs PreExcute, then Execute unless PreExcute refused or the work was cancelled,
    /// then PostExcute, and raises Ended on the pool thread. A throw ends the work as FAILURE with
    /// the exception in Args. Callers may also call Execute directly.
    /// </summary>
    public abstract class Work
    {
        private volatile bool isCanceled;

        protected Work()
        {
            Priority = WorkItemPriority.Normal;
        }

        /// <summary>
        /// 工作结束事件
        /// </summary>
        public event WorkEventHandler Ended;

        public WorkEventArgs Args { get; protected set; }

        public WorkItemPriority Priority { get; set; }

        /// <summary>
        /// The pool's handle of the queued work, set when it is queued.
        /// </summary>
        public IWorkItemResult WorkItemResult { get; set; }

        public bool IsCanceled
        {
            get { return isCanceled; }
        }

        /// <summary>
        /// The store API context the works send their requests through.
        /// </summary>
        protected static QualarelContext Context
        {
            get { return BaseRequest.Context; }
        }

        protected abstract void ConstructArgs();

        public virtual bool PreExcute()
        {
            return true;
        }

        public abstract bool Execute();

        public virtual bool PostExcute()
        {
            return true;
        }

        /// <summary>
        /// 取消工作: a queued work is taken off the pool, and a work not yet started will not run.
        /// </summary>
        public void Cancel()
        {
            isCanceled = true;
            IWorkItemResult result = WorkItemResult;
            if (result != null)
            {
                result.Cancel();
            }
        }

        public object WorkHandler(object state)
        {
            try
            {
                if (Args == null)
                {
                    ConstructArgs();
                }
                if (PreExcute() && !isCanceled)
                {
                    Execute();
                }
                PostExcute();
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error(GetType().Name + " failed.", e);
                if (Args == null)
                {
                    Args = new WorkEventArgs();
                }
                Args.Status = WorkStatus.FAILURE;
                Args.Exception = e;
            }
            WorkEventHandler ended = Ended;
            if (ended != null)
            {
                ended(this, Args);
            }
            return Args;
        }
    }
}
