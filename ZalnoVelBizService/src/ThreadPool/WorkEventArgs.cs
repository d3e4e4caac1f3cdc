/*
 * Carries the outcome of a background work item to WorkEventHandler listeners: its status, result,
 * any exception and an error code.
 */
using System;
using ZalnoVel.Common.Misc;

namespace ZalnoVel.BizService.ThreadPool
{
    public class WorkEventArgs
    {
        public WorkEventArgs()
        {
            // Status starts as FAILURE, so a handler that never sets it reports failure.
            Status = WorkStatus.FAILURE;
        }

        /// <summary>
        /// 操作状态
        /// </summary>
        public virtual WorkStatus Status { get; set; }

        /// <summary>
        /// 操作结果
        /// </summary>
        public virtual object Result { get; set; }

        /// <summary>
        /// 操作过程中的异常信息
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public ErrorDef ErrorEnum { get; set; }
    }
}
