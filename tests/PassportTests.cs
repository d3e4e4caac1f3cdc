using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using ralsavo.woa.winrt;
using ralsavo.woa.winrt.Entity;
using ralsavo.woa.winrt.PwdLogin;
using ralsavo.woa.winrt.Request;
using Xunit;

namespace ZalnoVel.Tests
{
    /// <summary>
    /// In the store tests' collection: both point the SDK's static passport address.
    /// </summary>
    [Collection("store")]
    public class PassportTests
    {
        /// <summary>
        /// Starts a passport stand-in on a free loopback port, points the SDK at it and answers
        /// every request with status and the body chosen by path; the stored GUID is cleared and
        /// each request URL is recorded.
        /// </summary>
        private static HttpListener Serve(int status, string loginJson, List<Uri> seen)
        {
            // Port 0 picks a free port; the probe is stopped so HttpListener can take the same
            // number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    // GetContext throws once the listener is disposed at the end of the test's
                    // using block, which ends this thread.
                    try { ctx = listener.GetContext(); } catch { return; }
                    // Locked because the serving thread adds while the test thread reads the list
                    // afterwards.
                    lock (seen) { seen.Add(ctx.Request.Url); }
                    // The GUID returned for the config request is the one the login query must
                    // carry.
                    var body = ctx.Request.Url.AbsolutePath == "/woa/config/obtain.shtm"
                        ? JsonConvert.SerializeObject(new { Result = "succ", Guid = "guid-from-test" })
                        : loginJson;
                    var bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = "text/json; charset=utf-8";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            // With the prefix ending in "/", the SDK's paths begin with /woa/.
            SDKConfig.PassportUrl = url + "woa";
            // Clearing the stored GUID makes the SDK ask the config endpoint again, so each test
            // sees it fetched.
            ralsavo.woa.winrt.utils.StoreageUtil.SetIsoValue("WOA_CFG_KEY_GUID", null);
            OpenAPI.Init("testapp", "channelId", "productId", ralsavo.woa.Logger.LogLevel.NEVER);
            return listener;
        }

        [Fact]
        public void PwdLoginParsesTheServerReplyIntoTheEntity()
        {
            var seen = new List<Uri>();
            // ResultMsg packs key=value pairs separated by "^$^", which become SelravikID 123456,
            // SessionID "sess-1" and AuthenState 0.
            var reply = JsonConvert.SerializeObject(new { Result = "succ", ResultCode = "0", ResultMsg = "SelravikID=123456^$^SessionID=sess-1^$^AuthenState=0" });
            string code = null;
            PwdLoginResponseEntity res = null;
            ApiRequestError error = null;
            using (Serve(200, reply, seen))
            {
                // The asserts after the using block rely on PwdLogin having called back before it
                // returns.
                PwdLoginService.PwdLogin("reader", "secret", (c, m, r) => { code = c; res = r; }, e => error = e);
            }

            Assert.Null(error);
            Assert.Equal("0", code);
            Assert.Equal(0, res.AuthenState);
            Assert.Equal(123456L, res.SelravikID);
            Assert.Equal("sess-1", res.SessionID);
            Assert.Equal(0, res.RetValue);
            var login = seen.Find(u => u.AbsolutePath == "/woa/passport/login.shtm");
            Assert.Contains("RequestCode=201", login.Query);
            Assert.Contains("GUID=guid-from-test", login.Query);
            Assert.Contains("signature=", login.Query);
            // The requests name their content type by a member's description; a member with none
            // gives its own name.
            Assert.Equal("Monday", ralsavo.woa.winrt.utils.EnumConvert.ToDescription(DayOfWeek.Monday));
        }

        [Fact]
        public void HttpFailureReachesTheErrorCallback()
        {
            var seen = new List<Uri>();
            bool answered = false;
            ApiRequestError error = null;
            using (Serve(500, "{}", seen))
            {
                PwdLoginService.PwdLogin("reader", "secret", (c, m, r) => answered = true, e => error = e);
            }

            Assert.False(answered);
            // An HTTP failure is reported as error code -2 with this message, and the success
            // callback is not called.
            Assert.Equal(-2, error.ErrorCode);
            Assert.Equal("发生错误，请求异常", error.ErrorMsg);
            // The config request also gets status 500, so it fails and the login request is never
            // sent.
            Assert.Single(seen);
        }
    }
}
