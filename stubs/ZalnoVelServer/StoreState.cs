// Part of ZalnoVelServer, the stand-in for the book store's API server written for this project
// (see StoreServer.cs).
using System;
using System.Collections.Generic;
using Org.BouncyCastle.X509;
using Qualarel.Api.Entity;

namespace ZalnoVelServer
{
    /// <summary>
    /// One user's state on the store, kept in memory.
    /// </summary>
    public class UserState
    {
        public string Sdid;
        public string AuthToken;
        public string CreateTime;
        public int Balance;
        /// <summary>
        /// The last shelf change's tag; each change takes the next number.
        /// </summary>
        public long ShelfTag;
        public List<ShelfEntry> Shelf = new List<ShelfEntry>();
        /// <summary>
        /// "rpid_bookid" of the books whose updates the user is told of.
        /// </summary>
        public HashSet<string> Subscriptions = new HashSet<string>();
        /// <summary>
        /// "rpid_bookid_chapterid" of the chapters bought.
        /// </summary>
        public HashSet<string> Bought = new HashSet<string>();
        public HashSet<DateTime> SignIns = new HashSet<DateTime>();
        public List<Api_CouponItem> Coupons = new List<Api_CouponItem>();
        /// <summary>
        /// How many of Coupons a login reply has told of.
        /// </summary>
        public int CouponsTold;
        public List<Api_List_ChapterOrderResp> Orders = new List<Api_List_ChapterOrderResp>();

        public ShelfEntry OnShelf(int rpid, int bookid)
        {
            return Shelf.Find(e => e.Rpid == rpid && e.Bookid == bookid);
        }

        /// <summary>
        /// Puts the book on the shelf, or back on it, or marks it deleted; either way it takes a
        /// new tag.
        /// </summary>
        public void SetShelf(int rpid, int bookid, bool deleted, string time)
        {
            ShelfEntry entry = OnShelf(rpid, bookid);
            if (entry == null)
            {
                entry = new ShelfEntry { Rpid = rpid, Bookid = bookid };
                Shelf.Add(entry);
            }
            entry.Deleted = deleted;
            entry.Time = time;
            entry.Tag = ++ShelfTag;
        }
    }

    public class ShelfEntry
    {
        public int Rpid;
        public int Bookid;
        public bool Deleted;
        public long Tag;
        public string Time;
    }

    /// <summary>
    /// A registered device: its certificate, and the user it is bound to.
    /// </summary>
    public class DeviceState
    {
        public string Sn;
        public X509Certificate Certificate;
        public string ContentKey;
        public string BoundSdid;
        public string Challenge;
        public long ChallengeExpire;
    }

    public class TokenState
    {
        public string Sn;
        /// <summary>
        /// Null for a device not signed in as a user.
        /// </summary>
        public string Sdid;
        public long Expire;
    }

    /// <summary>
    /// A feedback or suggestion as it arrived.
    /// </summary>
    public class Feedback
    {
        public string Sdid;
        public string Kind;
        public string Content;
        public string Channel;
        public string Version;
        public string Data;
    }

    /// <summary>
    /// A reply with a code other than 0.
    /// </summary>
    public class ApiError : Exception
    {
        public readonly int Code;

        public ApiError(int code, string message) : base(message)
        {
            Code = code;
        }
    }
}
