// Part of ZalnoVelServer, the stand-in for the book store's API server written for this project
// (see StoreServer.cs).
using System;
using System.Collections.Generic;
using System.Text;
using Org.BouncyCastle.X509;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;

namespace ZalnoVelServer
{
    /// <summary>
    /// device.*: the sign-in service. Devices register for a certificate, prove it by signing a
    /// challenge, and get tokens that expire; binding ties a device to a user's account.
    /// </summary>
    public partial class StoreServer
    {
        private Dictionary<string, Method> Methods()
        {
            return new Dictionary<string, Method>
            {
                { "device.regist", new Method(0, DeviceRegist) },
                { "device.getchallenge", new Method(0, DeviceGetChallenge) },
                { "device.loginwithsdid", new Method(0, DeviceLoginWithSdid) },
                { "device.bind", new Method(1, DeviceBind) },
                { "device.unbind", new Method(1, DeviceUnbind) },
                { "device.updatersapublickey", new Method(1, DeviceUpdateRsaPublicKey) },
                { "user.getbookshelf", new Method(2, UserGetBookshelf) },
                { "user.delshelfbook", new Method(2, UserDelShelfBook) },
                { "book.getinfolist", new Method(1, BookGetInfoList) },
                { "book.syncbooklist", new Method(1, BookSyncBookList) },
                { "book.syncchapterinfo", new Method(1, BookSyncChapterInfo) },
                { "book.getdownloadurl", new Method(1, BookGetDownloadUrl) },
                { "book.getauthorize", new Method(2, BookGetAuthorize) },
                { "book.subscribe", new Method(2, BookSubscribe) },
                { "book.cancelsubscribe", new Method(2, BookCancelSubscribe) },
                { "book.getsubscribedbooks", new Method(2, BookGetSubscribedBooks) },
                { "order.getunpaidchapterinfo", new Method(2, OrderGetUnpaidChapterInfo) },
                { "order.getchapterorderinfo", new Method(2, OrderGetChapterOrderInfo) },
                { "order.ordermultichapter", new Method(2, OrderMultiChapter) },
                { "order.orderallchapter", new Method(2, OrderAllChapter) },
                { "user.getuserinfo", new Method(2, UserGetUserInfo) },
                { "user.signin", new Method(2, UserSignIn) },
                { "user.getcoupon", new Method(2, UserGetCoupon) },
                { "user.addfeedback", new Method(0, UserAddFeedback) },
                { "user.addsuggest", new Method(0, UserAddSuggest) },
                { "util.checkappupdate", new Method(0, UtilCheckAppUpdate) },
                { "util.getresource", new Method(0, UtilGetResource) },
                { "util.datacollection", new Method(0, UtilDataCollection) },
            };
        }

        /// <summary>
        /// A new device: a serial number, its certificate, and a token for it.
        /// </summary>
        private object DeviceRegist(Call call)
        {
            var device = new DeviceState { Sn = NewId().Substring(0, 16), ContentKey = call.Optional("contentkey") };
            X509Certificate certificate;
            byte[] pfx = DeviceCertificate.Issue(call.Get("appid"), call.Get("devicetype"), device.Sn, out certificate);
            device.Certificate = certificate;
            devices[device.Sn] = device;
            Api_LoginResponse login = Login(device, null);
            return new Api_RegistResponse { certificate = Convert.ToBase64String(pfx), token = login.token, expire = login.expire };
        }

        private object DeviceGetChallenge(Call call)
        {
            DeviceState device = KnownDevice(call.Get("sn"));
            var bytes = new byte[24];
            random.GetBytes(bytes);
            device.Challenge = Convert.ToBase64String(bytes);
            device.ChallengeExpire = Seconds + 300;
            return new Api_Challenge { code = device.Challenge };
        }

        /// <summary>
        /// Signs the device in when it signed the challenge with its key: as the user given, if
        /// the device is bound to them, else as the device alone (the reply then has no sdid).
        /// </summary>
        private object DeviceLoginWithSdid(Call call)
        {
            DeviceState device = KnownDevice(call.Get("sn"));
            string challenge = call.Get("challenge");
            if (device.Challenge != challenge || device.ChallengeExpire < Seconds)
            {
                throw new ApiError(ApiCode.DEVICE_CHALLENGE_TIMEOUT, "challenge expired");
            }
            device.Challenge = null;
            if (!DeviceCertificate.Verify(device.Certificate, Convert.FromBase64String(challenge), call.Get("ekeypwd")))
            {
                throw new ApiError(ApiCode.DEVICE_EKPWD_ERROR, "wrong signature");
            }
            string sdid = call.Optional("sdid");
            return Login(device, sdid != null && sdid == device.BoundSdid ? users[sdid] : null);
        }

        /// <summary>
        /// Binds the device to the account whose passport session the authtoken is; the sdid is
        /// the passport id, and an account's first bind opens its store account.
        /// </summary>
        private object DeviceBind(Call call)
        {
            string authToken = call.Get("authtoken");
            string sdid = UseSession(authToken).ToString();
            UserState user;
            if (!users.TryGetValue(sdid, out user))
            {
                user = NewUser(sdid);
            }
            user.AuthToken = authToken;
            call.Device.BoundSdid = user.Sdid;
            return Login(call.Device, user);
        }

        private object DeviceUnbind(Call call)
        {
            if (call.Device.BoundSdid == call.Get("sdid"))
            {
                call.Device.BoundSdid = null;
            }
            return Login(call.Device, null);
        }

        private object DeviceUpdateRsaPublicKey(Call call)
        {
            call.Device.ContentKey = call.Get("contentkey");
            return new Api_State { state = 0 };
        }

        private DeviceState KnownDevice(string sn)
        {
            DeviceState device;
            if (!devices.TryGetValue(sn, out device))
            {
                throw new ApiError(ApiCode.DEVICE_AUTH_FAILED, "unknown device");
            }
            return device;
        }

        /// <summary>
        /// A new token for the device, as the user or as the device alone; a user's reply carries
        /// an extension item couponFlag=1 for each coupon received since their previous login.
        /// </summary>
        private Api_LoginResponse Login(DeviceState device, UserState user)
        {
            var token = new TokenState { Sn = device.Sn, Sdid = user == null ? null : user.Sdid, Expire = Seconds + Catalogue.TokenLifetime };
            string value = NewId();
            tokens[value] = token;
            var reply = new Api_LoginResponse { token = value, expire = token.Expire };
            if (user != null)
            {
                reply.sdid = user.Sdid;
                reply.oauserid = user.Sdid;
                reply.pt = user.AuthToken;
                reply.nickname = NickName(user);
                for (; user.CouponsTold < user.Coupons.Count; user.CouponsTold++)
                {
                    reply.extension.Add(new Api_ExtensionItem { name = "couponFlag", value = "1" });
                }
            }
            return reply;
        }

        private UserState NewUser(string sdid)
        {
            var user = new UserState { Sdid = sdid, CreateTime = Now.ToString("yyyy-MM-dd HH:mm:ss") };
            foreach (string key in Catalogue.StarterShelf)
            {
                CatalogueBook book = Catalogue.Book(key);
                if (book != null)
                {
                    user.SetShelf(book.Rpid, book.Bookid, false, user.CreateTime);
                }
            }
            users[user.Sdid] = user;
            return user;
        }

        /// <summary>
        /// The nickname as the client reads it: each character as \uXXXX.
        /// </summary>
        private static string NickName(UserState user)
        {
            var sb = new StringBuilder();
            foreach (char c in "读者" + user.Sdid)
            {
                sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            return sb.ToString();
        }
    }
}
