/*
 * Describes one chapter row of a book's catalogue, stored in both the biz and sys databases and
 * tagged for the Api_ChapterInfo protobuf message. It carries identity (RpID, BookId, ChapterId),
 * display data such as volume name and order, pricing flags, download location and status, reading
 * progress and integrity values.
 */
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// Column names follow a prefix pattern shared across these entities: i_ for integers, s_ for
    /// strings, b_ for booleans, and d_ or f_ for doubles.
    /// </summary>
    [Table("Chapter", Alias = "c")]
    [DB("biz")]
    [DB("sys")]
    [ProtoBuf("Api_ChapterInfo")]
    public class Chapter : TableBase
    {
        /// <summary>
        /// 所属书籍
        /// </summary>
        [Column("i_rpid", false)]
        public int RpID { get; set; }
        /// <summary>
        /// BookId together with RpID ties the chapter to its Book, which has the same two columns.
        /// </summary>
        [Column("i_bookid", false)]
        public int BookId { get; set; }
        /// <summary>
        /// 章节Id
        /// </summary>
        [Column("i_chapterid", false)]
        public int ChapterId { get; set; }
        /// <summary>
        /// 章节名字，示例【第0001章 ...】
        /// </summary>
        [Column("s_chaptername", false)]
        public string ChapterName { get; set; }
        /// <summary>
        /// 字数
        /// </summary>
        [Column("i_wordcount", false)]
        public int WordCount { get; set; }
        /// <summary>
        /// 是否付费
        /// </summary>
        [Column("b_isvip", false)]
        public bool IsVip { get; set; }
        /// <summary>
        /// 是否免费
        /// </summary>
        [Column("b_isfree", false)]
        public bool IsFree { get; set; }
        /// <summary>
        /// 价格，单位：分
        /// </summary>
        [Column("i_price", false)]
        public int price { set; get; }
        /// <summary>
        /// sha1文件的签名，客户端需要用此签名校验文件是否完整
        /// </summary>
        [Column("s_sha1key", false)]
        public string SnbHash { get; set; }
        /// <summary>
        /// 最后更新时间
        /// </summary>
        [Column("s_updatets", false)]
        public string Updatets
        {
            // Updatets is text, like the other time columns RpcreateTime and RpUpdateTime.
            get;
            set;
        }
        /// <summary>
        /// 卷名分组标识
        /// </summary>
        [Column("i_volumecode", false)]
        public int VolumeCode { get; set; }
        /// <summary>
        /// 卷名
        /// </summary>
        [Column("s_volumename", false)]
        public string VolumeName { get; set; }
        /// <summary>
        /// 资源包创建时间
        /// </summary>
        [Column("s_rpcreatetime", false)]
        public string RpcreateTime { get; set; }
        /// <summary>
        /// 执行包最后更新时间
        /// </summary>
        [Column("s_rpUpdatetime", false)]
        public string RpUpdateTime { get; set; }
        /// <summary>
        /// 章节文件大小，单位：字节
        /// </summary>
        [Column("i_filesize", false)]
        public int Filesize { get; set; }
        /// <summary>
        /// 章节显示顺序
        /// </summary>
        [Column("i_displayorder", false)]
        public int DisplayOrder { get; set; }
        /// <summary>
        /// 资源包章节内容组体文件存放路径
        /// </summary>
        [Column("s_snbpath", false)]
        public string SNBPath { get; set; }
        /// <summary>
        /// 资源包章节内容组体文件下载链接
        /// </summary>
        [Column("s_downloadurl", false)]
        public string DownloadUrl { get; set; }
        /// <summary>
        /// 解密章节snb文件密钥
        /// </summary>
        [Column("s_chapter_key", false)]
        public string DecryptKey { get; set; }
        /// <summary>
        /// 下载状态，0：未开始下载（或者下载发生错误，需要重新下载），1：正在下载，
        /// 2：暂停下载，3：下载完成，4：下载取消（含部分下载成功）
        /// </summary>
        [Column("i_download_status", false)]
        public int DownloadStatus { get; set; }
        /// <summary>
        /// 章节页阅读进度，-1：未阅读过，0：已阅读，1 -100表示阅读进度
        /// </summary>
        [Column("i_read_progress", false)]
        public int ReadProgress { get; set; }
        /// <summary>
        /// 解密密钥是否是最新的，标识改章节是否被更新过 1：已是最新（解密密钥未更新过），0 已更新过解密密钥
        /// </summary>
        [Column("i_status", false)]
        public int Status { get; set; }
        /// <summary>
        /// 已经被订阅了，解锁
        /// </summary>
        public bool IsOrdered { get; set; }
        /// <summary>
        /// md5,最新的md5值是否是与服务端保持一直（true：一致，false：不一致）
        /// 
        /// </summary>
        [Column("s_updatemd5", false)]
        public string updateMD5 { get; set; }

        /// <summary>
        /// Uses an explicit backing field so that it starts as true, whereas the bool
        /// auto-properties above start as false.
        /// </summary>
        [Column("b_md5_valid", false)]
        public bool MD5Valid
        {
            get
            {
                return this.md5Valid;
            }
            set
            {
                this.md5Valid = value;
            }
        }
        /// <summary>
        /// This initial value applies to new instances before any column value is assigned.
        /// </summary>
        private bool md5Valid = true;
    }
}
