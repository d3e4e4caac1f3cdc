/*
 * Wraps a caller-supplied action as a Work item that runs it when executed.
 */
using System;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.BizService.APIWorks.Common
{
    public class DelegateWork : Work
    {
        private Action delegateAction;

        public DelegateWork(Action action)
        {
            this.delegateAction = action;
        }

        protected override void ConstructArgs()
        {
            this.Args = new WorkEventArgs();
        }

        public override bool Execute()
        {
            if (delegateAction != null)
            {
                delegateAction.Invoke();
                // Reached only if the action returns without throwing; with a null action Status
                // stays unchanged, yet Execute still returns true.
                this.Args.Status = WorkStatus.SUCCESS;
            }
            return true;
        }
    }
}
