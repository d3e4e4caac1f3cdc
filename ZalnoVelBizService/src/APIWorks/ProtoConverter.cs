/*
 * Static converters turn Qualarel.Api response entities into the program's own model objects:
 * books, chapters, chapter download info, orders, coupons, ad items and config. Each list method
 * builds a new list with one model per input item, in input order, and a null input list throws in
 * its foreach. The three book conversions share the same rules: a book is deleted when its book
 * status or audit status is -1, the cover address comes from CoverUrl and the local cover name
 * from rpid and bookid. The two detail conversions also take the later of the regular and VIP
 * chapter updates. MergeConfigs instead picks one resource by key priority and deserializes its
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Qualarel.Api.Entity;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Utils;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalnoVel.BizService.APIWorks
{
    public class ProtoConverter
    {
        /// <summary>
        /// The cover address, a format of rpid, bookid / 1000 and bookid % 1000: the "CoverUrl"
        /// setting of the program's config, else the store's own.
        /// </summary>
        public static string CoverUrl = System.Configuration.ConfigurationManager.AppSettings["CoverUrl"] ?? "http://img1.bookcovers.example/{0}/{1:D4}/{2:D3}/cover.jpg";

        public static ICollection<Book> BookItemList_To_BookList(ICollection<Api_BookItem> bookItemList)
        {
            ICollection<Book> bookList = new List<Book>();

            foreach (var bookItem in bookItemList)
            {
                Book book = new Book();
                // IsDeleted is true when either bookStatus or auditstatus is -1; the audit check
                // can only turn it on, never off.
                book.IsDeleted = bookItem.bookStatus == -1;
                if (bookItem.auditstatus == -1)
                {
                    book.IsDeleted = true;
                }
                book.AuditStatus = bookItem.auditstatus;
                book.RpId = bookItem.rpid;
                book.BookId = bookItem.bookid;
                // Book names pass through TrimHtmlEntities in all three book conversions.
                book.BookName = CommonUtils.TrimHtmlEntities(bookItem.bookName);
                book.BookStatus = bookItem.bookStatus;
                book.Updatets = book.Updatets;
                book.AuthorId = bookItem.authorid;
                book.AuthorName = bookItem.authorName;
                book.BookFormat = bookItem.bookFormat;
                // Here the item's updateTime goes into UpdateShelfStatusTime, while the detail
                // conversions put updateTime into Updatets.
                book.UpdateShelfStatusTime = bookItem.updateTime;

                book.CoverImageUrl = string.Format(CoverUrl
                    , bookItem.rpid, bookItem.bookid / 1000, bookItem.bookid % 1000);

                // The local cover name is built from the same rpid and bookid pair as the remote
                // address.
                book.CoverImageLocalURL = CommonUtils.GenCoverFileName(bookItem.rpid, bookItem.bookid);

                bookList.Add(book);
            }

            return bookList;
        }

        /// <summary>
        /// Builds one fully populated book from a detail response; BookDetailList_To_BookList
        /// applies the same mapping to each item of a list.
        /// </summary>
        public static Book BookDetail_To_Book(Api_BookDetail bookDetail)
        {
            Book newBook = new Book();

            newBook.RpId = bookDetail.rpid;
            newBook.BookId = bookDetail.bookid;

            newBook.IsDeleted = bookDetail.bookStatus == -1;
            if (bookDetail.auditStatus == -1)
            {
                newBook.IsDeleted = true;
            }

            newBook.AuditStatus = bookDetail.auditStatus;
            newBook.Updatets = bookDetail.updateTime;
            newBook.BookName = CommonUtils.TrimHtmlEntities(bookDetail.bookName);
            newBook.ChapterCount = bookDetail.chapterCount;
            newBook.BookStatus = bookDetail.bookStatus;
            newBook.CoverImageUrl = string.Format(CoverUrl
                    , bookDetail.rpid, bookDetail.bookid / 1000, bookDetail.bookid % 1000);
            newBook.CoverImageLocalURL = CommonUtils.GenCoverFileName(bookDetail.rpid, bookDetail.bookid);

            newBook.AuthorId = bookDetail.authorid;
            newBook.AuthorName = bookDetail.authorName;
            newBook.BookFormat = bookDetail.bookFormat;
            newBook.ChapterCount = bookDetail.chapterCount;
            newBook.BillingType = bookDetail.billingType;
            newBook.IsVip = bookDetail.isVip;
            newBook.Description = bookDetail.description;

            //用普通章最后更新时间 和 VIP章最后更新时间 里的最新时间
            GlobalTrace.CommonLog.Info("BookDetailFromServer: lastUpdateVipChapterTime:" + bookDetail.lastUpdateVipChapterTime + ",lastUpdateVipChapterName:" + bookDetail.lastUpdateVipChapterName
                + ",lastUpdateChapterTime:" + bookDetail.lastUpdateChapterTime + ",lastUpdateChapterName:" + bookDetail.lastUpdateChapterName);
            // Starts false, so a throw during the comparison keeps the regular chapter's time, id
            // and name.
            bool isVipChapterOccurLater = false;
            try
            {
                // With both times present they are compared as parsed DateTime values, and a VIP
                // time equal to or after the regular one picks the VIP chapter; unparseable text
                // throws into the catch.
                if (!string.IsNullOrEmpty(bookDetail.lastUpdateVipChapterTime) && !string.IsNullOrEmpty(bookDetail.lastUpdateChapterTime))
                {
                    isVipChapterOccurLater = DateTime.Parse(bookDetail.lastUpdateVipChapterTime).CompareTo(DateTime.Parse(bookDetail.lastUpdateChapterTime)) >= 0;
                }
                else
                {
                    // Cases here: both empty gives 0, so the VIP fields win; an empty VIP time
                    // against a filled regular one is negative and picks the regular fields; a
                    // filled VIP time against an empty or null regular one is positive and picks
                    // VIP; a null VIP time throws and the catch leaves the regular fields.
                    isVipChapterOccurLater = bookDetail.lastUpdateVipChapterTime.CompareTo(bookDetail.lastUpdateChapterTime) >= 0;
                }
            }
            catch (Exception)
            {
                GlobalTrace.CommonLog.Error("ProtoConverter.cs\\BookDetailList_To_BookList(): Parse datetime failed - lastUpdateVipChapterTime:"
                    + bookDetail.lastUpdateVipChapterTime + "，lastUpdateChapterTime:" + bookDetail.lastUpdateChapterTime);
            }

            if (isVipChapterOccurLater)
            {
                newBook.LastUpdateChapterts = bookDetail.lastUpdateVipChapterTime;
                newBook.LastUpdateChapterId = bookDetail.lastUpdateVipChapterid;
                newBook.LastUpdateChapterName = bookDetail.lastUpdateVipChapterName;
            }
            else
            {
                newBook.LastUpdateChapterts = bookDetail.lastUpdateChapterTime;
                newBook.LastUpdateChapterId = bookDetail.lastUpdateChapterid;
                newBook.LastUpdateChapterName = bookDetail.lastUpdateChapterName;
            }

            newBook.Price = bookDetail.price;
            newBook.UnitPrice = bookDetail.unitPrice;
            // Marks the book as built from a full detail response; BookItemList_To_BookList does
            // not assign this flag.
            newBook.DetailDownloaded = true;

            return newBook;
        }

        /// <summary>
        /// Same field mapping and chapter choice as BookDetail_To_Book, applied to each item; the
        /// IsDeleted and AuditStatus steps run in another order but give the same result.
        /// </summary>
        public static ICollection<Book> BookDetailList_To_BookList(ICollection<Api_BookDetail> bookDetailList)
        {
            ICollection<Book> bookList = new List<Book>();

            foreach (var bookDetail in bookDetailList)
            {
                Book book = new Book();
                book.RpId = bookDetail.rpid;
                book.BookId = bookDetail.bookid;
                book.IsDeleted = bookDetail.bookStatus == -1;
                book.Updatets = bookDetail.updateTime;
                book.BookName = CommonUtils.TrimHtmlEntities(bookDetail.bookName);
                book.AuditStatus = bookDetail.auditStatus;
                if (bookDetail.auditStatus == -1)
                {
                    book.IsDeleted = true;
                }
                book.ChapterCount = bookDetail.chapterCount;
                book.BookStatus = bookDetail.bookStatus;
                book.CoverImageUrl = string.Format(CoverUrl
                    , bookDetail.rpid, bookDetail.bookid / 1000, bookDetail.bookid % 1000);
                book.CoverImageLocalURL = CommonUtils.GenCoverFileName(bookDetail.rpid, bookDetail.bookid);
                book.AuthorId = bookDetail.authorid;
                book.AuthorName = bookDetail.authorName;
                book.BookFormat = bookDetail.bookFormat;
                book.ChapterCount = bookDetail.chapterCount;
                book.BillingType = bookDetail.billingType;
                book.IsVip = bookDetail.isVip;
                book.Description = bookDetail.description;

                //用普通章最后更新时间 和 VIP章最后更新时间 里的最新时间
                GlobalTrace.CommonLog.Info("BookDetailFromServer: lastUpdateVipChapterTime:" + bookDetail.lastUpdateVipChapterTime + ",lastUpdateVipChapterName:" + bookDetail.lastUpdateVipChapterName
                    + ",lastUpdateChapterTime:" + bookDetail.lastUpdateChapterTime + ",lastUpdateChapterName:" + bookDetail.lastUpdateChapterName);
                // Same selection as in BookDetail_To_Book: a failed parse or a null VIP time
                // leaves the regular chapter fields.
                bool isVipChapterOccurLater = false;
                try
                {
                    if (!string.IsNullOrEmpty(bookDetail.lastUpdateVipChapterTime) && !string.IsNullOrEmpty(bookDetail.lastUpdateChapterTime))
                    {
                        isVipChapterOccurLater = DateTime.Parse(bookDetail.lastUpdateVipChapterTime).CompareTo(DateTime.Parse(bookDetail.lastUpdateChapterTime))>=0;
                    }
                    else
                    {
                        isVipChapterOccurLater = bookDetail.lastUpdateVipChapterTime.CompareTo(bookDetail.lastUpdateChapterTime) >= 0;
                    }
                }
                catch (Exception)
                {
                    GlobalTrace.CommonLog.Error("ProtoConverter.cs\\BookDetailList_To_BookList(): Parse datetime failed - lastUpdateVipChapterTime:"
                        + bookDetail.lastUpdateVipChapterTime + "，lastUpdateChapterTime:" + bookDetail.lastUpdateChapterTime);
                }

                if (isVipChapterOccurLater)
                {
                    book.LastUpdateChapterts = bookDetail.lastUpdateVipChapterTime;
                    book.LastUpdateChapterId = bookDetail.lastUpdateVipChapterid;
                    book.LastUpdateChapterName = bookDetail.lastUpdateVipChapterName;
                }
                else
                {
                    book.LastUpdateChapterts = bookDetail.lastUpdateChapterTime;
                    book.LastUpdateChapterId = bookDetail.lastUpdateChapterid;
                    book.LastUpdateChapterName = bookDetail.lastUpdateChapterName;
                }

                book.Price = bookDetail.price;
                book.UnitPrice = bookDetail.unitPrice;
                book.DetailDownloaded = true;
                
                bookList.Add(book);
            }

            return bookList;
        }

        /// <summary>
        /// Maps each package to one download entry that holds a chapter id, the download URL and
        /// the hash.
        /// </summary>
        public static ICollection<ChapterDownloadInfo> PackageList_To_ChptDownloadInfoList(ICollection<Api_PackageInfo> packageList)
        {
            ICollection<ChapterDownloadInfo> chapterList = new List<ChapterDownloadInfo>();

            foreach (var package in packageList)
            {
                ChapterDownloadInfo chapterDownloadInfo = new ChapterDownloadInfo();
                // Only the first id of the comma-separated chapterids is kept, so "101,102,103"
                // gives 101; a non-numeric first id makes Convert.ToInt32 throw.
                chapterDownloadInfo.ChapterId = Convert.ToInt32(package.chapterids.Split(',')[0]);
                chapterDownloadInfo.DownURL = package.url;
                chapterDownloadInfo.SnbHash = package.hashValue;
                chapterList.Add(chapterDownloadInfo);
            }
            return chapterList;
        }

        public static ICollection<ChapterDownloadInfo> AuthorizeList_To_ChptDownloadInfoList(ICollection<Api_Authorize> authorizeList)
        {
            ICollection<ChapterDownloadInfo> chapterList = new List<ChapterDownloadInfo>();
            //这个AUTH是客户端自用的，格式：RPKG_rpid_chapterid
            foreach (var auth in authorizeList)
            {
                ChapterDownloadInfo chapterDownloadInfo = new ChapterDownloadInfo();
                // The third underscore-separated part is taken as the chapter id: "RPKG_12_345"
                // gives 345; a name with fewer than three parts throws IndexOutOfRangeException.
                chapterDownloadInfo.ChapterId = Convert.ToInt32(auth.authName.Split('_')[2]);
                chapterDownloadInfo.DecryptKey = auth.authKey;
                chapterList.Add(chapterDownloadInfo);
            }
            return chapterList;
        }

        public static Order ChapterOrderList_To_Order(Api_List_ChapterOrderResp chapterOrderList)
        {
            Order order = new Order();
            // The chapter list is created before the loop, so an order with no items still has a
            // non-null, empty Chpaters.
            order.Chpaters = new List<OrderChapter>();

            order.PaidPrice = chapterOrderList.paidAmount;

            foreach (Api_ChapterOrderResp item in chapterOrderList.item)
            {
                OrderChapter oc = new OrderChapter();
                oc.Price = item.amount;
                oc.ChapterId = item.chapterid;
                oc.Status = item.status;
                // A chapter without an authorization item gets an empty key rather than null.
                oc.Key = item.item == null?"":item.item.authKey;
                // IsOrdered becomes 1 only for the NO_PAY or HAS_PAY statuses; any other status
                // leaves the OrderChapter default.
                if (item.status == (int)ChapterOrderStatus.NO_PAY
                    || item.status == (int)ChapterOrderStatus.HAS_PAY)
                {
                    oc.IsOrdered = 1;
                }
                order.Chpaters.Add(oc);
            }

            return order;
        }

        /// <summary>
        /// Price holds the unpaid amount, and each chapter's isOrdered value is copied as given,
        /// unlike ChapterOrderList_To_Order, which derives it from status.
        /// </summary>
        public static Order ChapterOrderInfo_To_Order(Api_List_ChapterOrderInfo chapterOrderInfo)
        {
            Order order = new Order();
            order.Chpaters = new List<OrderChapter>();
            order.BillingType = chapterOrderInfo.billingType;
            order.Price = chapterOrderInfo.unpaidAmount;

            foreach (Api_ChapterOrderInfo item in chapterOrderInfo.item)
            {
                OrderChapter oc = new OrderChapter();
                oc.Price = item.price;
                oc.ChapterId = item.chapterid;
                oc.IsOrdered = item.isOrdered;
                order.Chpaters.Add(oc);
            }

            return order;
        }

        /// <summary>
        /// rpId and bookId come from the caller, not from the chapter items, so every chapter in
        /// the result belongs to that one book.
        /// </summary>
        public static ICollection<Chapter> ChapterInfoList_To_ChapterList(ICollection<Api_ChapterInfo> chapterInfoList
            , int rpId, int bookId)
        {
            ICollection<Chapter> chapterList = new List<Chapter>();

            foreach (Api_ChapterInfo chapterInfo in chapterInfoList)
            {
                Chapter chapter = new Chapter();
                chapter.RpID = rpId;
                chapter.BookId = bookId;
                chapter.ChapterId = chapterInfo.chapterid;
                chapter.ChapterName = chapterInfo.chapterName;
                chapter.WordCount = chapterInfo.wordCount;
                // Only the value 1 counts as true for isVip and isFree; 0, 2 or -1 all give false.
                chapter.IsVip = chapterInfo.isVip == 1;
                chapter.IsFree = chapterInfo.isFree == 1;
                chapter.price = chapterInfo.price;
                chapter.Updatets = chapterInfo.updateTime;
                chapter.VolumeCode = chapterInfo.volumeCode;
                chapter.VolumeName = chapterInfo.volumeName;
                chapter.RpcreateTime = chapterInfo.rpcreateTime;
                chapter.Status = chapterInfo.status;
                chapter.DisplayOrder = chapterInfo.displayOrder;
                chapter.updateMD5 = chapterInfo.updateMD5;

                chapterList.Add(chapter);
            }

            return chapterList;
        }

        public static ICollection<Coupon> CouponItemList_To_CouponList(ICollection<Api_CouponItem> couponItemList)
        {
            ICollection<Coupon> couponList = new List<Coupon>();

            foreach (var couponItem in couponItemList)
            {
                Coupon coupon = new Coupon();
                coupon.Amount = couponItem.amount;
                coupon.ConditionType = couponItem.conditiontype;
                coupon.PortCodes = couponItem.portcodes;
                coupon.Pt = couponItem.pt;
                coupon.SDID = couponItem.sdid;
                coupon.Status = couponItem.status;
                coupon.UseConditionAmount = couponItem.useconditionamount;
                coupon.UseConditionType = couponItem.useconditiontype;
                coupon.Validenddate = couponItem.validenddate;
                coupon.Validstartdate = couponItem.validstartdate;
                // Inserting a slash at index 4 and then at index 7 turns "12345678" into
                // "1234/56/78", and the range reads start-end; a string of fewer than six
                // characters makes Insert throw, and so does a null one.
                coupon.Validate = couponItem.validstartdate.Insert(4, "/").Insert(7, "/")
                    + "-" + couponItem.validenddate.Insert(4, "/").Insert(7, "/");
                coupon.Description = couponItem.couponDesc;
                coupon.CouponCode = couponItem.couponCode;
                coupon.PromotionId = couponItem.promotionId;
                couponList.Add(coupon);
            }

            return couponList;
        }

        public static ICollection<AdItemExt> AdGroup_To_AdItemExtList(ICollection<Api_ResourceItem> adGroupList)
        {
            ICollection<AdItemExt> adItemExtList = new List<AdItemExt>();

            foreach (Api_ResourceItem item in adGroupList)
            {
                // Each resource Content must be a JSON object with a boolean isshow and an item
                // array; parse errors propagate to the caller.
                JObject jsonObj = JObject.Parse(item.Content);

                var group = new AdGroup();
                // The AdGroup only carries this flag and is not added to the result.
                group.IsShow = (bool)jsonObj["isshow"];

                var adItemArray = JsonUtil.ToArray<AdItemExt>(jsonObj, "item");
                foreach (var adItem in adItemArray)
                {
                    // Every ad item takes its group's isshow value, and the items from all groups
                    // are flattened into one list in order.
                    adItem.IsShow = group.IsShow;
                    adItemExtList.Add(adItem);
                }
            }

            return adItemExtList;
        }

        public static Config MergeConfigs(ICollection<Api_ResourceItem> configs, string keyword)
        {
            Config configObject = null;

            // Exactly four comma-separated resource ids are required; any other count, such as
            // "a,b,c", returns null.
            string[] keys = keyword.Split(',');

            // 必须包括4个key
            if (keys.Length != 4)
            {
                return configObject;
            }

            Api_ResourceItem config = null;
            for (int i = 0; i < keys.Length; i++)
            {
                // keys[i] is read inside the lambda, but FirstOrDefault runs it at once, before i
                // changes.
                Api_ResourceItem c = configs
                   .Where(item => { return (item.ResId == keys[i]); })
                   .FirstOrDefault();

                // 找到的key越朝右，优先级越高
                if (c != null)
                {
                    config = c;
                }
            }

            if (config != null)
            {
                // The chosen resource's Content is deserialized with Json.NET into Config; invalid
                // JSON throws to the caller.
                configObject = JsonConvert.DeserializeObject<Config>(config.Content);
            }

            return configObject;
        }
    }
}
