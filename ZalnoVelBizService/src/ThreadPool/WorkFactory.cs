/*
 * Wraps one SmartThreadPool and queues Work objects on it, each with its own handler and priority.
 * AddWorks stores the returned handle on each Work, Cancel drops pending items, and Dispose shuts
 * the pool down only once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Amib.Threading;

namespace ZalnoVel.BizService.ThreadPool
{
    /// <summary>
    /// 线程池操作工厂
    /// </summary>
    internal class WorkFactory : IDisposable
    {
        private SmartThreadPool m_smartThreadPool;
        private IWorkItemsGroup m_workItemsGroup;
        private bool m_isDisposed = false;

        public WorkFactory(int maxworksthreads = 0)
        {
            STPStartInfo threadPoolInfo = new STPStartInfo();
            threadPoolInfo.IdleTimeout = 10 * 1000;//线程池中线程的空闲超时（10秒）
            threadPoolInfo.DisposeOfStateObjects = true;
            threadPoolInfo.ThreadPriority = ThreadPriority.Normal;
            threadPoolInfo.UseCallerCallContext = true;
            threadPoolInfo.MinWorkerThreads = 0;

            // With zero or below, the maximum thread count stays at the library's default.
            if (maxworksthreads > 0)
            {
                threadPoolInfo.MaxWorkerThreads = maxworksthreads;
            }

            //线程池初始化
            m_smartThreadPool = new SmartThreadPool(threadPoolInfo);
            m_smartThreadPool.OnThreadInitialization += new ThreadInitializationHandler(OnThreadInitialization);
            m_smartThreadPool.OnThreadTermination += new ThreadTerminationHandler(OnThreadTermination);

            m_workItemsGroup = m_smartThreadPool;
        }

        void OnThreadInitialization()
        {

        }

        void OnThreadTermination()
        {
        }

        /// <summary>
        /// 添加工作组
        /// </summary>
        public void AddWorks(IEnumerable<Work> works)
        {
            try
            {
                foreach (Work work in works)
                {
                    lock (work)
                    {
                        // The Work itself is passed as the state object. With
                        // DisposeOfStateObjects set, the pool may dispose it after the item
                        // finishes, if it is disposable.
                        work.WorkItemResult = m_workItemsGroup.QueueWorkItem(work.WorkHandler, work, work.Priority);
                    }
                }
            }
            catch (ObjectDisposedException e)
            {
                // Once the pool is disposed, queuing throws here, so the works after the failing
                // one are not queued and the caller sees no error.
                e.GetHashCode();
            }
        }

        /// <summary>
        /// 取消当前未执行的工作
        /// </summary>
        public void Cancel()
        {
            m_workItemsGroup.Cancel();
        }

        /// <summary>
        /// 释放线程池
        /// </summary>
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                // The pool cancels its items, waits up to 3000 ms to go idle and is then disposed.
                // The flag turns any repeated Dispose into a no-op.
                m_smartThreadPool.Cancel(true);
                m_smartThreadPool.WaitForIdle(3000);
                m_smartThreadPool.Dispose();
                m_smartThreadPool = null;
            }

            m_isDisposed = true;
        }
    }
}
