// Stand-in for the SmartThreadPool library (Amib.Threading), written for this project.
// It has only the members the project calls; this file holds the pool's internal work item.

using System;
using System.Collections.Generic;
using System.Threading;

namespace Amib.Threading
{
    /// <summary>
    /// One queued callback with its state, and the result handed back to the caller.
    /// </summary>
    internal sealed class WorkItem : IWorkItemResult
    {
        private enum Stage
        {
            Queued,
            Running,
            Completed,
            Dropped,
        }

        private readonly SmartThreadPool m_pool;
        private readonly WorkItemCallback m_callback;
        private readonly object m_state;
        private readonly object m_signal = new object();
        private Stage m_stage = Stage.Queued;
        private volatile bool m_canceled;
        private object m_result;
        private Exception m_exception;

        public WorkItem(SmartThreadPool pool, WorkItemCallback callback, object state, WorkItemPriority priority, ExecutionContext context)
        {
            m_pool = pool;
            m_callback = callback;
            m_state = state;
            Priority = priority;
            Context = context;
        }

        /// <summary>
        /// Queue the item was put in.
        /// </summary>
        public WorkItemPriority Priority { get; }

        /// <summary>
        /// Execution context captured from the caller, or null.
        /// </summary>
        public ExecutionContext Context { get; }

        /// <summary>
        /// The item's node in its priority queue while it waits there; null otherwise.
        /// </summary>
        public LinkedListNode<WorkItem> Node { get; set; }

        /// <summary>
        /// The state object passed to the callback.
        /// </summary>
        public object State
        {
            get { return m_state; }
        }

        public bool IsCompleted
        {
            get
            {
                lock (m_signal)
                {
                    return m_stage == Stage.Completed;
                }
            }
        }

        public bool IsCanceled
        {
            get { return m_canceled; }
        }

        public Exception Exception
        {
            get
            {
                lock (m_signal)
                {
                    return m_exception;
                }
            }
        }

        public bool Cancel()
        {
            return m_pool.CancelQueuedItem(this);
        }

        public object GetResult()
        {
            lock (m_signal)
            {
                while (m_stage == Stage.Queued || m_stage == Stage.Running)
                {
                    Monitor.Wait(m_signal);
                }

                return m_result;
            }
        }

        /// <summary>
        /// Flags the item as cancelled; a running item sees it through IsWorkItemCanceled.
        /// </summary>
        public void MarkCanceled()
        {
            m_canceled = true;
        }

        /// <summary>
        /// Notes that a worker took the item.
        /// </summary>
        public void MarkRunning()
        {
            lock (m_signal)
            {
                m_stage = Stage.Running;
            }
        }

        /// <summary>
        /// Notes that the item was removed from the queue without running.
        /// </summary>
        public void MarkDropped()
        {
            m_canceled = true;
            lock (m_signal)
            {
                m_stage = Stage.Dropped;
                Monitor.PulseAll(m_signal);
            }
        }

        /// <summary>
        /// Calls the callback, keeping its return value or the exception it threw.
        /// </summary>
        public void Run()
        {
            object result = null;
            Exception exception = null;
            try
            {
                result = m_callback(m_state);
            }
            catch (Exception e)
            {
                exception = e;
            }

            lock (m_signal)
            {
                m_result = result;
                m_exception = exception;
                m_stage = Stage.Completed;
                Monitor.PulseAll(m_signal);
            }
        }
    }
}
