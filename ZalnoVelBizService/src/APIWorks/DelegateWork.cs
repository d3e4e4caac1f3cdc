/*
 * Wraps an Action so it can run as a Work item; Execute calls it on the current thread and then
 * sets SUCCESS.
 */
using System;
using ZalnoVel.BizService.ThreadPool;
using log4net;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 动态调用委派任务
    /// </summary>
    public class DelegateWork : Work
    {
        private Action delegateAction;
        public DelegateWork(Action action)
        {
            delegateAction = action;
        }
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        public override bool Execute()
        {
            // A null action leaves Status untouched but still returns true, and an exception from
            // the action passes out of Execute with Status unset.
            if (delegateAction != null)
            {
                delegateAction();
                Args.Status = WorkStatus.SUCCESS;
            }
            return true;
        }
    }
}
