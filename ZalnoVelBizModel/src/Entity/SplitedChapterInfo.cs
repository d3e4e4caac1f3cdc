/*
 * Records where one chapter sits, both as character indexes in the source text and as line indexes
 * in the displayed TextBlock, and marks whether it is the current chapter.
 */
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.Entity
{
    public class SplitedChapterInfo : BindableBase
    {
        public int ChapterId { get; set; }
        public string ChapterName { get; set; }
        /// <summary>
        /// 章节内容第一行在TextBlock中的索引
        /// </summary>
        public int StartLineNumber { get; set; }
        /// <summary>
        /// 章节内容最后一行在TextBlock中的索引
        /// </summary>
        public int EndLineNumber { get; set; }
        /// <summary>
        /// 这一章节的起始位置在文本中的索引
        /// </summary>
        public int ChapterStartIndex { get; set; }
        /// <summary>
        /// 这一外章节的结束位置在文本中的索引
        /// </summary>
        public int ChapterEndIndex { get; set; }
        /// <summary>
        /// 是否是当前章节
        /// </summary>
        private bool _isCurrentChapter;
        /// <summary>
        /// Only this property goes through SetProperty, so bindings follow the current-chapter
        /// mark; changes to the index properties are not announced.
        /// </summary>
        public bool IsCurrentChapter
        {
            get { return _isCurrentChapter; }
            set { SetProperty(ref _isCurrentChapter, value, "IsCurrentChapter"); }
        }
    }
}
