/*
 * Two plain data holders: SyncStateChangedArgs carries a previous and a new boolean state, and
 * WrapperBook pairs a Book with chapter counters.
 */
using System.Collections.Concurrent;
using System.Threading;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizModel.Managers;
using ZalnoVel.BizModel.Utility;
using ZalnoVel.BizService.ServiceFactory;
using ZalnoVel.Common;
using ZalnoVel.BizModel.Response;
using ZalnoVel.BizModel.Response.Impl;
using ZalnoVel.BizService.Cache;
using ZalnoVel.BizService.ConflictLog;
using ZalnoVel.BizService.Interface;
using ZalnoVel.BizService.Core;
using BookInfo = ZalnoVel.BizModel.Entity.BookInfo;

namespace ZalnoVel.BizService.ThreadPool
{
    public class SyncStateChangedArgs
    {
        public bool OldState { get; set; }
        public bool NewState { get; set; }
    }

    /// <summary>
    /// The counters are public fields that start at zero. Nothing here keeps them consistent with
    /// each other or with book.
    /// </summary>
    public class WrapperBook
    {
        public Book book;
        public int totalChapterCount;
        public int downloadableChapterCount;
        public int localChapterCount;
        public int failureDownloadedChapterCount;
    }
}
