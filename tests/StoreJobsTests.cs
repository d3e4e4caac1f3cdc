/*
 * Runs the client's online work items end to end against a local StoreServer shared by every test
 * in the "store" collection. StoreFixture starts the server once, and PointClient copies its
 * addresses into the client's static settings. Each test queues work on the common thread pool
 * through Run, waits for asynchronous side effects with Eventually, and then checks both the local
 * database and the state the server recorded. Because the client state is static, xUnit runs the
 * collection's tests one at a time, and each test logs in with its own account name to keep its
 * shelf and balance separate.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using Qualarel.Api;
using Qualarel.Api.Request;
using ralsavo.woa.winrt;
using Xunit;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.Native;
using ZalnoVel.BizService.Push;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using ZalnoVelServer;

namespace ZalnoVel.Tests
{
    /// <summary>
    /// The store stand-in, started once for the tests that share the client's static state.
    /// </summary>
    public class StoreFixture : IDisposable
    {
        /// <summary>
        /// Created once for the whole collection; PointClient reads its ApiUrl, CoverUrl and other
        /// addresses.
        /// </summary>
        public readonly StoreServer Server = new StoreServer(0);

        public StoreFixture()
        {
            // TestEnvironment.Init runs before Server.Start, so its setup is in place before the
            // server or any test starts.
            TestEnvironment.Init();
            Server.Start();
        }

        /// <summary>
        /// Points the client's settings at the stand-in (the passport tests point the SDK
        /// elsewhere, so each test class does this).
        /// </summary>
        public void PointClient()
        {
            // Every address the client uses now reaches this server: API, covers, passport,
            // statistics upload and push.
            QualarelContext.ServerUrl = Server.ApiUrl;
            ProtoConverter.CoverUrl = Server.CoverUrl;
            SDKConfig.PassportUrl = Server.PassportUrl;
            ClientInfoUpload.StatUrl = Server.StatUrl;
            PushService.PushUrl = Server.PushUrl;
            // Marks the client online, because jobs such as DeleteBook check NetworkConnected and
            // a test that fails while offline would otherwise leave it false.
            GlobalData.NetworkConnected = true;
        }

        public void Dispose()
        {
            // Runs once, after the last test in the collection, and stops the server all of them
            // shared.
            Server.Dispose();
        }
    }

    /// <summary>
    /// The name ties every class marked [Collection("store")] to one StoreFixture instance and
    /// keeps those classes from running in parallel.
    /// </summary>
    [CollectionDefinition("store")]
    public class StoreCollection : ICollectionFixture<StoreFixture>
    {
    }

    /// <summary>
    /// The online jobs, run as the program runs them, against the store stand-in.
    /// </summary>
    [Collection("store")]
    public class StoreJobsTests
    {
        private readonly StoreServer server;

        /// <summary>
        /// xUnit builds a new instance for every test, so PointClient runs before each test.
        /// </summary>
        public StoreJobsTests(StoreFixture fixture)
        {
            server = fixture.Server;
            fixture.PointClient();
        }

        /// <summary>
        /// Queues the work on the common pool and blocks until Ended fires, then returns its event
        /// args; the test fails if that takes more than 20 seconds.
        /// </summary>
        internal static WorkEventArgs Run(Work work)
        {
            WorkEventArgs ended = null;
            using (var done = new ManualResetEventSlim())
            {
                // The handler is attached before the work is queued, so an Ended raised at once is
                // still caught.
                work.Ended += (s, a) => { ended = a; done.Set(); };
                ThreadPoolUtils.AddToCommon(work);
                Assert.True(done.Wait(20000));
            }
            return ended;
        }

        internal static void Eventually(Func<bool> condition)
        {
            // Polls at most 200 times, 50 ms apart (about 10 seconds).
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            // The final check decides the result, so a condition that turns true after the last
            // sleep still passes.
            Assert.True(condition());
        }

        /// <summary>
        /// The program's start (default device login), then a new passport account's login.
        /// </summary>
        private string Login(string account)
        {
            // The password is derived from the account name; for example "signer" gets
            // "pw-signer". StartAndLogin returns the sdid that the other calls take.
            server.Register(account, "pw-" + account);
            return AccountTests.StartAndLogin(account, "pw-" + account);
        }

        private string SyncedShelf(string account)
        {
            // Logs in and requires a successful shelf sync, so the user's books are in the
            // database before the test goes on.
            string sdid = Login(account);
            Assert.Equal(WorkStatus.SUCCESS, Run(new SyncShelf(sdid)).Status);
            return sdid;
        }

        private static void SyncBook(int rpid, int bookid, string sdid)
        {
            // This work goes through the SyncWorkQueue singleton, not the common pool, and its
            // status is not checked; only completion within 20 seconds is required.
            var work = new SyncBook(rpid, bookid, sdid);
            using (var done = new ManualResetEventSlim())
            {
                work.Ended += (s, a) => done.Set();
                SyncWorkQueue.SyncWorksSingleton.AddSyncWork(work);
                Assert.True(done.Wait(20000));
            }
        }

        private static string Read(string sdid, int rpid, int bookid, int chapterid, int expect = 0)
        {
            string text = null;
            // OpenChapter fills text by ref and returns a code: 0 by default, while the tests pass
            // -3 for a chapter that can't be read, and text then stays null.
            Assert.Equal(expect, SnbEngine.Instance.OpenChapter(sdid, rpid, bookid, chapterid, ref text));
            return text;
        }

        [Fact]
        public void DefaultDeviceLoginRegistersTheDeviceAndATimedOutTokenCallsTheHandler()
        {
            // Seeds device row 1 before DeviceLogin, which must then store a device certificate
            // and a token.
            DBService.UpdateTable(new Device { Id = 1 });
            Assert.True(new DeviceLogin("", "").Execute());
            Assert.False(string.IsNullOrEmpty(DBService.GetDeviceCert()));
            string token = ApiPoolData.Instance.Token;
            Assert.False(string.IsNullOrEmpty(token));

            int timeouts = 0;
            // Counts each timeout and logs the device in again, so the retried request gets a
            // fresh token.
            ApiPoolData.OnTokenTimeout = (s, e) => { timeouts++; new DeviceLogin("", "").Execute(); };
            try
            {
                // Moves the server clock one second past the token lifetime, so the token just
                // issued has expired.
                server.AdvanceClock(TimeSpan.FromSeconds(server.Catalogue.TokenLifetime + 1));
                Run(new GetBookDetails(new[] { new Book { RpId = 1, BookId = 1001 } }, "000000"));
                Assert.Equal(1, timeouts);
                Assert.NotEqual(token, ApiPoolData.Instance.Token);
            }
            finally
            {
                // The handler is static, so it is cleared even if an assertion fails.
                ApiPoolData.OnTokenTimeout = null;
            }
        }

        [Fact]
        public void ShelfSyncStoresBooksDetailsAndCoversReportsUpdatesAndUploadsAnOfflineDelete()
        {
            string sdid = SyncedShelf("shelf-reader");
            // A new account's shelf holds books 1001, 1002 and 2003, sorted here because the query
            // order isn't checked.
            Assert.Equal(new[] { 1001, 1002, 2003 }, DBService.UserBooks(sdid).Select(b => b.BookId).OrderBy(id => id));
            // Details and covers arrive after the sync returns, so both are polled.
            Eventually(() => DBService.FetchBookByBizPK(1, 1001).DetailDownloaded);
            Assert.Equal(server.Catalogue.Book(1, 1001).Description, DBService.FetchBookByBizPK(1, 1001).Description);
            string cover = Path.Combine(GlobalData.CoverPath, CommonUtils.GenCoverFileName(1, 1002));
            Eventually(() => File.Exists(cover));
            // The saved cover must match the catalogue's cover-1002.jpg byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(server.Catalogue.Folder, "cover-1002.jpg")), File.ReadAllBytes(cover));

            // Book 2003 is synced first, so adding chapter 22 on the server afterwards counts as
            // exactly one new chapter.
            SyncBook(2, 2003, sdid);
            server.Catalogue.Book(2, 2003).Chapters.Add(new CatalogueChapter { Id = 22, Name = "The Storm", Text = "Waves." });
            GlobalData.NetworkConnected = false;
            // While offline the delete only changes local state; the server keeps the book until
            // the next sync uploads it.
            Run(new DeleteBook(1, 1002, sdid));
            GlobalData.NetworkConnected = true;
            Assert.False(server.User(sdid).OnShelf(1, 1002).Deleted);

            // One sync both reports 2003's new chapter, with NewChapterCount 1, and pushes the
            // offline delete of 1002.
            var synced = (SyncShelfResult)Run(new SyncShelf(sdid)).Result;
            Assert.Equal("The Storm", synced.UpdateBooks.Single(b => b.BookId == 2003).LastUpdateChapterName);
            Assert.Equal(1, DBService.UserUBook(sdid, 2, 2003).NewChapterCount);
            Assert.True(server.User(sdid).OnShelf(1, 1002).Deleted);
            Assert.Null(DBService.UserUBook(sdid, 1, 1002));
        }

        [Fact]
        public void AReservedBookWithALongerIdLeavesTheShelfBookItContainsSynced()
        {
            // The reserved book has rp id 21 and the same book id 1001 as the shelf's rp 1 book;
            // the sync must still keep the user's 1/1001.
            var reserved = new Book { RpId = 21, BookId = 1001, BookName = "reserved", IsReserved = true };
            DBService.UpdateTable(reserved);
            try
            {
                string sdid = SyncedShelf("beside-reserved");
                Assert.NotNull(DBService.UserUBook(sdid, 1, 1001));
            }
            finally
            {
                // Restores the flag so the shared database doesn't carry a reserved book into
                // other tests.
                reserved.IsReserved = false;
                DBService.UpdateTable(reserved);
            }
        }

        [Fact]
        public void SyncBookDownloadsTheFreeChaptersAndOnlyThoseAreReadable()
        {
            string sdid = SyncedShelf("downloader");
            SyncBook(1, 1001, sdid);
            // Chapter 2 is free and readable after SyncBook; chapter 3 is not, so OpenChapter
            // returns -3 and no text.
            Assert.Equal(server.Catalogue.Book(1, 1001).Chapter(2).Text, Read(sdid, 1, 1001, 2));
            Assert.Null(Read(sdid, 1, 1001, 3, -3));
        }

        [Fact]
        public void AFailedRedownloadKeepsTheChapterOnDisk()
        {
            string sdid = SyncedShelf("redownloader");
            SyncBook(1, 1001, sdid);
            CatalogueBook book = server.Catalogue.Book(1, 1001);
            CatalogueChapter chapter = book.Chapter(2);
            // With chapter 2 removed from the catalogue, the server can't serve the redownload, so
            // it must fail.
            book.Chapters.Remove(chapter);
            try
            {
                var download = new DownloadChapters(new System.Collections.Generic.List<Chapter> { DBService.BookChapter(1, 1001, 2) }, BOOK_FORMAT.TXT);
                bool? succeeded = null;
                // Records IsSuccess from the per-chapter event; it stays null if the event never
                // fires, and the assertion then fails.
                download.ChapterDownloadEnded += (s, a) => succeeded = ((ChapterDownloadResult)a.Result).IsSuccess;
                Run(download);
                Assert.False(succeeded);
            }
            finally
            {
                // Puts the chapter back at index 1 before any assertion can end the test.
                book.Chapters.Insert(1, chapter);
            }
            // The failed download left the copy from the earlier SyncBook readable.
            Assert.Equal(chapter.Text, Read(sdid, 1, 1001, 2));
        }

        [Fact]
        public void BuyingFailsOnLowBalanceThenAfterACreditTheChapterBecomesReadable()
        {
            string sdid = SyncedShelf("buyer");
            SyncBook(1, 1002, sdid);
            var query = (OrderResult)Run(new QueryAllChapters(sdid, 1, 1002)).Result;
            Order unpaid = (Order)query.SucceedInfo;
            // Chapter 12 is the only unpaid chapter of book 1002, priced 30.
            Assert.Equal(new[] { 12 }, unpaid.Chpaters.Select(c => c.ChapterId));
            Assert.Equal(30, unpaid.Price);

            var order = (OrderResult)Run(new OrderMultiChapters(sdid, 1, 1002, 12, 1, unpaid.BillingType)).Result;
            // The new account's balance is too low for 30, so the store refuses with
            // ORDER_BALANCE_LOW and the chapter stays locked.
            Assert.False(order.Succeed);
            Assert.Equal(ApiCode.ORDER_BALANCE_LOW, order.Code);
            Assert.Null(Read(sdid, 1, 1002, 12, -3));

            server.Credit(sdid, 50);
            order = (OrderResult)Run(new OrderMultiChapters(sdid, 1, 1002, 12, 1, unpaid.BillingType)).Result;
            Assert.True(order.Succeed);
            // After a credit of 50 and the purchase of 30, the balance is 50 - 30 = 20.
            Assert.Equal(20, server.User(sdid).Balance);
            using (var downloaded = new ManualResetEventSlim())
            {
                // OrderMultiChapterFinished downloads the bought chapter and signals through
                // ChapterEXDownloaded.
                var finished = new OrderMultiChapterFinished(1, 1002, 12, 1, new[] { 12 });
                finished.ChapterEXDownloaded = (s, a) => downloaded.Set();
                Run(finished);
                Assert.True(downloaded.Wait(20000));
            }
            // The local user row must show the same balance of 20 as the server.
            Assert.Equal(20, DBService.CurrentUser().Balance);
            // The download state is written asynchronously, so it is polled before the chapter is
            // read.
            Eventually(() => DBService.BookChapter(1, 1002, 12).DownloadStatus == 1);
            Assert.Equal(server.Catalogue.Book(1, 1002).Chapter(12).Text, Read(sdid, 1, 1002, 12));
        }

        [Fact]
        public void DeleteBookRemovesTheBookFromTheStoreShelfAndTheDatabase()
        {
            string sdid = SyncedShelf("deleter");
            // An online delete changes both sides at once: the server marks the shelf entry
            // deleted and the local row goes away.
            Assert.Equal(WorkStatus.SUCCESS, Run(new DeleteBook(1, 1001, sdid)).Status);
            Assert.True(server.User(sdid).OnShelf(1, 1001).Deleted);
            Assert.Null(DBService.UserUBook(sdid, 1, 1001));
        }

        [Fact]
        public void SignInGivesACouponThatGetCouponStoresAndASecondSignInThatDayIsAlreadyDone()
        {
            string sdid = Login("signer");
            var first = (SignInResult)Run(new SignIn()).Result;
            // State 1 marks the day's first sign-in; a second one the same day returns 2.
            Assert.Equal(1, first.State);
            Assert.Equal(WorkStatus.SUCCESS, Run(new GetCoupon(sdid)).Status);
            Coupon coupon = DBService.UserCoupons(sdid).Single();
            Assert.Equal(server.Catalogue.SignInCoupon.Amount, coupon.Amount);
            // The stored coupon's amount and start date must match the catalogue's sign-in coupon
            // and the sign-in result.
            Assert.Equal(first.StartDate, coupon.Validstartdate);
            Assert.Equal(2, ((SignInResult)Run(new SignIn()).Result).State);
        }

        [Fact]
        public void GetConfigAndGetAdReturnTheCatalogueResources()
        {
            // Runs without a login; the expected strings are the values the catalogue serves.
            var config = (Config)Run(new GetConfig()).Result;
            Assert.Equal("每日签到送50阅读券", config.CouponTipString);
            Assert.True(config.SignInTip.On);
            var ads = Run(new GetAd()).Result as System.Collections.Generic.ICollection<AdItemExt>;
            Assert.Equal(new[] { "新书《青石山下》连载中", "签到领券" }, ads.Select(a => a.Text));
            Assert.True(ads.All(a => a.IsShow));
        }

        [Fact]
        public void UpdateCheckReportsANewerCatalogueVersionAndNoneForAnEqualOne()
        {
            // The client compares against the running program's version, so the catalogue version
            // is built from it.
            Version current = Assembly.GetEntryAssembly().GetName().Version;
            string version = server.Catalogue.Client.Version;
            try
            {
                server.Catalogue.Client.Version = current.ToString();
                Assert.False(((GetClientVersionInfoResult)Run(new GetClientVersionInfo()).Result).isHasNewVersion);

                server.Catalogue.Client.Version = new Version(current.Major, current.Minor + 1, 0, 0).ToString();
                var result = (GetClientVersionInfoResult)Run(new GetClientVersionInfo()).Result;
                Assert.True(result.isHasNewVersion);
                using (var md5 = MD5.Create())
                {
                    byte[] package = new WebClient().DownloadData(result.downloadUrl);
                    // The package's MD5 as lowercase hex must equal the MD5 the update check
                    // reported.
                    Assert.Equal(result.MD5, string.Concat(md5.ComputeHash(package).Select(b => b.ToString("x2"))));
                }
            }
            finally
            {
                // Puts the catalogue version back so later tests see the original value.
                server.Catalogue.Client.Version = version;
            }
        }

        [Fact]
        public void FeedbackAndSuggestionReachTheStore()
        {
            Login("writer");
            Assert.Equal(WorkStatus.SUCCESS, Run(new AddFeedback("阅读页翻页太慢", null, null, null, "page=read")).Status);
            Assert.Equal(WorkStatus.SUCCESS, Run(new AddSuggest("希望增加夜间模式")).Status);
            // The server's feedback list is shared by every test, so only this session's SDID is
            // kept.
            var received = server.Feedback.Where(f => f.Sdid == ApiPoolData.Instance.SDID).ToList();
            // A suggestion has no data, so its entry ends with an empty field after the last
            // colon.
            Assert.Equal(new[] { "feedback:阅读页翻页太慢:page=read", "suggest:希望增加夜间模式:" },
                received.Select(f => f.Kind + ":" + f.Content + ":" + f.Data));
        }

        [Fact]
        public void NotificationSubscriptionsChangeOnTheStore()
        {
            string sdid = Login("subscriber");
            Assert.Equal(WorkStatus.SUCCESS, Run(new SubscibeNotifications("11_1001,1_1002", sdid)).Status);
            // An id inside a longer subscribed one is a book of its own.
            Assert.Equal(WorkStatus.SUCCESS, Run(new SubscibeNotifications("1_1001", sdid)).Status);
            // Sorted by ordinal, "11_1001" comes before "1_1001" because '1' ranks below '_'.
            Assert.Equal(new[] { "11_1001", "1_1001", "1_1002" }, server.User(sdid).Subscriptions.OrderBy(s => s, StringComparer.Ordinal));
            // Removing 1_1001 must leave 11_1001 subscribed.
            Assert.Equal(WorkStatus.SUCCESS, Run(new UnSubscribeNotifications("1_1001", sdid)).Status);
            Assert.Equal(new[] { "11_1001", "1_1002" }, server.User(sdid).Subscriptions.OrderBy(s => s, StringComparer.Ordinal));
        }
    }
}
