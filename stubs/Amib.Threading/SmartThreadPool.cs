// Stand-in for the SmartThreadPool library (Amib.Threading), written for this project.
// It has only the members the project calls; the pool itself is a real one: worker threads
// started on demand, priority queues, cancellation and idle exit.

using System;
using System.Collections.Generic;
using System.Threading;

namespace Amib.Threading
{
    /// <summary>
    /// A pool of background worker threads that runs queued work items, highest priority first.
    /// </summary>
    public class SmartThreadPool : IWorkItemsGroup, IDisposable
    {
        private const int PriorityCount = (int)WorkItemPriority.Highest + 1;

        private static readonly ContextCallback s_runInContext = state => ((WorkItem)state).Run();

        /// <summary>
        /// The item the current pool thread is running, or null.
        /// </summary>
        [ThreadStatic]
        private static WorkItem t_currentItem;

        private readonly object m_lock = new object();
        private readonly LinkedList<WorkItem>[] m_queues = new LinkedList<WorkItem>[PriorityCount];
        private readonly HashSet<WorkItem> m_running = new HashSet<WorkItem>();
        private readonly ManualResetEvent m_idleEvent = new ManualResetEvent(true);
        private readonly int m_idleTimeout;
        private readonly int m_minThreads;
        private readonly int m_maxThreads;
        private readonly bool m_disposeOfStateObjects;
        private readonly bool m_useCallerCallContext;
        private readonly ThreadPriority m_threadPriority;
        private int m_queuedCount;
        private int m_threadCount;
        private int m_waitingCount;
        private bool m_suspended;
        private bool m_disposed;

        /// <summary>
        /// Creates a pool with the given settings, which are copied.
        /// </summary>
        public SmartThreadPool(STPStartInfo startInfo)
        {
            if (startInfo == null)
            {
                throw new ArgumentNullException(nameof(startInfo));
            }
            if (startInfo.MaxWorkerThreads < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(startInfo), "MaxWorkerThreads must be at least 1.");
            }
            if (startInfo.MinWorkerThreads < 0 || startInfo.MinWorkerThreads > startInfo.MaxWorkerThreads)
            {
                throw new ArgumentOutOfRangeException(nameof(startInfo), "MinWorkerThreads must be between 0 and MaxWorkerThreads.");
            }

            for (int i = 0; i < PriorityCount; i++)
            {
                m_queues[i] = new LinkedList<WorkItem>();
            }

            m_idleTimeout = startInfo.IdleTimeout < 0 ? Timeout.Infinite : startInfo.IdleTimeout;
            m_minThreads = startInfo.MinWorkerThreads;
            m_maxThreads = startInfo.MaxWorkerThreads;
            m_disposeOfStateObjects = startInfo.DisposeOfStateObjects;
            m_useCallerCallContext = startInfo.UseCallerCallContext;
            m_threadPriority = startInfo.ThreadPriority;
            m_suspended = startInfo.StartSuspended;

            lock (m_lock)
            {
                StartWorkersIfNeeded();
            }
        }

        /// <summary>
        /// Raised on each new worker thread before it takes work.
        /// </summary>
        public event ThreadInitializationHandler OnThreadInitialization;

        /// <summary>
        /// Raised on each worker thread just before it exits.
        /// </summary>
        public event ThreadTerminationHandler OnThreadTermination;

        /// <summary>
        /// True on a pool thread whose current work item has been cancelled while running.
        /// </summary>
        public static bool IsWorkItemCanceled
        {
            get
            {
                WorkItem item = t_currentItem;
                return item != null && item.IsCanceled;
            }
        }

        /// <summary>
        /// Queues a callback with its state object at the given priority.
        /// </summary>
        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, WorkItemPriority priority)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            if (priority < WorkItemPriority.Lowest || priority > WorkItemPriority.Highest)
            {
                throw new ArgumentOutOfRangeException(nameof(priority));
            }

            ExecutionContext context = m_useCallerCallContext ? ExecutionContext.Capture() : null;
            WorkItem item = new WorkItem(this, callback, state, priority, context);

            lock (m_lock)
            {
                if (m_disposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                item.Node = m_queues[(int)priority].AddLast(item);
                m_queuedCount++;
                m_idleEvent.Reset();

                if (!m_suspended)
                {
                    if (m_waitingCount > 0)
                    {
                        Monitor.Pulse(m_lock);
                    }
                    StartWorkersIfNeeded();
                }
            }

            return item;
        }

        /// <summary>
        /// Queues an action at normal priority.
        /// </summary>
        public IWorkItemResult QueueWorkItem(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            return QueueWorkItem(
                state =>
                {
                    action();
                    return null;
                },
                null,
                WorkItemPriority.Normal);
        }

        /// <summary>
        /// Drops the queued items that have not started yet.
        /// </summary>
        public void Cancel()
        {
            Cancel(false);
        }

        /// <summary>
        /// Drops the queued items; with abortExecution, also flags the running ones, which see
        /// it through IsWorkItemCanceled.
        /// </summary>
        public void Cancel(bool abortExecution)
        {
            List<WorkItem> dropped;
            lock (m_lock)
            {
                dropped = DrainQueues();
                if (abortExecution)
                {
                    foreach (WorkItem running in m_running)
                    {
                        running.MarkCanceled();
                    }
                }
                UpdateIdle();
            }

            FinishDropped(dropped);
        }

        /// <summary>
        /// Waits until no item is queued or running; returns false if the time ran out first.
        /// </summary>
        public bool WaitForIdle(int millisecondsTimeout)
        {
            return m_idleEvent.WaitOne(millisecondsTimeout);
        }

        /// <summary>
        /// Shuts the pool down: queued items are dropped, running ones are flagged as cancelled,
        /// and the workers exit once their current item returns.
        /// </summary>
        public void Dispose()
        {
            List<WorkItem> dropped;
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }

                m_disposed = true;
                dropped = DrainQueues();
                foreach (WorkItem running in m_running)
                {
                    running.MarkCanceled();
                }
                UpdateIdle();
                Monitor.PulseAll(m_lock);
            }

            // The idle event is left open so WaitForIdle still works after Dispose.
            FinishDropped(dropped);
        }

        /// <summary>
        /// Removes one item from its queue if it has not started; used by IWorkItemResult.Cancel.
        /// </summary>
        internal bool CancelQueuedItem(WorkItem item)
        {
            lock (m_lock)
            {
                if (item.Node == null)
                {
                    return false;
                }

                m_queues[(int)item.Priority].Remove(item.Node);
                item.Node = null;
                m_queuedCount--;
                UpdateIdle();
            }

            item.MarkCanceled();
            DisposeState(item);
            return true;
        }

        /// <summary>
        /// Starts threads until the minimum is met and every queued item has a free thread, up
        /// to the maximum. Called under m_lock.
        /// </summary>
        private void StartWorkersIfNeeded()
        {
            if (m_suspended || m_disposed)
            {
                return;
            }

            while (m_threadCount < m_minThreads
                || (m_threadCount < m_maxThreads && m_queuedCount > m_threadCount - m_running.Count))
            {
                Thread thread = new Thread(WorkerLoop);
                thread.IsBackground = true;
                thread.Name = "SmartThreadPool worker";
                thread.Priority = m_threadPriority;
                thread.Start();
                m_threadCount++;
            }
        }

        /// <summary>
        /// Body of a worker thread: takes items until the pool is disposed or it has been idle
        /// too long.
        /// </summary>
        private void WorkerLoop()
        {
            try
            {
                OnThreadInitialization?.Invoke();
            }
            catch (Exception)
            {
                // A failing handler must not stop the worker.
            }

            try
            {
                WorkItem item;
                while ((item = TakeNext()) != null)
                {
                    Execute(item);
                }
            }
            finally
            {
                try
                {
                    OnThreadTermination?.Invoke();
                }
                catch (Exception)
                {
                    // The thread is exiting either way.
                }
            }
        }

        /// <summary>
        /// Waits for the next item; returns null when this thread should exit.
        /// </summary>
        private WorkItem TakeNext()
        {
            lock (m_lock)
            {
                while (true)
                {
                    if (m_disposed)
                    {
                        m_threadCount--;
                        return null;
                    }

                    WorkItem item = m_suspended ? null : Dequeue();
                    if (item != null)
                    {
                        m_running.Add(item);
                        return item;
                    }

                    bool signaled;
                    m_waitingCount++;
                    try
                    {
                        signaled = Monitor.Wait(m_lock, m_idleTimeout);
                    }
                    finally
                    {
                        m_waitingCount--;
                    }

                    if (!signaled && m_queuedCount == 0 && m_threadCount > m_minThreads)
                    {
                        m_threadCount--;
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one item on the current worker thread, then disposes its state if asked to.
        /// </summary>
        private void Execute(WorkItem item)
        {
            t_currentItem = item;
            try
            {
                if (item.Context != null)
                {
                    ExecutionContext.Run(item.Context, s_runInContext, item);
                }
                else
                {
                    item.Run();
                }
            }
            finally
            {
                t_currentItem = null;
                DisposeState(item);
                lock (m_lock)
                {
                    m_running.Remove(item);
                    UpdateIdle();
                }
            }
        }

        /// <summary>
        /// Takes the oldest item of the highest non-empty priority. Called under m_lock.
        /// </summary>
        private WorkItem Dequeue()
        {
            for (int i = PriorityCount - 1; i >= 0; i--)
            {
                LinkedList<WorkItem> queue = m_queues[i];
                if (queue.Count > 0)
                {
                    WorkItem item = queue.First.Value;
                    queue.RemoveFirst();
                    item.Node = null;
                    m_queuedCount--;
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Empties all queues and flags the removed items as cancelled. Called under m_lock.
        /// </summary>
        private List<WorkItem> DrainQueues()
        {
            List<WorkItem> dropped = new List<WorkItem>(m_queuedCount);
            foreach (LinkedList<WorkItem> queue in m_queues)
            {
                foreach (WorkItem item in queue)
                {
                    item.Node = null;
                    item.MarkCanceled();
                    dropped.Add(item);
                }
                queue.Clear();
            }

            m_queuedCount = 0;
            return dropped;
        }

        /// <summary>
        /// Completes dropped items and disposes their state objects. Called outside m_lock.
        /// </summary>
        private void FinishDropped(List<WorkItem> dropped)
        {
            foreach (WorkItem item in dropped)
            {
                item.MarkCanceled();
                DisposeState(item);
            }
        }

        /// <summary>
        /// Sets the idle event when nothing is queued or running. Called under m_lock.
        /// </summary>
        private void UpdateIdle()
        {
            if (m_queuedCount == 0 && m_running.Count == 0)
            {
                m_idleEvent.Set();
            }
        }

        /// <summary>
        /// Disposes the item's state object if the pool is set to and it is IDisposable.
        /// </summary>
        private void DisposeState(WorkItem item)
        {
            if (!m_disposeOfStateObjects)
            {
                return;
            }

            IDisposable disposable = item.State as IDisposable;
            if (disposable == null)
            {
                return;
            }

            try
            {
                disposable.Dispose();
            }
            catch (Exception)
            {
                // A failing Dispose must not stop the worker.
            }
        }
    }
}
