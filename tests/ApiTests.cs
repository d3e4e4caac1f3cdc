/*
 * Checks the request path end to end. A request's parameter string must carry its method, the pool
 * token and a signature. A framed binary reply, served once by a local HTTP listener, must then be
 * decoded into that request's response, which pins the wire layout FillResponse reads.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ProtoBuf;
using Qualarel.Api;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;
using Xunit;
using ZalnoVel.Common.Datas;

namespace ZalnoVel.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, so the shared token and server URL are
    /// not changed under this test.
    /// </summary>
    [Collection("store")]
    public class ApiTests
    {
        [Fact]
        public void RequestIsSignedAndAFramedReplyFillsItsEntity()
        {
            ApiPoolData.Instance.SetToken("token-1");
            string parameters = BaseRequest.Context.GetParameterString(new Util_CheckAppUpdate("pc", "1.0"));
            Assert.Contains("method=util.checkappupdate", parameters);
            Assert.Contains("token=token-1", parameters);
            Assert.Matches("(^|&)sig=[^&]+", parameters);

            var payload = new MemoryStream();
            Serializer.Serialize(payload, new Api_VersionInfo { appId = "pc", version = "2.0" });
            var head = new MemoryStream();
            var reply = new Api_CallResponse { systime = 1234 };
            // Start 0 and the payload's length point at the payload bytes written straight after
            // the header.
            reply.response.Add(new Api_CallStatus { code = 0, message = "", start = 0, length = (int)payload.Length });
            Serializer.Serialize(head, reply);
            var frame = new MemoryStream();
            // The 4-byte length prefix counts itself plus the header (header length + 4), then
            // come the header and the payload.
            frame.Write(BitConverter.GetBytes((int)head.Length + 4), 0, 4);
            head.WriteTo(frame);
            payload.WriteTo(frame);

            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            // Binding port 0 lets the OS choose a free port, which is released again so
            // HttpListener can take it.
            string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    context.Response.OutputStream.Write(frame.ToArray(), 0, (int)frame.Length);
                    context.Response.Close();
                });
                QualarelContext.ServerUrl = url + "s.api";
                var request = new Util_CheckAppUpdate("pc", "1.0");
                // FillResponse returns the header's systime, 1234 here.
                Assert.Equal(1234, BaseRequest.Context.FillResponse(request));
                Assert.Equal("2.0", request.GetResponse().version);
            }
        }
    }
}
