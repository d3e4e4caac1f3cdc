/*
 * Keeps the single process-wide queue of SyncBook works, running at most three at once and holding
 * the rest in a FIFO waiting queue. A book is identified by a key of the form rpid_bookid_sdid.
 * workKeys holds the keys of waiting or running books, so AddSyncWork ignores a book already
 * queued, and FinishSyncBook frees a slot and starts the next waiting book. TotalBooks separately
 * maps each key to its UserBook for the downloaded count and is filled from the database when a
 * work is added. Every member except InformDownloaded locks on the instance while touching these
 * collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Utils;	

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 全部同步任务队列
    /// </summary>
    public class SyncWorkQueue
    {
        /// <summary>
        /// Upper limit on the number of works in workingList at once when they are started through
        /// AddSyncWork.
        /// </summary>
        private const int MAX_COUNT_IN_THREAD = 3;
        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static SyncWorkQueue SyncWorksSingleton = new SyncWorkQueue();

        /// <summary>
        /// Maps each key to its UserBook. Entries outlive finished works and are removed only by
        /// RemoveFromQueue or Clear.
        /// </summary>
        private Hashtable TotalBooks;
        private Queue<SyncBook> waitingQueue;
        /// <summary>
        /// Works that this queue has handed to the sync thread pool.
        /// </summary>
        private ICollection<SyncBook> workingList;
        /// <summary>
        /// Key of every work that is waiting or running; it is checked before any list is searched.
        /// </summary>
        private HashSet<string> workKeys;
        private SyncWorkQueue()
        {
            TotalBooks = new Hashtable();
            waitingQueue = new Queue<SyncBook>();
            workingList = new List<SyncBook>();
            workKeys = new HashSet<string>();
        }

        /// <summary>
        /// /清空所有的工作链表
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                SyncBook book;
                while (waitingQueue.Count > 0)
                {
                    book = waitingQueue.Dequeue();
                    // Waiting works are cancelled, but running works are only dropped from
                    // workingList, not cancelled.
                    book.Cancel();
                }

                workKeys.Clear();
                TotalBooks.Clear();
                workingList.Clear();
            }
        }
        public void SuperviseUserBook(UserBook ub)
        {
            String key = ub.RpID + "_" + ub.BookId + "_" + ub.SDID;
            lock (this)
            {
                if (!TotalBooks.Contains(key))
                {
                    TotalBooks.Add(key, ub);
                }
                else
                {
                    // Removing and then adding replaces the existing entry, so the latest UserBook
                    // wins.
                    TotalBooks.Remove(key);
                    TotalBooks.Add(key, ub);
                }
            }
        }
        public void SuperviseUserBooks(ICollection<UserBook> ubs)
        {
            String key;
            lock (this)
            {
                foreach (UserBook book in ubs)
                {
                    key = book.RpID + "_" + book.BookId + "_" + book.SDID;
                    if (!TotalBooks.Contains(key))
                    {
                        TotalBooks.Add(key, book);
                    }
                    else
                    {
                        TotalBooks.Remove(key);
                        TotalBooks.Add(key, book);
                    }
                }
            }
        }
        public int GetDownloadedCount()
        {
            Int32 ret = 0;
            UserBook book;
            lock (this)
            {
                foreach (Object obj in TotalBooks.Values)
                {
                    book = (UserBook)obj;
                    // Entries from DBService.UserUBook are stored as returned, so a null value is
                    // skipped here.
                    if (book != null && book.Downloaded)
                    {
                        ret++;
                    }
                }
            }
            return ret;
        }

        public void InformDownloaded(int rpid, int bookid, String sdid, bool downloaded)
        {
            String key = rpid + "_" + bookid + "_" + sdid;
            // For a key that was never stored, the Hashtable indexer returns null and the call
            // does nothing.
            UserBook book = (UserBook)TotalBooks[key];
            if (book != null)
            {
                book.Downloaded = downloaded;
            }
        }

        public void RemoveFromQueue(int rpid, int bookId, string sdid)
        {
            string workId = rpid + "_" + bookId + "_" + sdid;
            SyncBook nextBook = null;
            lock (this)
            {
                if (TotalBooks.ContainsKey(workId))
                {
                    TotalBooks.Remove(workId);
                }
                // TotalBooks is cleaned first, so a book that is not queued still drops out of the
                // downloaded count.
                if (!workKeys.Contains(workId))
                    return;

                workKeys.Remove(workId);
                int count = waitingQueue.Count;
                // Each waiting work is dequeued once; matches are cancelled and the rest are
                // re-enqueued in their original order.
                for (int i = 0; i < count; i++)
                {
                    SyncBook syncBook = waitingQueue.Dequeue();
                    if (syncBook.RpId == rpid && syncBook.BookId == bookId && syncBook.SDID == sdid)
                    {
                        GlobalTrace.CommonLog.Info("SyncWorkQueue.cs/RemoveFromQueue():" + syncBook.BookName + " SyncBook任务移除。");
                        syncBook.Cancel();
                    }
                    else
                        waitingQueue.Enqueue(syncBook);
                }
                // A smaller queue means the book was waiting, so it cannot also be running.
                if (waitingQueue.Count < count)
                    return;

                foreach (SyncBook syncBook in workingList)
                {
                    if (syncBook.RpId == rpid && syncBook.BookId == bookId && syncBook.SDID == sdid)
                    {
                        GlobalTrace.CommonLog.Info("SyncWorkQueue.cs/RemoveFromQueue():" + syncBook.BookName + " SyncBook任务移除。");

                        // The removal inside the foreach is followed at once by return, so
                        // enumeration never continues after the change. The running work itself is
                        // not cancelled; its slot goes to the next waiting book.
                        workingList.Remove(syncBook);
                        nextBook = (waitingQueue.Count > 0) ? waitingQueue.Dequeue() : null;
                        if (nextBook != null)
                        {
                            GlobalTrace.CommonLog.Info("SyncWorkQueue.cs/RemoveFromQueue():" + nextBook.BookName + " SyncBook任务加入队列，直接执行。");
                            workingList.Add(nextBook);
                            ThreadPoolUtils.AddToSync(nextBook);
                        }
                        return;
                    }
                }
            }
        }

        public void MoveUpWork(int rpid, int bookid, String sdid)
        {
            String key = rpid + "_" + bookid + "_" + sdid;
            lock (this)
            {
                // Books not tracked in workKeys are ignored, and a running book has nothing to
                // move.
                if (workKeys.Contains(key))
                {
                    foreach (SyncBook workingBook in workingList)
                    {
                        if (workingBook.RpId == rpid && workingBook.BookId == bookid && workingBook.SDID == sdid)
                        {
                            return;
                        }
                    }
                    Queue<SyncBook> otherWorks = new Queue<SyncBook>();
                    Int32 count = waitingQueue.Count;
                    // With waiting books A, B, C and B moved up, this pass leaves B in the queue
                    // and A, C in otherWorks, and the loop below puts A and C back behind it,
                    // giving B, A, C.
                    for (Int32 i = 0; i < count; i++)
                    {
                        SyncBook workInQueue = waitingQueue.Dequeue();
                        if (workInQueue.RpId == rpid && workInQueue.BookId == bookid && workInQueue.SDID == sdid)
                        {
                            GlobalTrace.CommonLog.Info("SyncWorkQueue.cs/MoveUpWork():" + workInQueue.BookName + " SyncBook任务移至等待队列队首。");
                            // The matching book is enqueued while the queue is still being
                            // drained, so it ends up ahead of the books collected in otherWorks.
                            waitingQueue.Enqueue(workInQueue);
                            continue;
                        }
                        else
                        {
                            otherWorks.Enqueue(workInQueue);
                        }
                    }
                    while (otherWorks.Count > 0)
                    {
                        waitingQueue.Enqueue(otherWorks.Dequeue());
                    }
                }
            }
        }

        /// <summary>
        /// If the book is running, the request is ignored. If it is waiting, the waiting copy is
        /// cancelled, syncBook goes straight to the thread pool and its key is dropped. If it is
        /// not tracked at all, it goes straight to the pool. syncBook is never added to workingList
        /// or workKeys, so it does not count toward MAX_COUNT_IN_THREAD.
        /// </summary>
        private void SendWorkToThread(SyncBook syncBook)
        {
            String key = syncBook.RpId + "_" + syncBook.BookId + "_" + syncBook.SDID;
            lock (this)
            {
                if (workKeys.Contains(key))
                {
                    foreach (SyncBook workingBook in workingList)
                    {
                        if (workingBook.RpId == syncBook.RpId && workingBook.BookId == syncBook.BookId &&
                            workingBook.SDID == syncBook.SDID)
                        {
                            //已经在正在下载当中了，无视此请求
                            return;
                        }
                    }
                    Int32 count = waitingQueue.Count;
                    for (Int32 i = 0; i < count; i++)
                    {
                        SyncBook workInQueue = waitingQueue.Dequeue();
                        if (workInQueue.RpId == syncBook.RpId && workInQueue.BookId == syncBook.BookId &&
                            workInQueue.SDID == syncBook.SDID)
                        {
                            workInQueue.Cancel();
                            ThreadPoolUtils.AddToSync(syncBook);
                            workKeys.Remove(key);
                        }
                        else
                        {
                            waitingQueue.Enqueue(workInQueue);
                        }
                    }
                }
                else
                {
                    ThreadPoolUtils.AddToSync(syncBook);
                }

                // TotalBooks gets an entry loaded from the database the first time a key is seen.
                if (!TotalBooks.Contains(key))
                {
                    UserBook ub = DBService.UserUBook(syncBook.SDID, syncBook.RpId, syncBook.BookId);
                    TotalBooks.Add(key, ub);
                }
            }
        }

        /// <summary>
        /// 添加至全同步队列
        /// </summary>
        /// <param name="work"></param>
        public void AddSyncWork(SyncBook work)
        {
            String key = work.RpId + "_" + work.BookId + "_" + work.SDID;
            lock (this)
            {
                // If the key is already waiting or running, this call only refreshes TotalBooks.
                if (!workKeys.Contains(key))
                {
                    workKeys.Add(key);
                    // With fewer than three running works, the book starts at once. Otherwise it
                    // waits in FIFO order until FinishSyncBook or RemoveFromQueue frees a slot.
                    if (workingList.Count < MAX_COUNT_IN_THREAD)
                    {
                        workingList.Add(work);
                        GlobalTrace.CommonLog.Info("SyncWorkQueue.cs/AddSyncWork():" + work.BookName + " SyncBook任务加入执行队列。");
                        ThreadPoolUtils.AddToSync(work);
                    }
                    else
                    {
                        waitingQueue.Enqueue(work);
                    }

                }

                // The database lookup runs for a new key even when the work itself was rejected as
                // a duplicate.
                if (!TotalBooks.Contains(key))
                {
                    UserBook ub = DBService.UserUBook(work.SDID, work.RpId, work.BookId);
                    TotalBooks.Add(key, ub);
                }
            }
        }

        /// <summary>
        /// 完成一个书籍同步
        /// </summary>
        /// <param name="work">刚刚完成的任务</param>
        public void FinishSyncBook(SyncBook work)
        {
            SyncBook nextBook = null;
            String key;
            lock (this)
            {
                key = work.RpId + "_" + work.BookId + "_" + work.SDID;
                // Only a tracked work frees a slot here; a work whose key was dropped by Clear
                // leaves the lists untouched.
                if (workKeys.Contains(key))
                {
                    workingList.Remove(work);
                    nextBook = (waitingQueue.Count > 0) ? waitingQueue.Dequeue() : null;
                    if (nextBook != null)
                    {
                        workingList.Add(nextBook);
                        ThreadPoolUtils.AddToSync(nextBook);
                    }

                    workKeys.Remove(key);
                    GlobalTrace.CommonLog.Info("SyncWorkQueue.cs/FinishSyncBook():" + work.BookName + " SyncBook任务完成。" + (nextBook != null ? nextBook.BookName + " SyncWork加入工作队列。" : "") + "等待中的队列数目还有" + waitingQueue.Count);
                }

            }

            //通知用户整体同步已完成
            if (!SyncWorksSingleton.HasWorkRemaining())
            {
                // The check runs after the lock is released and takes the lock again inside
                // HasWorkRemaining. When no work is waiting or running, StateManager is told the
                // whole shelf sync has ended, even when the finished work's key was not tracked.
                GlobalTrace.CommonLog.Info("全同步完成。");
                StateManager.Instance.OnWholeShelfSyncEnded(work, null);
            }
        }

        /// <summary>
        /// 清空全同步队列
        /// </summary>
        public void CancelWorks()
        {
            GlobalTrace.CommonLog.Info("SyncWorkQueue.cs/CancelWorks():取消全同步中。。。");
            SyncBook book;
            lock (this)
            {
                while (waitingQueue.Count > 0)
                {
                    book = waitingQueue.Dequeue();
                    book.Cancel();
                }
                workKeys.Clear();
                // Keys of running works are put back so their later FinishSyncBook calls still
                // remove them from workingList; those calls start nothing, because the waiting
                // queue is now empty.
                foreach (SyncBook syncBook in workingList)
                {
                    String key = syncBook.RpId + "_" + syncBook.BookId + "_" + syncBook.SDID;
                    GlobalTrace.CommonLog.Info("SyncWorkQueue.cs/CancelWorks():" + syncBook.BookName + " 同步任务还在运行。");
                    workKeys.Add(key);
                }
            }
        }

        /// <summary>
        /// 查询队列中是否有是否存在同步书籍
        /// </summary>
        /// <returns></returns>
        public bool HasWorkRemaining()
        {
            bool ret;
            lock (this)
            {
                // True while any work is running or waiting.
                ret = (this.workingList.Count > 0 || this.waitingQueue.Count > 0);
            }
            return ret;
        }

    }
}
