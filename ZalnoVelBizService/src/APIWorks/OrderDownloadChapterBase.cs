/*
 * Base for works that download a chosen set of chapters of one book. Execute asks the subclass for
 * chapter IDs, requests and saves their download URLs in one call, and asks the subclass for the
 * chapter records. It then hands those records to a new DownloadChapters work on the common thread
 * pool. The overall outcome goes into a DownloadResult in Args.Result, while per-chapter results
 * reach ChapterEXDownloaded through the queued work's event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizModel.Entity;
using Qualarel.Api.Request;
using Qualarel.Api.Entity;
using ZalnoVel.BizService.DataBase;

namespace ZalnoVel.BizService.APIWorks
{
    public abstract class OrderDownloadChapterBase : Work
    {
        public OrderDownloadChapterBase(String sdid, Int32 rpid, Int32 bookId, BOOK_FORMAT fileType)
        {
            this.SDID = sdid;
            this.RpId = rpid;
            this.BookId = bookId;
            this.FileType = fileType;
        }

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        public String SDID { get; set; }
        public Int32 RpId { get; set; }
        public Int32 BookId { get; set; }
        public BOOK_FORMAT FileType { get; set; }

        /// <summary>
        /// Attached to ChapterDownloadEnded of the DownloadChapters work created in Execute, so it
        /// must be set before Execute runs if per-chapter results are wanted.
        /// </summary>
        public WorkEventHandler ChapterEXDownloaded { get; set; }

        abstract protected ICollection<Int32> GetChapterIds();
        abstract protected ICollection<Chapter> GetChapters();

        public override bool Execute()
        {
            // ret never changes, so Execute returns true in every case; callers read success from
            // the DownloadResult instead.
            bool ret = true;
            DownloadResult result = new DownloadResult();
            result.Succeed = false;
            this.Args.Result = result;

            ICollection<Int32> chapterIds = this.GetChapterIds();
            // Having no chapters to download counts as success.
            if (chapterIds == null || chapterIds.Count == 0)
            {
                this.Args.Status = WorkStatus.SUCCESS;
                result.Succeed = true;
                return ret;
            }

            // Args.Status is set to SUCCESS only in the empty case and after queuing; the failure
            // paths leave it as it was.
            if (!this.GetDownloadUrls(chapterIds))
            {
                result.Succeed = false;
                result.FailedInfo = StringUtils.GetStringByID("SID_Download_GetDownLoadUrlsFailed");
                return ret;
            }

            // Chapter records are loaded only after the URLs have been saved.
            ICollection<Chapter> chapters = this.GetChapters();
            if (chapters == null || chapters.Count == 0)
            {
                result.Succeed = false;
                result.FailedInfo = StringUtils.GetStringByID("SID_Download_GetChapterFailed");
                return ret;
            }

            // Success here means the download work was queued, not that any chapter has finished
            // downloading.
            if (this.DownloadChapters(chapters))
            {
                this.Args.Status = WorkStatus.SUCCESS;
                result.Succeed = true;
            }
            return ret;
        }

        /// <summary>
        /// 获取下载链接
        /// </summary>
        /// <param name="chapterIds"></param>
        /// <returns></returns>
        private bool GetDownloadUrls(ICollection<Int32> chapterIds)
        {

            StringBuilder sb = new StringBuilder();
            foreach (Int32 item in chapterIds)
            {
                sb.Append(item).Append(",");
            }
            // This works only because Execute calls it with a non-empty collection; IDs 3 and 4
            // become "3,4".
            sb.Length = sb.Length - 1; // remove the last ','
            Book_GetDownloadUrl request = new Book_GetDownloadUrl(RpId, BookId);
            request.setChapterIds(sb.ToString());
            Qualarel.Api.BaseRequest.Context.FillResponse(request);
            Api_List_PackageInfo packageList = request.GetResponse();

            if (packageList == null)
            {
                return false;
            }

            ICollection<ChapterDownloadInfo> chapters = ProtoConverter.PackageList_To_ChptDownloadInfoList(packageList.item);

            //保存下载链接
            return DBService.SaveBookChapterUrls(SDID, RpId, BookId, chapters, false);
        }

        private bool DownloadChapters(ICollection<Chapter> chapters)
        {
            if (chapters == null || chapters.Count == 0)
            {
                return false;
            }

            // isRegistered is false, so the queued work does not report to StateManager. It takes
            // this work's priority.
            DownloadChapters dcWork = new DownloadChapters(chapters.ToList<Chapter>(), FileType, false);
            dcWork.Priority = this.Priority;
            dcWork.ChapterDownloadEnded += ChapterEXDownloaded;
            ThreadPoolUtils.AddToCommon(dcWork);

            return true;
        }
    }
}
