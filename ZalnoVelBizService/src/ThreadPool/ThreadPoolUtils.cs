/*
 * Sends background work to one of two separate pools, a common one and a sync one. Each pool is
 * created once in the static constructor with at most three worker threads, and both are kept
 * until Close disposes them. Null or empty batches are dropped before they reach a pool, and
 * cancelling one pool leaves the other's queue as it is.
 */
using System.Collections.Generic;
using System.Linq;
using Amib.Threading;

namespace ZalnoVel.BizService.ThreadPool
{
    /// <summary>
    /// 线程池工具类
    /// </summary>
    public static class ThreadPoolUtils
    {
        private static readonly WorkFactory s_CommonFactory;
        private static readonly WorkFactory s_SyncFactory;

        static ThreadPoolUtils()
        {
            s_CommonFactory = new WorkFactory(3);
            s_SyncFactory = new WorkFactory(3);
        }

        /// <summary>
        /// 添加工作组到通用线程池
        /// </summary>
        /// <param name="works">工作组</param>
        public static void AddToCommon(ICollection<Work> works)
        {
            // A null or empty batch returns here, so nothing reaches the pool.
            if (works == null || works.Count == 0)
            {
                return;
            }

            s_CommonFactory.AddWorks(works);
        }

        /// <summary>
        /// 添加工作组到通用线程池
        /// </summary>
        /// <param name="works">工作组</param>
        public static void AddToCommon(params Work[] works)
        {
            if (works == null || works.Length == 0)
            {
                return;
            }

            // The array is passed as an enumerable, so both overloads end in the same
            // WorkFactory.AddWorks.
            s_CommonFactory.AddWorks(works.AsEnumerable());
        }

        /// <summary>
        /// 添加工作组到同步线程池
        /// </summary>
        /// <param name="works">工作组</param>
        public static void AddToSync(ICollection<Work> works)
        {
            if (works == null || works.Count == 0)
            {
                return;
            }

            s_SyncFactory.AddWorks(works);
        }

        /// <summary>
        /// 添加工作组到同步线程池
        /// </summary>
        /// <param name="works">工作组</param>
        public static void AddToSync(params Work[] works)
        {
            if (works == null || works.Length == 0)
            {
                return;
            }

            s_SyncFactory.AddWorks(works.AsEnumerable());
        }

        /// <summary>
        /// 取消已经添加的所有通用后台操作
        /// </summary>
        public static void CancelCommon()
        {
            s_CommonFactory.Cancel();
        }

        /// <summary>
        /// 取消已经添加的所有同步后台操作
        /// </summary>
        public static void CancelSync()
        {
            s_SyncFactory.Cancel();
        }

        /// <summary>
        /// 关闭当前线程池
        /// </summary>
        public static void Close()
        {
            // After both pools are disposed, later Add calls reach a disposed pool, where AddWorks
            // swallows the ObjectDisposedException and queues nothing.
            s_CommonFactory.Dispose();
            s_SyncFactory.Dispose();
        }
    }
}
