using System;
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// Shelf entry for a book imported from a local file, stored in the biz database.
    /// </summary>
    [DB("biz")]
    [Table("LocalBook", Alias = "lb")]
    public class LocalBook : TableBase
    {
        /// <summary>
        /// 书本的物理地址
        /// </summary>
        [Column("s_filepath", false)]
        public string FilePath { get; set; }

        /// <summary>
        /// 书籍名称
        /// </summary>
        [Column("s_bookname", false)]
        public string BookName { get; set; }

        /// <summary>
        /// 书籍格式
        /// </summary>
        [Column("i_bookformat", false)]
        public int BookFormat { get; set; }

        /// <summary>
        /// 书本的本地封面Url
        /// </summary>
        [Column("s_coverimagelocalurl", false)]
        public string CoverImageLocalURL { get; set; }

        /// <summary>
        /// 删掉的书本的本地封面Url
        /// </summary>
        [Column("s_deletecoverimagelocalurl", false)]
        public string DeleteCoverImageLocalURL { get; set; }

        /// <summary>
        /// 书籍的类别Id, 可空
        /// </summary>
        [Column("i_categoryid", false)]
        public int CategoryId { get; set; }

        /// <summary>
        /// 类名名称
        /// </summary>
        [Column("s_categoryname", false)]
        public string CategoryName { get; set; }

        /// <summary>
        /// 书籍添加到书架上的时间
        /// </summary>
        [Column("d_addedtime", false)]
        public DateTime AddedTime { get; set; }

        /// <summary>
        /// 最后一次读该书的时间
        /// </summary>
        [Column("d_lastreadtime", false)]
        public DateTime LastReadTime { get; set; }

        /// <summary>
        /// 阅读进度
        /// </summary>
        [Column("i_readprogress", false)]
        public int ReadProgress { get; set; }

        /// <summary>
        /// 最近一次阅读的章节ID, 没有则默认第一章
        /// </summary>
        [Column("i_lastreadchapterid", false)]
        public int LastReadChapterId { get; set; }

        /// <summary>
        /// 章节总数
        /// </summary>
        [Column("i_chaptercount", false)]
        public int ChapterCount { get; set; }

        /// <summary>
        /// Book文件的MD5值
        /// </summary>
        [Column("s_md5", false)]
        public string MD5 { get; set; }

        /// <summary>
        /// 一页展示多少行
        /// </summary>
        [Column("i_linenum", false)]
        public int LineNum { get; set; }

        /// <summary>
        /// 一页展示多少字数
        /// </summary>
        [Column("i_countnum", false)]
        public int CountNum { get; set; }
    }
}
