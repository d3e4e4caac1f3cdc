/*
 * Before the inherited download work runs, gathers every chapter from Current to the end, checks
 * they all belong to one book, and asks the service for their authorization as a single request.
 * The returned items are converted to download keys and saved for the current user. Args.Status
 * records whether this succeeded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Datas;
using Qualarel.Api;
using Qualarel.Api.Request;
using Qualarel.Api.Entity;

namespace ZalnoVel.BizService.APIWorks
{
    public class DownloadChaptersEx : DownloadChapters
    {
        public DownloadChaptersEx(List<Chapter> chapters, BOOK_FORMAT bookFormat) : base(chapters, bookFormat, false)
        {
        }

        public DownloadChaptersEx(Chapter chapter, BOOK_FORMAT bookFormat) : base(chapter, bookFormat, false)
        {
        }

        public int RpId
        { get; set; }

        public int BookId
        { get; set; }

        public override bool PreExcute()
        {
            if (base.PreExcute())
            {
                // Once Current has passed the last chapter there is nothing left to authorize, so
                // this returns false.
                if (Current >= Chapters.Count)
                {
                    return false;
                }

                RpId = Chapters[Current].RpID;
                BookId = Chapters[Current].BookId;
                StringBuilder sb = new StringBuilder();
                // One authorization request covers one book, so each remaining chapter must match
                // the first one's RpID and BookId; any mismatch throws ArgumentException.
                for (int i = Current; i < Chapters.Count; i++)
                {
                    if (Chapters[i].RpID != RpId || Chapters[i].BookId != BookId)
                    {
                        throw new ArgumentException("需要下载的章节不是同一本书");
                    }

                    sb.Append(Chapters[i].ChapterId);
                    sb.Append(",");
                }

                // Trims the trailing separator: chapter ids 5 and 6 build "5,6," and become "5,6".
                if (sb.Length > 1)
                {
                    sb.Length -= 1;
                }

                Book_GetAuthorize authorizeRequest = new Book_GetAuthorize(RpId, BookId);

                authorizeRequest.setChapterIds(sb.ToString());

                #region 添加请求参数

                BaseRequest.Context.FillResponse(authorizeRequest);
                #endregion

                Api_List_Authorize response = authorizeRequest.GetResponse();
                // A null response is recorded as FAILURE but still returns true, the same as the
                // success path.
                if (response == null)
                {
                    Args.Status = WorkStatus.FAILURE;
                    return true;
                }

                ICollection<ChapterDownloadInfo> keys = ProtoConverter.AuthorizeList_To_ChptDownloadInfoList(response.item);

                // The keys are stored under the pool's SDID together with this book's RpId and
                // BookId.
                DBService.SaveUserChapterDownKeys(ApiPoolData.Instance.SDID, RpId, BookId, keys);

                Args.Status = WorkStatus.SUCCESS;
                return true;
            }

            return false;
        }
    }
}
