// Stand-in for the SmartThreadPool library (Amib.Threading), written for this project.
// It has only the members the project calls.

using System.Threading;

namespace Amib.Threading
{
    /// <summary>
    /// Settings for a new SmartThreadPool; the pool copies them when it is constructed.
    /// </summary>
    public class STPStartInfo
    {
        /// <summary>
        /// Milliseconds a worker thread waits without work before it exits.
        /// </summary>
        public int IdleTimeout { get; set; } = 60 * 1000;

        /// <summary>
        /// Dispose an IDisposable state object after its item ran or was cancelled.
        /// </summary>
        public bool DisposeOfStateObjects { get; set; }

        /// <summary>
        /// Priority of the worker threads.
        /// </summary>
        public ThreadPriority ThreadPriority { get; set; } = ThreadPriority.Normal;

        /// <summary>
        /// Run each item in the execution context (call context included) of the thread that
        /// queued it.
        /// </summary>
        public bool UseCallerCallContext { get; set; }

        /// <summary>
        /// Worker threads kept alive even when idle.
        /// </summary>
        public int MinWorkerThreads { get; set; } = 0;

        /// <summary>
        /// Most worker threads running at once.
        /// </summary>
        public int MaxWorkerThreads { get; set; } = 25;

        /// <summary>
        /// If true, queued items wait until SmartThreadPool.Start is called.
        /// </summary>
        public bool StartSuspended { get; set; }
    }
}
