// Part of ZalnoVelServer, the stand-in for the book store's API server written for this project
// (see StoreServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;

namespace ZalnoVelServer
{
    /// <summary>
    /// The shelf and the books: details, chapter lists, update checks, packages, chapter keys and
    /// update subscriptions.
    /// </summary>
    public partial class StoreServer
    {
        /// <summary>
        /// The shelf changes after the tag the client has; deleted books come with status -1.
        /// </summary>
        private object UserGetBookshelf(Call call)
        {
            UserState user = call.User;
            long since = long.Parse(call.Optional("updatetag") ?? "0");
            string[] only = call.List("bookidlist");
            var reply = new Api_Bookshelf { sdid = user.Sdid, updateTag = user.ShelfTag };
            foreach (ShelfEntry entry in user.Shelf.Where(e => e.Tag > since).OrderBy(e => e.Tag))
            {
                CatalogueBook book = Catalogue.Book(entry.Rpid, entry.Bookid);
                if (book == null || (only.Length > 0 && !only.Contains(book.Key)))
                {
                    continue;
                }
                reply.item.Add(new Api_BookItem
                {
                    rpid = book.Rpid,
                    bookid = book.Bookid,
                    bookName = book.Name,
                    bookStatus = entry.Deleted ? -1 : Status(book),
                    updateTime = entry.Time,
                    authorid = book.AuthorId,
                    authorName = book.Author,
                    updatetsForCmp = entry.Tag,
                });
            }
            return reply;
        }

        private object UserDelShelfBook(Call call)
        {
            foreach (string key in call.List("bookidlist"))
            {
                CatalogueBook book = Catalogue.Book(key);
                ShelfEntry entry = book == null ? null : call.User.OnShelf(book.Rpid, book.Bookid);
                if (entry != null && !entry.Deleted)
                {
                    call.User.SetShelf(book.Rpid, book.Bookid, true, Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
            return new Api_State { state = 0 };
        }

        private object BookGetInfoList(Call call)
        {
            var reply = new Api_List_BookInfo();
            foreach (CatalogueBook book in call.List("bookids").Select(Catalogue.Book).Where(b => b != null))
            {
                reply.detail.Add(Detail(book));
            }
            return reply;
        }

        /// <summary>
        /// For each "rpid_bookid_inserttag", how many chapters came after that tag.
        /// </summary>
        private object BookSyncBookList(Call call)
        {
            var reply = new Api_List_BookUpdateInfo();
            foreach (string item in call.List("bookidlist"))
            {
                CatalogueBook book = Catalogue.Book(item);
                long tag;
                if (book == null || !long.TryParse(item.Split('_').Last(), out tag))
                {
                    continue;
                }
                reply.item.Add(new Api_BookUpdateInfo
                {
                    rpid = book.Rpid,
                    bookid = book.Bookid,
                    chapterInsertTag = book.Chapters.Count,
                    chapterUpdateTag = book.Chapters.Count,
                    chapterTag = book.Chapters.Count.ToString(),
                    updateTime = book.Updated,
                    newChapterCount = book.Chapters.Count(c => book.Tag(c) > tag),
                    authcount = call.User == null ? 0 : book.Chapters.Count(c => c.Price > 0 && Owns(call.User, book, c)),
                    subscribeStatus = call.User != null && call.User.Subscriptions.Contains(book.Key) ? 1 : 0,
                });
            }
            return reply;
        }

        /// <summary>
        /// The chapters inserted after the tag; an empty tag gives them all.
        /// </summary>
        private object BookSyncChapterInfo(Call call)
        {
            CatalogueBook book = KnownBook(call);
            long since = long.Parse(call.Optional("updatetag") ?? "0");
            var reply = new Api_ChapterSyncInfo
            {
                rpid = book.Rpid,
                bookid = book.Bookid,
                chapterInsertTag = book.Chapters.Count,
                chapterUpdateTag = book.Chapters.Count,
                chapterTag = book.Chapters.Count.ToString(),
            };
            foreach (CatalogueChapter chapter in book.Chapters.Where(c => book.Tag(c) > since))
            {
                reply.item.Add(new Api_ChapterInfo
                {
                    chapterid = chapter.Id,
                    chapterName = chapter.Name,
                    wordCount = chapter.Text.Length,
                    isVip = chapter.Price > 0 ? 1 : 0,
                    isFree = chapter.Price > 0 ? 0 : 1,
                    price = chapter.Price,
                    updateTime = book.Updated,
                    volumeCode = 1,
                    volumeName = chapter.Volume,
                    displayOrder = (int)book.Tag(chapter),
                });
            }
            return reply;
        }

        /// <summary>
        /// Where to fetch each chapter's package, and its MD5; paid chapters' packages are keyed.
        /// </summary>
        private object BookGetDownloadUrl(Call call)
        {
            CatalogueBook book = KnownBook(call);
            var reply = new Api_List_PackageInfo();
            foreach (CatalogueChapter chapter in Chapters(book, call.List("chapterids")))
            {
                reply.item.Add(new Api_PackageInfo
                {
                    url = Url + "snb/" + book.Rpid + "/" + book.Bookid + "/" + chapter.Id + ".snb",
                    hashValue = Md5(Package(book, chapter)),
                    chapterids = chapter.Id.ToString(),
                });
            }
            return reply;
        }

        /// <summary>
        /// The keys of the user's bought chapters (free chapters need none).
        /// </summary>
        private object BookGetAuthorize(Call call)
        {
            CatalogueBook book = KnownBook(call);
            var reply = new Api_List_Authorize();
            foreach (CatalogueChapter chapter in Chapters(book, call.List("chapterids")).Where(c => c.Price > 0 && Owns(call.User, book, c)))
            {
                reply.item.Add(Authorize(book, chapter));
            }
            return reply;
        }

        private object BookSubscribe(Call call)
        {
            call.User.Subscriptions.Add(KnownBook(call).Key);
            return new Api_State { state = 0 };
        }

        private object BookCancelSubscribe(Call call)
        {
            call.User.Subscriptions.Remove(KnownBook(call).Key);
            return new Api_State { state = 0 };
        }

        private object BookGetSubscribedBooks(Call call)
        {
            var reply = new Api_List_BookInfo();
            foreach (CatalogueBook book in call.User.Subscriptions.Select(Catalogue.Book).Where(b => b != null))
            {
                reply.id.Add(new Api_BookID { rpid = book.Rpid, bookid = book.Bookid });
            }
            return reply;
        }

        private CatalogueBook KnownBook(Call call)
        {
            CatalogueBook book = Catalogue.Book(call.Int("rpid", 0), call.Int("bookid", 0));
            if (book == null)
            {
                throw new ApiError(ApiCode.BOOK_NOT_EXIST, "no such book");
            }
            return book;
        }

        /// <summary>
        /// The chapters listed, in the book's order; all when none are listed.
        /// </summary>
        private static IEnumerable<CatalogueChapter> Chapters(CatalogueBook book, string[] ids)
        {
            return book.Chapters.Where(c => ids.Length == 0 || ids.Contains(c.Id.ToString()));
        }

        private static int Status(CatalogueBook book)
        {
            return book.Finished ? 1 : 0;
        }

        private Api_BookDetail Detail(CatalogueBook book)
        {
            CatalogueChapter lastFree = book.Chapters.LastOrDefault(c => c.Price == 0);
            CatalogueChapter lastPaid = book.Chapters.LastOrDefault(c => c.Price > 0);
            int price = book.Chapters.Sum(c => c.Price);
            var detail = new Api_BookDetail
            {
                rpid = book.Rpid,
                bookid = book.Bookid,
                bookName = book.Name,
                description = book.Description,
                authorid = book.AuthorId,
                authorName = book.Author,
                updateTime = book.Updated,
                billingType = book.BillingType,
                bookStatus = Status(book),
                chapterCount = book.Chapters.Count,
                wordsCount = book.Chapters.Sum(c => c.Text.Length),
                isVip = lastPaid == null ? 0 : 1,
                unitPrice = lastPaid == null ? 0 : lastPaid.Price,
                price = price,
                originalPrice = price,
                lastChapterInsertTag = book.Chapters.Count,
                lastChapterUpdateTag = book.Chapters.Count,
                chapterTag = book.Chapters.Count.ToString(),
                lastChapterInsertTimeStr = book.Updated,
            };
            if (lastFree != null)
            {
                detail.lastUpdateChapterid = lastFree.Id;
                detail.lastUpdateChapterName = lastFree.Name;
                detail.lastUpdateChapterTime = book.Updated;
            }
            if (lastPaid != null)
            {
                detail.lastUpdateVipChapterid = lastPaid.Id;
                detail.lastUpdateVipChapterName = lastPaid.Name;
                detail.lastUpdateVipChapterTime = book.Updated;
            }
            return detail;
        }

        private static bool Owns(UserState user, CatalogueBook book, CatalogueChapter chapter)
        {
            return chapter.Price == 0 || (user != null && user.Bought.Contains(book.Key + "_" + chapter.Id));
        }

        /// <summary>
        /// A paid chapter's key: fixed for the server's run, derived from its secret.
        /// </summary>
        private string ChapterKey(CatalogueBook book, CatalogueChapter chapter)
        {
            using (var hmac = new HMACSHA256(keySecret))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(book.Key + "_" + chapter.Id));
                return BitConverter.ToString(hash, 0, 16).Replace("-", "");
            }
        }

        private Api_Authorize Authorize(CatalogueBook book, CatalogueChapter chapter)
        {
            return new Api_Authorize { authName = "RPKG_" + book.Rpid + "_" + chapter.Id, authKey = ChapterKey(book, chapter) };
        }

        private byte[] Package(CatalogueBook book, CatalogueChapter chapter)
        {
            return SnbPackage.Write(book.Name + " " + chapter.Name, chapter.Text, chapter.Price > 0 ? ChapterKey(book, chapter) : null);
        }
    }
}
