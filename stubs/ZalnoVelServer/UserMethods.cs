// Part of ZalnoVelServer, the stand-in for the book store's API server written for this project
// (see StoreServer.cs).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;

namespace ZalnoVelServer
{
    /// <summary>
    /// order.* (billing, paid only from the balance), the user's account, sign-in and coupons,
    /// feedback, and util.* (resources, the client's update, data collection).
    /// </summary>
    public partial class StoreServer
    {
        private object OrderGetUnpaidChapterInfo(Call call)
        {
            CatalogueBook book = KnownBook(call);
            CatalogueChapter start = book.Chapter(call.Int("startchapterid", 0));
            IEnumerable<CatalogueChapter> chapters = book.Chapters.Skip(start == null ? 0 : book.Chapters.IndexOf(start));
            return OrderInfo(book, chapters.Where(c => !Owns(call.User, book, c)), call.User);
        }

        private object OrderGetChapterOrderInfo(Call call)
        {
            CatalogueBook book = KnownBook(call);
            return OrderInfo(book, Chapters(book, call.List("chapterids")), call.User);
        }

        /// <summary>
        /// Buys ordernum chapters not yet owned, from the chapter given on.
        /// </summary>
        private object OrderMultiChapter(Call call)
        {
            CatalogueBook book = KnownBook(call);
            CatalogueChapter start = book.Chapter(int.Parse(call.List("chapterids").FirstOrDefault() ?? "0"));
            if (start == null)
            {
                throw new ApiError(ApiCode.PARAMETER_ERROR, "no such chapter");
            }
            var chapters = book.Chapters.Skip(book.Chapters.IndexOf(start)).Where(c => !Owns(call.User, book, c));
            return Buy(call.User, book, chapters.Take(call.Int("ordernum", 1)).ToList(), call.Int("addtoshelf", 0) == 1);
        }

        private object OrderAllChapter(Call call)
        {
            CatalogueBook book = KnownBook(call);
            return Buy(call.User, book, book.Chapters.Where(c => !Owns(call.User, book, c)).ToList(), call.Int("addtoshelf", 0) == 1);
        }

        private Api_List_ChapterOrderInfo OrderInfo(CatalogueBook book, IEnumerable<CatalogueChapter> chapters, UserState user)
        {
            var reply = new Api_List_ChapterOrderInfo { priceMode = 1, billingType = book.BillingType };
            foreach (CatalogueChapter chapter in chapters)
            {
                bool owned = Owns(user, book, chapter);
                reply.item.Add(new Api_ChapterOrderInfo { chapterid = chapter.Id, isOrdered = owned ? 1 : 0, price = chapter.Price });
                reply.unpaidAmount += owned ? 0 : chapter.Price;
            }
            return reply;
        }

        /// <summary>
        /// Pays the chapters from the balance, all or none, and grants their keys.
        /// </summary>
        private Api_List_ChapterOrderResp Buy(UserState user, CatalogueBook book, List<CatalogueChapter> chapters, bool addToShelf)
        {
            if (chapters.Count == 0)
            {
                throw new ApiError(ApiCode.ORDER_ALL_CHAPTER_PAID, "all chapters bought already");
            }
            int amount = chapters.Sum(c => c.Price);
            if (user.Balance < amount)
            {
                throw new ApiError(ApiCode.ORDER_BALANCE_LOW, "余额不足，请充值");
            }
            user.Balance -= amount;
            var reply = new Api_List_ChapterOrderResp { orderid = NewId(), paidAmount = amount, balance = user.Balance };
            foreach (CatalogueChapter chapter in chapters)
            {
                user.Bought.Add(book.Key + "_" + chapter.Id);
                reply.item.Add(new Api_ChapterOrderResp { chapterid = chapter.Id, amount = chapter.Price, status = (int)ChapterOrderStatus.HAS_PAY, item = Authorize(book, chapter) });
            }
            user.Orders.Add(reply);
            ShelfEntry entry = user.OnShelf(book.Rpid, book.Bookid);
            if (addToShelf && (entry == null || entry.Deleted))
            {
                user.SetShelf(book.Rpid, book.Bookid, false, Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            return reply;
        }

        private object UserGetUserInfo(Call call)
        {
            UserState user = call.User;
            return new Api_UserbaseInfo
            {
                pt = user.AuthToken,
                sdid = user.Sdid,
                nickname = NickName(user),
                cannicknamemodified = false,
                createts = user.CreateTime,
                balance = user.Balance,
                couponamount = user.Coupons.Where(c => c.status == 0).Sum(c => c.amount),
                level = 1,
            };
        }

        /// <summary>
        /// The day's first sign-in gives the catalogue's coupon (state 1); another that day gets
        /// state 2.
        /// </summary>
        private object UserSignIn(Call call)
        {
            UserState user = call.User;
            if (!user.SignIns.Add(Now.Date))
            {
                return new Api_SignInResult { state = 2, msg = "今天已经签过到了" };
            }
            CatalogueCoupon template = Catalogue.SignInCoupon;
            if (template == null)
            {
                return new Api_SignInResult { state = 0, msg = "签到成功" };
            }
            var coupon = new Api_CouponItem
            {
                amount = template.Amount,
                validstartdate = Now.ToString("yyyyMMdd"),
                validenddate = Now.AddDays(template.ValidDays).ToString("yyyyMMdd"),
                useconditiontype = template.MinSpend > 0 ? 1 : 0,
                useconditionamount = template.MinSpend,
                pt = user.AuthToken,
                sdid = user.Sdid,
                couponDesc = template.Desc,
                couponCode = NewId().Substring(0, 12),
            };
            user.Coupons.Add(coupon);
            Push(user.Sdid, 4, template.Desc, coupon.amount.ToString(), coupon.couponCode);
            return new Api_SignInResult { state = 1, startDate = coupon.validstartdate, endDate = coupon.validenddate, amount = coupon.amount, msg = template.Desc };
        }

        private object UserGetCoupon(Call call)
        {
            var reply = new Api_List_CouponItem();
            reply.item.AddRange(call.User.Coupons);
            return reply;
        }

        private object UserAddFeedback(Call call)
        {
            feedback.Add(new Feedback
            {
                Sdid = call.User == null ? null : call.User.Sdid,
                Kind = "feedback",
                Content = call.Get("msgcontent"),
                Channel = call.Optional("appchannel"),
                Version = call.Optional("appversion"),
                Data = call.Optional("appdata"),
            });
            return new Api_State { state = 0 };
        }

        private object UserAddSuggest(Call call)
        {
            feedback.Add(new Feedback { Sdid = call.User == null ? null : call.User.Sdid, Kind = "suggest", Content = call.Get("content") });
            return new Api_State { state = 0 };
        }

        /// <summary>
        /// The catalogue's client version; desc is "MD5@force@text" as the client reads it.
        /// </summary>
        private object UtilCheckAppUpdate(Call call)
        {
            CatalogueClient client = Catalogue.Client;
            if (client == null || client.AppId != call.Get("application"))
            {
                return null;
            }
            byte[] package = File.ReadAllBytes(Path.Combine(Catalogue.Folder, client.Package));
            return new Api_VersionInfo
            {
                appId = client.AppId,
                channel = call.Optional("channel"),
                version = client.Version,
                versionName = client.Version,
                desc = Md5(package) + "@" + (client.Force ? "1" : "0") + "@" + client.Desc,
                downloadUrl = Url + "client/" + Path.GetFileName(client.Package),
                forceUpdate = client.Force,
                pkgSize = package.Length,
            };
        }

        /// <summary>
        /// The resources asked for that the catalogue has.
        /// </summary>
        private object UtilGetResource(Call call)
        {
            var reply = new Api_List_ResourceItem();
            foreach (string id in call.List("resids").Distinct())
            {
                CatalogueResource resource = Catalogue.Resources.FirstOrDefault(r => r.Id == id);
                if (resource != null)
                {
                    string content = resource.Content.Type == JTokenType.String ? (string)resource.Content : resource.Content.ToString(Formatting.None);
                    reply.item.Add(new Api_ResourceItem { ResId = resource.Id, Description = resource.Description, Content = content });
                }
            }
            return reply;
        }

        private object UtilDataCollection(Call call)
        {
            collected.Add(call.Get("action") + ":" + call.Optional("remark"));
            return new Api_State { state = 0 };
        }
    }
}
