/*
 * Runs the client's login works (ClientLogin, ClientLoginVerifyEKey, DeviceLogin,
 * DefaultUserLogin, AutoLogin, OffLineLogin, Logout), its statistics and its push against the
 * fixture's StoreServer, and checks both the client's side (ApiPoolData.Instance, DBService) and
 * the server's own state. PasswordLogin and Verify wire every callback of a work into an Answer,
 * so a test can read whichever result the login produced. StartAndLogin chains the steps in a
 * fixed order: DeviceLogin with empty arguments, DefaultUserLogin, the password login, then
 * BindSession's DeviceLogin with the session. The server and the client's static state are shared
 * by every test, so each test registers its own account or snapshots counts rather than assume a
 * clean start. Run and Eventually come from StoreJobsTests through the static using.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.DataCollect;
using ZalnoVel.BizService.Push;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Misc;
using ZalnoVelServer;
using static ZalnoVel.Tests.StoreJobsTests;

namespace ZalnoVel.Tests
{
    /// <summary>
    /// Account login as the login window runs it (ClientLogin, a second step, DeviceLogin with the
    /// session), the later starts and logout, statistics and push, against the store stand-in's
    /// passport, statistics receiver and push server.
    /// </summary>
    [Collection("store")]
    public class AccountTests
    {
        /// <summary>
        /// Taken from the fixture; xUnit gives every class in the "store" collection the same
        /// fixture instance, so accounts, bindings and statistics left by one test are still there
        /// for the next.
        /// </summary>
        private readonly StoreServer server;

        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor runs before every test.
        /// </summary>
        public AccountTests(StoreFixture fixture)
        {
            server = fixture.Server;
            fixture.PointClient();
        }

        /// <summary>
        /// What ClientLogin or ClientLoginVerifyEKey hands the login window's panels.
        /// </summary>
        internal class Answer
        {
            /// <summary>
            /// Each field stays null unless its callback fires, so which of Challenge, RandomNum or
            /// ECardPos is set shows which second step the server asked for.
            /// </summary>
            public string Code, Message, Session, Challenge, RandomNum;
            public string[] ECardPos;
        }

        /// <summary>
        /// CommonLogin.DoClickLogin's work.
        /// </summary>
        internal static Answer PasswordLogin(string account, string password)
        {
            var answer = new Answer();
            var work = new ClientLogin(account, password);
            work.woaCallback = (code, msg, session) => { answer.Code = code; answer.Message = msg; answer.Session = session; };
            // The error callback sets only Message, so a failed login leaves Code and Session
            // null, which the tests' NotEqual("0") and Null checks accept.
            work.woaErrorCallback = (code, msg) => answer.Message = msg;
            work.ekeyChallengeCallback = challenge => answer.Challenge = challenge;
            work.ekeyRandomCallback = random => answer.RandomNum = random;
            work.ecardCallback = positions => answer.ECardPos = positions;
            // Run's own result is ignored here; the outcome is read only from what the callbacks
            // stored.
            Run(work);
            return answer;
        }

        /// <summary>
        /// The second step panels' work.
        /// </summary>
        private static Answer Verify(ClientLoginVerifyEKey work)
        {
            var answer = new Answer();
            work.woaCallback = (code, msg, session) => { answer.Code = code; answer.Message = msg; answer.Session = session; };
            work.woaErrorCallback = (code, msg) => answer.Message = msg;
            Run(work);
            return answer;
        }

        /// <summary>
        /// CommonLogin.DoDeviceLogin: DeviceLogin with the session under the SDID ApiPoolData
        /// holds, then the user kept as the last login with auto login on.
        /// </summary>
        internal static string BindSession(string session)
        {
            // Falls back to the default user's SDID when ApiPoolData holds none.
            string sdid = string.IsNullOrEmpty(ApiPoolData.Instance.SDID) ? Constants.DefaultUserSdid : ApiPoolData.Instance.SDID;
            Assert.Equal(WorkStatus.SUCCESS, Run(new DeviceLogin(session, sdid)).Status);
            // Read after DeviceLogin has replaced ApiPoolData's SDID with the bound user's, so the
            // saved last login user is that user, not the one passed in.
            DBService.SaveLastLoginUser(ApiPoolData.Instance.SDID);
            DBService.SetAutoLoginStatus(true);
            return ApiPoolData.Instance.SDID;
        }

        /// <summary>
        /// The program's start as the default user, then a password login with no second step.
        /// </summary>
        internal static string StartAndLogin(string account, string password)
        {
            // DeviceLogin with an empty session and SDID is the program's start before any user is
            // chosen.
            Assert.True(new DeviceLogin("", "").Execute());
            Assert.True(new DefaultUserLogin().Execute());
            Answer answer = PasswordLogin(account, password);
            Assert.Equal("0", answer.Code);
            return BindSession(answer.Session);
        }

        [Fact]
        public void PasswordLoginBindsTheAccountAndAWrongPasswordEndsInThePassportsMessage()
        {
            Assert.True(new DeviceLogin("", "").Execute());
            Answer wrong = PasswordLogin("reader", "qingshi");
            Assert.NotEqual("0", wrong.Code);
            Assert.Equal("帐号或密码错误", wrong.Message);
            Assert.Null(wrong.Session);

            string sdid = StartAndLogin("reader", "qingshi2024");
            Assert.Equal("310001", sdid);
            Assert.Equal(sdid, server.BoundUser(ApiPoolData.Instance.SN));
            Assert.True(DBService.FetchUserBySDID(sdid).IsBinded);
            // Select keeps the shelf list's order, so this checks the order of the entries as well
            // as which books are there.
            Assert.Equal(new[] { 1001, 1002, 2003 }, server.User(sdid).Shelf.Select(e => e.Bookid));
        }

        [Fact]
        public void ASecondStepAsksForItsCodeAndOnlyTheRightAnswerLogsIn()
        {
            Assert.True(new DeviceLogin("", "").Execute());
            Assert.True(new DefaultUserLogin().Execute());
            Dictionary<string, CatalogueAccount> accounts = server.Catalogue.Accounts.ToDictionary(a => a.Account);

            string key = accounts["keyholder"].Key;
            string challenge = PasswordLogin("keyholder", "haishang30").Challenge;
            // Adds one to the right six-digit answer and wraps it within six digits, so it always
            // differs from the right one: "123456" becomes "123457", and "999999" becomes
            // "000000".
            string wrongCode = ((int.Parse(StoreServer.EKeyAnswer(key, challenge)) + 1) % 1000000).ToString("D6");
            Answer wrong = Verify(new ClientLoginVerifyEKey("keyholder", wrongCode, ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.DEVICE));
            Assert.NotEqual("0", wrong.Code);
            Assert.Equal("密宝验证码错误", wrong.Message);
            Assert.Null(wrong.Session);
            // Logs in again so the right answer is computed from the challenge now issued, not
            // from the earlier one.
            challenge = PasswordLogin("keyholder", "haishang30").Challenge;
            Answer right = Verify(new ClientLoginVerifyEKey("keyholder", StoreServer.EKeyAnswer(key, challenge), ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.DEVICE));
            Assert.Equal("0", right.Code);
            Assert.Equal("310002", BindSession(right.Session));

            // Each login starts from the default user, as the login window does.
            Assert.True(new DefaultUserLogin().Execute());
            Dictionary<string, string> card = accounts["randomkey"].Card;
            string positions = PasswordLogin("randomkey", "dukou-22").RandomNum;
            Assert.Equal(4, positions.Length);
            // RandomNum holds one character per position; each character is looked up in the card
            // as a one-character key, and the answers are joined in the positions' order.
            right = Verify(new ClientLoginVerifyEKey("randomkey", string.Concat(positions.Select(p => card[p.ToString()])), ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.COMMENT));
            Assert.Equal("310003", BindSession(right.Session));

            Assert.True(new DefaultUserLogin().Execute());
            card = accounts["cardholder"].Card;
            string[] cells = PasswordLogin("cardholder", "shuyuan#3").ECardPos;
            Assert.Equal(3, cells.Length);
            wrong = Verify(new ClientLoginVerifyEKey("cardholder", cells.Select(c => "00").ToArray(), ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.SafeCard));
            Assert.Equal("安全卡密码错误", wrong.Message);
            // Asks for the cells again so the answers match the latest request.
            cells = PasswordLogin("cardholder", "shuyuan#3").ECardPos;
            right = Verify(new ClientLoginVerifyEKey("cardholder", cells.Select(c => card[c]).ToArray(), ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.SafeCard));
            Assert.Equal("310004", BindSession(right.Session));
            Assert.Equal("310004", server.BoundUser(ApiPoolData.Instance.SN));
        }

        [Fact]
        public void TheFirstLoginTakesTheDefaultShelfAndLaterStartsLogInAutomaticallyOrOffline()
        {
            // A fresh account makes this the first login for this SDID, which is what carries the
            // default user's shelf over.
            server.Register("returning", "pw-returning");
            DBService.AddOrUpdateUserBooks(Constants.DefaultUserSdid, new[] { new Book { RpId = 9, BookId = 9001, BookName = "默认书架上的书" } });
            string sdid;
            try
            {
                sdid = StartAndLogin("returning", "pw-returning");
            }
            finally
            {
                // Removes the book from the default user's shelf even when the login asserts fail,
                // so other tests do not find it there.
                DBService.RemoveUserBook(Constants.DefaultUserSdid, 9, 9001);
            }
            // The book put on the default user's shelf before the login is now on the new user's
            // shelf.
            Assert.NotNull(DBService.UserUBook(sdid, 9, 9001));
            Assert.False(DBService.FetchUserBySDID(sdid).IsFirstLogin);

            // A later start holds no certificate in memory until it loads the stored one.
            Qualarel.Api.BaseRequest.Context = new Qualarel.Api.QualarelContext();
            ApiPoolData.Instance.SN = ApiPoolData.Instance.SDID = null;
            Assert.Equal(WorkStatus.FAILURE, Run(new AutoLogin()).Status);
            Assert.True(new DeviceRegist().Execute());
            // Succeeds only because BindSession turned auto login on and saved this user as the
            // last login.
            Assert.Equal(WorkStatus.SUCCESS, Run(new AutoLogin()).Status);
            Assert.Equal(sdid, ApiPoolData.Instance.SDID);

            Assert.Equal(WorkStatus.SUCCESS, Run(new GetUserInfo()).Status);
            Assert.True(new DefaultUserLogin().Execute());
            // OffLineLogin goes back from the default user to the saved last login user without
            // the server, using the nickname GetUserInfo stored.
            Assert.Equal(WorkStatus.SUCCESS, Run(new OffLineLogin()).Status);
            Assert.Equal(sdid, ApiPoolData.Instance.SDID);
            Assert.Equal("读者" + sdid, ApiPoolData.Instance.NickName);
        }

        [Fact]
        public void LogoutUnbindsTheDeviceAndTheDefaultUserTakesOver()
        {
            server.Register("leaving", "pw-leaving");
            string sdid = StartAndLogin("leaving", "pw-leaving");
            // Logout must undo both halves of BindSession: the server's binding and the local
            // IsBinded flag and auto-login switch.
            Assert.Equal(WorkStatus.SUCCESS, Run(new Logout(sdid)).Status);
            Assert.Null(server.BoundUser(ApiPoolData.Instance.SN));
            Assert.False(DBService.FetchUserBySDID(sdid).IsBinded);
            Assert.False(DBService.GetAutoLoginStatus());
            // With auto login off, the next start cannot log in by itself.
            Assert.Equal(WorkStatus.FAILURE, Run(new AutoLogin()).Status);
            Assert.True(new DefaultUserLogin().Execute());
            Assert.Equal(Constants.DefaultUserSdid, ApiPoolData.Instance.SDID);
        }

        [Fact]
        public void StatisticsReachTheReceiverAndStoredReportsAreUploadedThenDeleted()
        {
            server.Register("counted", "pw-counted");
            string sdid = StartAndLogin("counted", "pw-counted");
            // The shared server's Statistics list grows across tests, so only the reports after
            // this count belong to this test.
            int before = server.Statistics.Count;
            Assert.Equal(WorkStatus.SUCCESS, Run(new ClientInfoUpload()).Status);
            Assert.Equal(WorkStatus.SUCCESS, Run(new ClientConnectRegister()).Status);
            List<StatReport> reports = server.Statistics.Skip(before).ToList();
            // ClientInfoUpload sends report 22 and ClientConnectRegister sends report 16, and they
            // arrive in that order.
            Assert.Equal(new[] { 22, 16 }, reports.Select(r => r.StId));
            Assert.Equal(ApiPoolData.Channel, reports[0].Fields["channel"]);
            Assert.Equal(sdid, reports[1].Fields["user_id"]);
            Assert.Equal("0", reports[1].Fields["end_time"]);

            // These two reports are only stored locally until UploadOfflineData sends them.
            DataCollectSDK.Instance.ReportUserlogin(sdid, "DEVICE", true, "code:0;msg:成功");
            DataCollectSDK.Instance.ReportReadSetting(sdid, "font_size", "18");
            DataCollectSDK.Instance.UploadOfflineData();
            // Uploading deletes the stored logs from the local database.
            Assert.Empty(DBService.GetLogs());
            List<string> collected = server.Collected.ToList();
            // UtilDataCollection stores each entry as "action:remark", so the entry starts with
            // the action's name and its remark carries the report's JSON fields.
            Assert.Contains(collected, c => c.StartsWith("LOGIN:") && c.Contains("\"login_type\":\"DEVICE\"") && c.Contains(sdid));
            Assert.Contains(collected, c => c.StartsWith("READ_SETTING:") && c.Contains("\"font_size\""));
        }

        [Fact]
        public void PushDeliversTheSignInCouponToTheRegisteredCallback()
        {
            var received = new List<PushMessage>();
            // The callback runs outside the test's own flow, so the list is locked on every write
            // and read.
            PushService.GetInstance().AddCallback(PushMessage.PushType.COUPON, m => { lock (received) { received.Add(m); } });
            server.Register("pushed", "pw-pushed");
            string sdid = StartAndLogin("pushed", "pw-pushed");
            // State 1 means the day's first sign-in with a coupon given; the account is new, so it
            // has not signed in before.
            Assert.Equal(1, ((SignInResult)Run(new SignIn()).Result).State);

            // The push arrives asynchronously, so the test polls rather than reading the list at
            // once.
            Eventually(() => { lock (received) { return received.Any(m => m.sdid == sdid); } });
            PushMessage coupon;
            lock (received)
            {
                coupon = received.Single(m => m.sdid == sdid);
            }
            // The title and extend match the description and coupon code that UserSignIn passes to
            // Push.
            Assert.Equal(server.Catalogue.SignInCoupon.Desc, coupon.title);
            Assert.Equal(server.User(sdid).Coupons.Single().couponCode, coupon.extend);
            Eventually(() => DBService.GetBMaxTag() > 0);

            // The next login tells of the new coupon once.
            Assert.Equal(WorkStatus.SUCCESS, Run(new AutoLogin()).Status);
            // The server counts in CouponsTold how many coupons a login reply has already told of,
            // so the first login after the sign-in reports one new coupon.
            Assert.Equal(1, ApiPoolData.Instance.NewCouponCount);
            Assert.Equal(WorkStatus.SUCCESS, Run(new AutoLogin()).Status);
            // The coupon was reported by the previous login, so this login reports no new coupons.
            Assert.Equal(0, ApiPoolData.Instance.NewCouponCount);
        }
    }
}
