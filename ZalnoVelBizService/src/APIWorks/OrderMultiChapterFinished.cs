/*
 * After a batch of chapters is bought, refreshes the balance and queues a download of those
 * chapters. Execute trims the chapter list to ChapterNum and reads the book's format from the
 * local database. It then builds an OrderDownloadMultiChapter, passes on the optional handlers and
 * this work's priority, and adds it to the common thread pool.
 */
using System;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Datas;
using Qualarel.Api.Request;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.BizService.APIWorks
{
    public class OrderMultiChapterFinished : OrderFinishedBase
    {
        protected int ChapterId { set; get; }
        protected int ChapterNum { set; get; }
        protected int[] Chapters { set; get; }

        public OrderMultiChapterFinished(int rpId, int bookId, int chapterId, int chapterNum, int[] chapters)
            : base(rpId, bookId)
        {
            ChapterId = chapterId;
            ChapterNum = chapterNum;
            Chapters = chapters;
        }

        public override bool Execute()
        {
            UpdateBalance();

            // Keeps only the first ChapterNum ids. For example, [11,12,13,14,15] with ChapterNum 3
            // becomes [11,12,13]. An array no longer than ChapterNum is kept as it is.
            if (Chapters.Length > ChapterNum)
            {
                int[] orderedChapters = new int[ChapterNum];
                Array.Copy(Chapters, orderedChapters, ChapterNum);
                Chapters = orderedChapters;
            }

            string sdid = ApiPoolData.Instance.SDID;
            // The book must already exist in the local database; its BookFormat is cast to
            // BOOK_FORMAT for the downloader.
            int fm = ZalnoVel.BizService.DataBase.DBService.FetchBookByBizPK(RpId, BookId).BookFormat;
            OrderDownloadMultiChapter downloadWork = new OrderDownloadMultiChapter(sdid, RpId, BookId, (BizModel.Entity.BOOK_FORMAT)fm, Chapters);
            if (SpecEnded != null)
            {
                // SpecEnded is added to the download work's Ended event, so it fires when the
                // download finishes, not when this work ends.
                downloadWork.Ended += SpecEnded;
            }
            if (ChapterEXDownloaded != null)
            {
                // Assigned rather than added, replacing any handler the download work already
                // held.
                downloadWork.ChapterEXDownloaded = ChapterEXDownloaded;
            }
            // 设置按章下载的优先级
            downloadWork.Priority = this.Priority;
            // Queued, not run here, so Execute returns before the download finishes.
            ThreadPoolUtils.AddToCommon(new Work[] { downloadWork });

            return true;
        }
    }
}
