// Stand-in for the SmartThreadPool library (Amib.Threading), written for this project.
// It has only the members the project calls: the delegates, the priority enum and the
// two interfaces the pool exposes.

namespace Amib.Threading
{
    /// <summary>
    /// A work item that takes no arguments and returns nothing.
    /// </summary>
    public delegate void Action();

    /// <summary>
    /// A work item that gets its state object and returns a result.
    /// </summary>
    public delegate object WorkItemCallback(object state);

    /// <summary>
    /// Called on a new worker thread before it takes its first work item.
    /// </summary>
    public delegate void ThreadInitializationHandler();

    /// <summary>
    /// Called on a worker thread just before it exits.
    /// </summary>
    public delegate void ThreadTerminationHandler();

    /// <summary>
    /// Order in which queued work items are taken: higher first, equal ones in queue order.
    /// </summary>
    public enum WorkItemPriority
    {
        Lowest = 0,
        BelowNormal = 1,
        Normal = 2,
        AboveNormal = 3,
        Highest = 4,
    }

    /// <summary>
    /// The state of one queued work item.
    /// </summary>
    public interface IWorkItemResult
    {
        /// <summary>
        /// Removes the item from the queue if it has not started; returns true if it did so.
        /// </summary>
        bool Cancel();
    }

    /// <summary>
    /// Something work items can be queued to and cancelled from.
    /// </summary>
    public interface IWorkItemsGroup
    {
        /// <summary>
        /// Queues a callback with its state object at the given priority.
        /// </summary>
        IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, WorkItemPriority priority);

        /// <summary>
        /// Drops the queued items that have not started yet.
        /// </summary>
        void Cancel();
    }
}
