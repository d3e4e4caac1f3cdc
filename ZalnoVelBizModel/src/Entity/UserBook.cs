/*
 * Tracks one user's relationship with one book as a UserBook row: whose copy it is, how far
 * reading has got, and how many chapters exist, are readable, are downloaded or are unread. It
 * also carries flags for deletion, auto-buy, subscription and pending updates. Page layout counts
 * and a read percent sit beside the progress fields. InsertTag, UpdateTag, ChapterTag, AuthCode
 * and AuthCount hold tag and check values that other code sets. Every member is a settable
 * property except Downloaded, and the constructor sets only LastReadTime.
 */
using System;
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// The class carries DB tags for both sys and biz, so a change to any Column name applies to
    /// the UserBook table in both tagged databases.
    /// </summary>
    [DB("sys")]
    [DB("biz")]
    [Table("UserBook", Alias = "ub")]
    public class UserBook : TableBase
    {
        /// <summary>
        /// Only LastReadTime gets an explicit start value. Bools stay false, ints 0 and strings
        /// null, so a new row reads as not read, not deleted, not subscribed and not auto-buying
        /// until set.
        /// </summary>
        public UserBook()
        {
            // DateTime.MinValue marks a book never opened. It is earlier than any real time, so
            // ordering by this field descending puts unopened books last.
            LastReadTime = DateTime.MinValue;
        }

        /// <summary>
        /// SDID and UserId are both kept as strings; nothing here keeps them in step, so code that
        /// changes one owner value must also set the other where both are read.
        /// </summary>
        [Column("s_sdid", false)]
        public string SDID { get; set; }
        /// <summary>
        /// UserId
        /// </summary>
        [Column("s_user_id", false)]
        public string UserId { get; set; }
        /// <summary>
        /// 章节集团ID
        /// </summary>
        [Column("i_rpid", false)]
        public int RpID { get; set; }
        /// <summary>
        /// 章节书籍ID
        /// </summary>
        [Column("i_bookid", false)]
        public int BookId { get; set; }
        /// <summary>
        /// 主干数据是否已读
        /// </summary>
        [Column("b_readed", false)]
        public bool IsReaded { get; set; }
        /// <summary>
        /// 用户针这本书的操复方装行为
        /// </summary>
        [Column("i_user_behavior", false)]
        public int UserBehavior { get; set; }
        /// <summary>
        /// 未读章节数量
        /// </summary>
        [Column("i_unread_chapter_count", false)]
        public int UnreadChapterCount { get; set; }
        /// <summary>
        /// 最近一次阅读的章节编号
        /// </summary>
        [Column("i_last_read_chapterid", false)]
        public int LastReadChapterID { get; set; }
        /// <summary>
        /// 最近一次阅读的章节的阅读进度
        /// </summary>
        [Column("i_last_chapter_read_progress", false)]
        public int LastChapterReadProgress { get; set; }
        /// <summary>
        /// 最近一次阅读的时间
        /// </summary>
        [Column("d_last_read_time", false)]
        public DateTime LastReadTime { get; set; }
        /// <summary>
        /// 合法章节总数
        /// </summary>
        [Column("i_total_readable_chapter_count", false)]
        public int TotalReadableChapterCount { get; set; }
        /// <summary>
        /// 已下载的合法章节总数
        /// </summary>
        [Column("i_downloaded_readable_chapter_count", false)]
        public int DownloadedReadableChapterCount { get; set; }
        /// <summary>
        /// 用户删除这本书
        /// </summary>
        [Column("b_is_deleted", false)]
        public bool IsDeleted { get; set; }
        /// <summary>
        /// 是否自动完成购买, 默认不会自动购买
        /// </summary>
        [Column("b_is_autobuy", false)]
        public bool IsAutoBuy { get; set; }
        /// <summary>
        /// 是否订阅了这本书
        /// </summary>
        [Column("b_is_subscribed", false)]
        public bool IsSubscribed { get; set; }
        /// <summary>
        /// 主干在阅读(采集)时的最新阅读进度
        /// </summary>
        [Column("i_readprogress", false)]
        public int ReadProgress { get; set; }
        /// <summary>
        /// 章节结构是否存在
        /// </summary>
        [Column("b_chapter_info_exists", false)]
        public bool IsChapterInfoExists { get; set; }
        /// <summary>
        /// 是否要检查主干待机更新
        /// </summary>
        [Column("b_check_update", false)]
        public bool CheckUpdate { get; set; }
        /// <summary>
        /// 主干是否有更新
        /// </summary>
        [Column("b_has_update", false)]
        public bool HasUpdate { get; set; }
        /// <summary>
        /// 最近一次更新书籍状态的时间
        /// </summary>
        [Column("s_updateshelfstatustime", false)]
        public string UpdateShelfStatusTime { get; set; }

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

        /// <summary>
        /// 读取这本书的百分比
        /// </summary>
        [Column("i_read_percent", false)]
        public int ReadPercent { get; set; }

        /// <summary>
        /// 在插入的时候会根据插入时间变化
        /// </summary>
        [Column("l_inserttag", false)]
        public long InsertTag { get; set; }

        /// <summary>
        /// 在更新的时候会根据更新时间变化
        /// </summary>
        [Column("l_updatetag", false)]
        public long UpdateTag { get; set; }

        /// <summary>
        /// 上次查询得到的最新一张的最大编号
        /// </summary>
        [Column("s_chaptertag", false)]
        public string ChapterTag { get; set; }
        /// <summary>
        /// 主干有更新的情况下，更新的章节数
        /// </summary>
        [Column("i_newchaptercount", false)]
        public int NewChapterCount { get; set; }
        /// <summary>
        /// Api_GetBookInfoList用来验证的一个MD5值
        /// </summary>
        [Column("s_authcode", false)]
        public string AuthCode { get; set; }
        /// <summary>
        /// Api_GetBookInfoList返回的号码，用来判断此MD5的有效性
        /// </summary>
        [Column("i_authcount", false)]
        public int AuthCount { get; set; }

        /// <summary>
        /// Unlike every other member, this is a plain field with no Column attribute, so it has no
        /// column name here; it defaults to false and is set only by code outside this class.
        /// </summary>
        public bool Downloaded;
    }
}
