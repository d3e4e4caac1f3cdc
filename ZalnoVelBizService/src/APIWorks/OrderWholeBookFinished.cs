/*
 * After a whole book is bought, refreshes the balance and queues a download of the book. The
 * download is built with the book's stored format and the chapter being read. It receives the
 * optional handlers and this work's priority, and goes to the common thread pool.
 */
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Datas;
using Qualarel.Api.Request;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.BizService.APIWorks
{
    public class OrderWholeBookFinished : OrderFinishedBase
    {
        protected int ReadingChapter { set; get; }
        public OrderWholeBookFinished(int rpId, int bookId, int readingchapter)
            : base(rpId, bookId)
        {
            ReadingChapter = readingchapter;
        }
        public override bool Execute()
        {
            UpdateBalance();

            //get book format
            string sdid = ApiPoolData.Instance.SDID;
            int fm = ZalnoVel.BizService.DataBase.DBService.FetchBookByBizPK(RpId, BookId).BookFormat;
            // ReadingChapter is passed to the download work along with the format read from the
            // local database, where the book must already exist.
            OrderDownloadWholeBook downloadWork = new OrderDownloadWholeBook(sdid, RpId, BookId, ReadingChapter, (BizModel.Entity.BOOK_FORMAT)fm);
            if (SpecEnded != null)
            {
                // Fires when the queued download ends, not when this work returns.
                downloadWork.Ended += SpecEnded;
            }
            if (ChapterEXDownloaded != null)
            {
                downloadWork.ChapterEXDownloaded = ChapterEXDownloaded;
            }
            // 设置包本下载的优先级
            downloadWork.Priority = this.Priority;
            // Queued only, so Execute returns before the download finishes.
            ThreadPoolUtils.AddToCommon(new Work[] { downloadWork });

            return true;
        }
    }
}
