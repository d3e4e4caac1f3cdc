using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// Bookmarks on store books, keyed by book, resource package and chapter.
    /// </summary>
    [Table("Bookmarks", Alias = "b")]
    [DB("biz")]
    public class Bookmark : TableBase
    {
        /// <summary>
        /// 书籍ID
        /// </summary>
        [Column("i_bookid", false)]
        public int BookId { get; set; }
        /// <summary>
        /// 书籍资源包ID
        /// </summary>
        [Column("i_rpid", false)]
        public int RpId { get; set; }
        /// <summary>
        /// 章节Id
        /// </summary>
        [Column("i_chapterid", false)]
        public int ChapterId { get; set; }
        /// <summary>
        /// 用户SDID
        /// </summary>
        [Column("s_sdid", false)]
        public string SDID { get; set; }
        /// <summary>
        /// 偏移百分比
        /// </summary>
        [Column("d_offset", false)]
        public double Offset { get; set; }
        /// <summary>
        /// 背景色
        /// </summary>
        [Column("s_readtheme", false)]
        public string ReadTheme { get; set; }
        /// <summary>
        /// 章节名字
        /// </summary>
        [Column("s_chaptername", false)]
        public string ChapterName { get; set; }
        /// <summary>
        /// 摘录内容
        /// </summary>
        [Column("s_excerpt", false)]
        public string Excerpt { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        [Column("s_addtime", false)]
        public string AddTime { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        [Column("i_linenum", false)]
        public int LineNum { get; set; }
        /// <summary>
        /// 字符数
        /// </summary>
        [Column("i_countnum", false)]
        public int CountNum { get; set; }
        /// <summary>
        /// 文章偏移
        /// </summary>
        [Column("i_docoffset", false)]
        public int DocumentOffset { get; set; }
    }
}
