/*
 * Picks the chapters of a whole book that still need downloading for the base download flow, and
 * defines small result holders for chapter sync and download. GetChapterIds loads the
 * undownloaded, authorized chapters and indexes them by chapter ID in needUpdateMapping.
 * GetChapters then copies each matching chapter's DecryptKey and SNBPath from the book's chapter
 * list onto those entries and returns them. GetChapters depends on GetChapterIds running first,
 * because the mapping is empty until then.
 */
using System.Collections.Generic;
using System.Linq;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks
{
    public class OrderDownloadWholeBook : OrderDownloadChapterBase
    {
        /// <summary>
        /// 阅读进度章节id
        /// </summary>
        public int ReadChapterId { get; set; }

        public OrderDownloadWholeBook(string sdid, int rpId, int bookId, int readchapterid, BOOK_FORMAT fileType) : base(sdid, rpId, bookId, fileType) 
        {
            this.ReadChapterId = readchapterid;
        }

        /// <summary>
        /// 当前缺失的章节，只用来计算章节数，但实际章节信息还是从缓存里面取比较快
        /// </summary>
        private ICollection<Chapter> chapters;

        /// <summary>
        /// Shared by both overrides and never cleared, so chapters from repeated GetChapterIds
        /// calls accumulate, and a repeated chapter ID keeps the last entry.
        /// </summary>
        private IDictionary<int, Chapter> needUpdateMapping = new Dictionary<int, Chapter>();

        protected override ICollection<int> GetChapterIds()
        {
            chapters = DBService.GetUndownloadChaptersWithAuthorization(SDID, RpId, BookId);
            foreach (Chapter ch in chapters)
            {
                needUpdateMapping[ch.ChapterId] = ch;
            }
            return needUpdateMapping.Values.Select(ch => ch.ChapterId).ToList();
        }

        /// <summary>
        /// For example, with chapters 3 and 5 undownloaded and book chapters 1 to 6 listed, entries
        /// 3 and 5 take their key and path from the list and two chapters are returned; book
        /// chapters not in the mapping are skipped.
        /// </summary>
        protected override ICollection<Chapter> GetChapters()
        {
            var chs = DBService.BookChapters(RpId, BookId);
            foreach (var ch in chs)
            {
                if (needUpdateMapping.ContainsKey(ch.ChapterId))
                {
                    Chapter target = needUpdateMapping[ch.ChapterId];
                    target.DecryptKey = ch.DecryptKey;
                    target.SNBPath = ch.SNBPath;
                }
            }
            return needUpdateMapping.Values;
        }
    }

    public class SyncChapterResult
    {
        public int RpId { get; set; }

        public int BookId { get; set; }

        public int ChapterId { get; set; }

        public bool Success { get; set; }

        public SyncChapterResult()
        {
        }
    }
    /// <summary>
    /// Unlike SyncChapterInfoResult, it also carries a ChapterID and ChapterCountHasTried.
    /// </summary>
    public class ChapterDownloadResult
    {
        public int RpId { get; set; }

        public int BookId { get; set; }

        public int ChapterID { get; set; }

        public bool IsSuccess { get; set; }

        public int ChapterCount { get; set; }

        public int LocalChapterCount { get; set; }

        public int ChapterCountHasTried { get; set; }
    }
    public class SyncChapterInfoResult
    {
        public int RpId { get; set; }

        public int BookId { get; set; }

        public bool IsSuccess { get; set; }

        public int ChapterCount { get; set; }

        public int LocalChapterCount { get; set; }
    }
}
