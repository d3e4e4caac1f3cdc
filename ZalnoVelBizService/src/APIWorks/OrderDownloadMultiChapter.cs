/*
 * Gives OrderDownloadChapterBase a fixed set of chapter IDs passed to a constructor, and loads
 * each chapter record from the database by ID.
 */
using System;
using System.Collections.Generic;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizModel.Entity;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 下载用户选择章节
    /// </summary>
    public class OrderDownloadMultiChapter : OrderDownloadChapterBase
    {
        ICollection<Int32> chapterIds = null;
        /// <summary>
        /// 构造函数，下载用户选择章节
        /// </summary>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <param name="chapterId"></param>
        public OrderDownloadMultiChapter(String sdid, Int32 rpId, Int32 bookId, BOOK_FORMAT fileType, Int32 _chapterId)
            : base(sdid, rpId, bookId, fileType)
        {
            // A single ID is wrapped in a new list.
            chapterIds = new List<Int32>();
            chapterIds.Add(_chapterId);
        }

        public OrderDownloadMultiChapter(String sdid, Int32 rpId, Int32 bookId, BOOK_FORMAT fileType, ICollection<Int32> _chapterIds)
            : base(sdid, rpId, bookId, fileType)
        {
            // The caller's collection is stored as it is; a null or empty one makes the base
            // Execute report success without sending any request.
            chapterIds = _chapterIds;
        }

        protected override ICollection<Int32> GetChapterIds()
        {
            return chapterIds;
        }

        protected override ICollection<Chapter> GetChapters()
        {
            ICollection<Chapter> ret = new List<Chapter>();
            Chapter chapter;
            foreach (Int32 chapterId in chapterIds)
            {
                chapter = DBService.BookChapter(RpId, BookId, chapterId);
                // IDs with no database record are skipped, so the result can be shorter than the
                // ID list; if it ends up empty, the base reports failure.
                if (chapter != null)
                    ret.Add(chapter);
            }

            return ret;
        }
    }
}
