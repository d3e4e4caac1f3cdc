/*
 * Defines the shelf book record and an extended view of it. Book names each column-backed
 * property's column through a Column attribute and is tagged for the sys and biz databases and the
 * Api_BookInfo protobuf message. BookExt starts as a copy of a Book and then takes per-user
 * reading state from a UserBook through the other Update overload, so the two calls together build
 * one shelf entry.
 */
using System;
using System.Linq;
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// 书架上的书
    /// </summary>
    [Table("Book", Alias = "b")] //from Book b
    [DB("sys")]
    [DB("biz")]
    [ProtoBuf("Api_BookInfo")]
    public class Book : TableBase
    {
        /// <summary>
        /// RpId and BookId together identify the book. Chapter and Bookmark store the same i_rpid
        /// and i_bookid columns, and Configure keeps the last read pair.
        /// </summary>
        [Column("i_rpid", false)]
        public int RpId
        {
            get;
            set;
        }
        /// <summary>
        /// Book对应的资源包Id
        /// </summary>
        [Column("i_bookid", false)]
        public int BookId
        {
            get;
            set;
        }
        /// <summary>
        /// 是否已经删除
        /// </summary>
        [Column("b_deleted", false)]
        public bool IsDeleted
        {
            get;
            set;
        }
        /// <summary>
        /// 最后更新时间
        /// </summary>
        [Column("s_updatets", false)]
        public string Updatets
        {
            // Timestamps such as Updatets and LastUpdateChapterts are kept as strings, so no date
            // parsing or comparison happens in this class.
            get;
            set;
        }
        /// <summary>
        /// 书名
        /// </summary>
        [Column("s_bookname", false)]
        public string BookName
        {
            get;
            set;
        }
        /// <summary>
        /// 作者名
        /// </summary>
        [Column("s_authorname", false)]
        public string AuthorName
        {
            get;
            set;
        }
        /// <summary>
        /// 书籍格式：1：epub，2:pdf，3:pbk，4:jar，5:jad
        /// </summary>
        [Column("i_bookformat", false)]
        public int BookFormat
        {
            // Format codes follow the list above; for example, a value of 2 means pdf.
            get;
            set;
        }
        /// <summary>
        /// 审核状态：0 未审核，1审核失败，2审核通过
        /// </summary>
        [Column("i_auditstatus", false)]
        public int AuditStatus
        {
            get;
            set;
        }
        /// <summary>
        /// 目录章节数
        /// </summary>
        [Column("i_chaptercount", false)]
        public int ChapterCount
        {
            get;
            set;
        }
        /// <summary>
        /// 本地获取的chapter总数，提供解锁下一话时用户新建chapter info时刷新该数据
        /// </summary>
        [Column("i_local_chapter_count", false)]
        public int LocalChapterCount { get; set; }
        /// <summary>
        /// 封面URL的MD5封面名称，例如：图书封面【01ea3a0b38022d4821513acb84a17b58.png】
        /// </summary>
        private string coverImageUrl=string.Empty;
        /// <summary>
        /// CoverImageUrl and CoverImageUrlBak share the field coverImageUrl, so setting one changes what
        /// the other returns.
        /// </summary>
        [Column("s_coverimageurl", false)]
        public string CoverImageUrl
        {
            // Stores the value unchanged. The field starts as string.Empty, so a new Book returns
            // an empty string rather than null.
            set
            {
                this.coverImageUrl = value;
            }
            get
            {
                return this.coverImageUrl;
            }
        }
        /// <summary>
        /// 获取用来下载书籍封面的链接，为空时，下载书籍封面失败，CoverImageUrl值不改变
        /// </summary>
        public string CoverImageUrlBak
        {
            // Has no Column attribute, so it is not stored. It is another view of the same
            // coverImageUrl field.
            set
            {
                // Any assignment, including an empty one, overwrites the value that CoverImageUrl
                // returns and persists.
                this.coverImageUrl = value;
            }
            get
            {
                return this.coverImageUrl;
            }
        }
        /// <summary>
        /// 作者ID
        /// </summary>
        [Column("i_authorid", false)]
        public int AuthorId
        {
            get;
            set;
        }
        /// <summary>
        /// 作品简介
        /// </summary>
        [Column("s_description", false)]
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// 作品小类分类ID
        /// </summary>
        [Column("i_categoryid", false)]
        public int CategoryId
        {
            get;
            set;
        }
        /// <summary>
        /// 作品小类分类名
        /// </summary>
        [Column("s_categoryname", false)]
        public string CategoryName
        {
            get;
            set;
        }
        /// <summary>
        /// 封面本地保存路径
        /// </summary>
        [Column("s_coverimagelocalurl", false)]
        public string CoverImageLocalURL
        {
            // CoverImageLocalURL holds the saved file path, separate from the remote
            // CoverImageUrl, and CoverDownloaded records whether that download finished.
            get;
            set;
        }
        /// <summary>
        /// 计费模式，enum BillingType[per_book|per_chapter]
        /// </summary>
        [Column("s_billingtype", false)]
        public string BillingType
        {
            get;
            set;
        }
        /// <summary>
        /// 作品状态，0:连载，1：大结局，2：下架
        /// </summary>
        [Column("i_bookstatus", false)]
        public int BookStatus
        {
            get;
            set;
        }
        /// <summary>
        /// 作品原价，单位：分
        /// </summary>
        [Column("i_price", false)]
        public int Price
        {
            // Prices are integers in fen, so 1500 means 15.00 yuan; UnitPrice uses the same unit.
            get;
            set;
        }
        /// <summary>
        /// 作品优惠价，单位：分，最低1分
        /// </summary>
        [Column("i_unitprice", false)]
        public int UnitPrice
        {
            get;
            set;
        }
        /// <summary>
        /// 推荐个数
        /// </summary>
        [Column("i_recommendcount", false)]
        public int RecommendCount
        {
            get;
            set;
        }
        /// <summary>
        /// 图书点击量
        /// </summary>
        [Column("i_clickcount", false)]
        public int clickcount
        {
            get;
            set;
        }
        /// <summary>
        /// 收藏数
        /// </summary>
        [Column("i_collectcount", false)]
        public int Collectcount
        {
            get;
            set;
        }
        /// <summary>
        /// 字数
        /// </summary>
        [Column("i_wordcount", false)]
        public int WordCount
        {
            get;
            set;
        }
        /// <summary>
        /// 最近更新章节ID
        /// </summary>
        [Column("i_lastupdatechapterid", false)]
        public int LastUpdateChapterId
        {
            // LastUpdateChapterId, name and timestamp describe the newest chapter and are copied
            // together in Update(Book).
            get;
            set;
        }
        /// <summary>
        /// 最近更新章节名
        /// </summary>
        [Column("s_lastupdatechaptername", false)]
        public string LastUpdateChapterName
        {
            get;
            set;
        }
        /// <summary>
        /// 最近更新章节时间
        /// </summary>
        [Column("s_lastupdatechapterts", false)]
        public string LastUpdateChapterts
        {
            get;
            set;
        }
        /// <summary>
        /// 是否Vip专享
        /// </summary>
        [Column("i_isvip", false)]
        public int IsVip { get; set; }
        /// <summary>
        /// 是否预订
        /// </summary>
        [Column("b_reserved", false)]
        public bool IsReserved { get; set; }
        /// <summary>
        /// 书籍封面是否下载：false：未下载，true：已下载，主要为解决书籍已经加入书架，封面下载失败后，有可能造成application退出，并且封面没有机会下载的情况
        /// </summary>
        [Column("b_coverdownloaded", false)]
        public bool CoverDownloaded { get; set; }
        /// <summary>
        /// 书籍详细信息是否全部获取：目前意味着目录已经获取成功，false：未获取，true：已获取
        /// </summary>
        [Column("b_detaildownloaded", false)]
        public bool DetailDownloaded { get; set; }
        /// <summary>
        /// 加载书架的时间
        /// </summary>
        public string UpdateShelfStatusTime { get; set; }
    }

    /// <summary>
    /// Extends Book with per-user reading state filled from a UserBook. None of the added
    /// properties has a Column attribute.
    /// </summary>
    public class BookExt:Book
    {
        /// <summary>
        /// Copies the Book through Update(Book), leaving reading state at its defaults until
        /// Update(UserBook) is called. Passing null throws, because Update(Book) reads book.Id.
        /// </summary>
        public BookExt(Book book)
        {
            this.Update(book);
        }
        /// <summary>
        /// Filled only from UserBook.LastReadTime.
        /// </summary>
        public DateTime LastReadTime
        {
            get;
            set;
        }
        /// <summary>
        /// 未读章节
        /// </summary>
        public int UnReadChapterCount
        {
            // UnReadChapterCount, TotalReadableChapterCount and DownloadedReadableChapterCount are
            // plain copies from UserBook and are not computed here.
            get;
            set;
        }
        /// <summary>
        /// 可阅读的章节总数
        /// </summary>
        public int TotalReadableChapterCount
        {
            get;
            set;
        }
        /// <summary>
        /// 已下载的可阅读章节总数
        /// </summary>
        public int DownloadedReadableChapterCount
        {
            get;
            set;
        }
        /// <summary>
        /// IsAutoBuy is set from UserBook, while IsSubscribled is not assigned by either Update
        /// overload.
        /// </summary>
        public bool IsAutoBuy
        {
            get;
            set;
        }
        /// <summary>
        /// 已经订阅
        /// </summary>
        public bool IsSubscribled
        {
            get;
            set;
        }
        /// <summary>
        /// 阅读进度
        /// </summary>
        public int ReadProgress
        {
            get;
            set;
        }
        /// <summary>
        /// 阅读百分比
        /// </summary>
        public int ReadPercent
        {
            get;
            set;
        }
        /// <summary>
        /// 最近的章节ID
        /// </summary>
        public int LastReadChapterId
        {
            get;
            set;
        }

        /// <summary>
        /// 目录数据是否存在
        /// </summary>
        public bool IsChapterInfoExists
        {
            get;
            set;
        }

        /// <summary>
        /// 是否有更新
        /// </summary>
        public bool HasUpdate
        {
            get;
            // HasUpdate and IsChapterInfoExists are also taken only from UserBook.
            set;
        }

        #region 数据表继承
        /// <summary>
        /// Overlays reading state from the user's record. A null userBook is ignored and leaves
        /// every value as it was.
        /// </summary>
        public void Update(UserBook userBook)
        {
            if (userBook == null)
            {
                return;
            }
            // Id becomes the UserBook's Id, replacing the Book Id copied by the constructor.
            // Calling Update(Book) afterwards switches it back, so call order decides which Id the
            // object carries.
            this.Id = userBook.Id;
            this.LastReadTime = userBook.LastReadTime;
            this.LastReadChapterId = userBook.LastReadChapterID;
            this.UnReadChapterCount = userBook.UnreadChapterCount;
            this.TotalReadableChapterCount = userBook.TotalReadableChapterCount;
            this.DownloadedReadableChapterCount = userBook.DownloadedReadableChapterCount;
            this.IsAutoBuy = userBook.IsAutoBuy;
            this.ReadProgress = userBook.ReadProgress;
            // UpdateShelfStatusTime is written by both overloads, so the later call wins.
            this.UpdateShelfStatusTime = userBook.UpdateShelfStatusTime;
            this.HasUpdate = userBook.HasUpdate;
            this.IsChapterInfoExists = userBook.IsChapterInfoExists;
            // ReadPercent and ReadProgress are separate values copied as they are, with no
            // conversion between them here.
            this.ReadPercent = userBook.ReadPercent;
        }
        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="book"></param>
        public void Update(Book book)
        {
            // Copies column values one by one. LocalChapterCount, AuthorId, CategoryId, clickcount
            // and Collectcount are not copied and keep their defaults, so a new Book property
            // reaches BookExt only if a line is added here.
            this.Id = book.Id;
            this.AuditStatus = book.AuditStatus;
            this.AuthorName = book.AuthorName;
            this.BillingType = book.BillingType;
            this.BookFormat = book.BookFormat;
            this.BookId = book.BookId;
            this.CategoryName = book.CategoryName;
            this.ChapterCount = book.ChapterCount;
            this.CoverImageLocalURL = book.CoverImageLocalURL;
            // CoverImageUrl and CoverImageUrlBak share one field, so this copy sets both.
            this.CoverImageUrl = book.CoverImageUrl;
            this.CoverDownloaded = book.CoverDownloaded;
            this.Description = book.Description;
            this.Id = book.Id;
            this.IsDeleted = book.IsDeleted;
            this.IsReserved = book.IsReserved;
            this.IsVip = book.IsVip;
            this.LastUpdateChapterId = book.LastUpdateChapterId;
            this.LastUpdateChapterName = book.LastUpdateChapterName;
            this.BookName = book.BookName;
            this.Price = book.Price;
            this.RecommendCount = book.RecommendCount;
            this.RpId = book.RpId;
            this.LastUpdateChapterts = book.LastUpdateChapterts;
            this.BookStatus = book.BookStatus;
            this.UnitPrice = book.UnitPrice;
            this.WordCount = book.WordCount;
            this.Updatets = book.Updatets;
            this.BookStatus = book.BookStatus;
            this.IsReserved = book.IsReserved;
            this.UpdateShelfStatusTime = book.UpdateShelfStatusTime;
            this.DetailDownloaded = book.DetailDownloaded;
        }
        #endregion 
    }
}
