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
        private readonly SmartThreadPool m_pool;
        private readonly WorkItemCallback m_callback;
        private readonly object m_state;
        private volatile bool m_canceled;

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

        /// <summary>
        /// True if the item was cancelled, before it started or while it ran.
        /// </summary>
        public bool IsCanceled
        {
            get { return m_canceled; }
        }

        public bool Cancel()
        {
            return m_pool.CancelQueuedItem(this);
        }

        /// <summary>
        /// Flags the item as cancelled; a running item sees it through IsWorkItemCanceled, and a
        /// dropped one never runs.
        /// </summary>
        public void MarkCanceled()
        {
            m_canceled = true;
        }

        /// <summary>
        /// Calls the callback; what it throws is swallowed, so the worker thread goes on.
        /// </summary>
        public void Run()
        {
            try
            {
                m_callback(m_state);
            }
            catch (Exception)
            {
            }
        }
    }
}
