// Part of ZalnoVelServer, the stand-in for the book store's API server written for this project
// (see StoreServer.cs).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalnoVelServer
{
    /// <summary>
    /// What the store sells and shows, read from store/catalogue.json; file names in it are
    /// relative to the catalogue's folder.
    /// </summary>
    public class Catalogue
    {
        /// <summary>
        /// Seconds a token lives.
        /// </summary>
        public int TokenLifetime = 7200;

        /// <summary>
        /// "rpid_bookid" of the books a new user's shelf starts with.
        /// </summary>
        public List<string> StarterShelf = new List<string>();

        public List<CatalogueBook> Books = new List<CatalogueBook>();

        /// <summary>
        /// The coupon the first sign-in of a day gives.
        /// </summary>
        public CatalogueCoupon SignInCoupon;

        /// <summary>
        /// Resources by id (configs and ad groups); Content is sent as JSON text.
        /// </summary>
        public List<CatalogueResource> Resources = new List<CatalogueResource>();

        public CatalogueClient Client;

        /// <summary>
        /// The passport's accounts.
        /// </summary>
        public List<CatalogueAccount> Accounts = new List<CatalogueAccount>();

        /// <summary>
        /// The folder the catalogue's files are in.
        /// </summary>
        [JsonIgnore]
        public string Folder;

        public static Catalogue Load(string path)
        {
            Catalogue catalogue = JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(path));
            catalogue.Folder = Path.GetDirectoryName(Path.GetFullPath(path));
            return catalogue;
        }

        public CatalogueBook Book(int rpid, int bookid)
        {
            return Books.FirstOrDefault(b => b.Rpid == rpid && b.Bookid == bookid);
        }

        /// <summary>
        /// The book named by "rpid_bookid", or null.
        /// </summary>
        public CatalogueBook Book(string rpidBookid)
        {
            return Books.FirstOrDefault(b => (rpidBookid + "_").StartsWith(b.Key + "_"));
        }
    }

    public class CatalogueBook
    {
        public int Rpid;
        public int Bookid;
        public string Name;
        public string Author;
        public int AuthorId;
        public string Description;
        /// <summary>
        /// Cover image file.
        /// </summary>
        public string Cover;
        public string BillingType = "chapter";
        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss" of the last chapter.
        /// </summary>
        public string Updated;
        public bool Finished;
        public List<CatalogueChapter> Chapters = new List<CatalogueChapter>();

        public string Key
        {
            get { return Rpid + "_" + Bookid; }
        }

        public CatalogueChapter Chapter(int chapterId)
        {
            return Chapters.FirstOrDefault(c => c.Id == chapterId);
        }

        /// <summary>
        /// A chapter's insert tag: its place in the list, from 1.
        /// </summary>
        public long Tag(CatalogueChapter chapter)
        {
            return Chapters.IndexOf(chapter) + 1;
        }
    }

    public class CatalogueChapter
    {
        public int Id;
        public string Name;
        public string Volume = "正文";
        /// <summary>
        /// Price in the store's smallest unit; 0 is free.
        /// </summary>
        public int Price;
        public string Text;
    }

    public class CatalogueCoupon
    {
        public int Amount;
        public int ValidDays;
        /// <summary>
        /// The order amount from which the coupon can be used.
        /// </summary>
        public int MinSpend;
        public string Desc;
    }

    public class CatalogueResource
    {
        public string Id;
        public string Description;
        public JToken Content;
    }

    public class CatalogueClient
    {
        public string AppId;
        public string Version;
        /// <summary>
        /// The installer file; its MD5 goes in the reply.
        /// </summary>
        public string Package;
        public string Desc;
        public bool Force;
    }

    public class CatalogueAccount
    {
        public string Account;
        public string Password;
        /// <summary>
        /// The passport id, which the store takes as the user's sdid.
        /// </summary>
        public long Id;
        /// <summary>
        /// null, or the second step the password login asks for: "random" (AuthenState 1, four
        /// positions of Card), "challenge" (2, answered from Key) or "ecard" (3, three positions).
        /// </summary>
        public string SecondStep;
        public string Key;
        /// <summary>
        /// The codes of the account's e-key or security card by position.
        /// </summary>
        public Dictionary<string, string> Card;
    }
}
