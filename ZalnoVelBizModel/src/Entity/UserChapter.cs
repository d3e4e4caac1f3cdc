/*
 * Holds per-user state for one chapter of a book as a UserChapter row: the owner and book ids, a
 * purchase flag and price, an auth key, a decrypt key, read progress and a read flag. All values
 * are plain settable properties with their defaults until filled.
 */
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// Besides the table and biz database tags, two ProtoBuf tags name the authorize and chapter
    /// order info responses that share this shape, so a renamed property or Column string has to
    /// suit every place these tags are read.
    /// </summary>
    [Table("UserChapter", Alias = "uc")]
    [ProtoBuf("Api_Authorize")]
    [ProtoBuf("Api_ChapterOrderInfo")]
    [DB("biz")]
    public class UserChapter : TableBase
    {
        /// <summary>
        /// sdid
        /// </summary>
        [Column("s_sdid", false)]
        public string Sdid { get; set; }
        /// <summary>
        /// 集团Id
        /// </summary>
        [Column("i_rpid", false)]
        public int RpID { get; set; }
        /// <summary>
        /// 书籍Id
        /// </summary>
        [Column("i_bookid", false)]
        public int BookId { get; set; }
        /// <summary>
        /// 购买标识
        /// </summary>
        [Column("b_ordered", false)]
        public bool IsOrdered { get; set; }
        /// <summary>
        /// 购买的Pkey
        /// </summary>
        [Column("s_authkey", false)]
        public string AuthKey { get; set; }
        /// <summary>
        /// 章节价钱
        /// </summary>
        [Column("i_price", false)]
        public int Price { get; set; }
        /// <summary>
        /// 章节编号
        /// </summary>
        [Column("i_chapterid", false)]
        public int ChapterID { get; set; }
        /// <summary>
        /// 阅读进度
        /// </summary>
        [Column("i_read_progress", false)]
        public int ReadProgress { get; set; }
        /// <summary>
        /// 解密口令
        /// </summary>
        [Column("s_decrypt_key", false)]
        public string DecryptKey { get; set; }
        /// <summary>
        /// 章节已读标识
        /// </summary>
        [Column("b_readed", false)]
        public bool IsReaded { get; set; }
    }
}
