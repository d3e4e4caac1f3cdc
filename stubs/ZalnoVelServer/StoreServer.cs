/*
 * ZalnoVelServer - a stand-in for the book store's API server, written for this project from the
 * requests the client (QualarelApi) sends and the entities it reads. It answers the methods
 * the program's works call, serves the chapter packages and covers it hands out addresses for,
 * reads what it sells from store/catalogue.json and keeps each user's state in memory.
 *
 * Wire format: the client posts a form to /s.api (method, format, token, sig and the request's
 * own fields). The reply is a little-endian int32 N (counting itself), N-4 bytes of a protobuf
 * Api_CallResponse (systime in seconds, one Api_CallStatus), then the status's payload at offset
 * N + start, length bytes. Billing (order.*, the balance) answers unpaid: only Credit pays in.
 *
 * The same server is the passport (PassportMethods.cs, under /woa) whose sessions device.bind
 * takes, the statistics receiver (StatisticsReceiver.cs, /data/receive) and, on the next port,
 * the push server (PushServer.cs), which sends what this state produces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using ProtoBuf;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;

namespace ZalnoVelServer
{
    /// <summary>
    /// The store API stand-in: new StoreServer(port or 0 for a free one, catalogue path).Start().
    /// </summary>
    public partial class StoreServer : IDisposable
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly Regex CoverPath = new Regex(@"^(?:/covers)?/(\d+)/(\d{4})/(\d{3})/cover\.jpg$");

        private static readonly Regex PackagePath = new Regex(@"^/snb/(\d+)/(\d+)/(\d+)\.snb$");

        private readonly object sync = new object();
        private readonly Dictionary<string, Method> methods;
        private readonly Dictionary<string, DeviceState> devices = new Dictionary<string, DeviceState>();
        private readonly Dictionary<string, TokenState> tokens = new Dictionary<string, TokenState>();
        private readonly Dictionary<string, UserState> users = new Dictionary<string, UserState>();
        private readonly List<Feedback> feedback = new List<Feedback>();
        private readonly List<string> collected = new List<string>();
        private readonly byte[] keySecret = new byte[32];
        private readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        private TimeSpan clockOffset;
        private HttpListener listener;

        public StoreServer(int port, string cataloguePath = null)
        {
            pushPort = port == 0 ? 0 : port + 1;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/";
            Catalogue = Catalogue.Load(cataloguePath
                ?? Path.Combine(Path.GetDirectoryName(typeof(StoreServer).Assembly.Location), "store", "catalogue.json"));
            random.GetBytes(keySecret);
            methods = Methods();
        }

        /// <summary>
        /// The server's root, e.g. http://127.0.0.1:8090/.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// What the client's "ApiUrl" setting takes.
        /// </summary>
        public string ApiUrl
        {
            get { return Url + "s.api"; }
        }

        /// <summary>
        /// What the client's "CoverUrl" setting takes: a format of rpid, bookid / 1000 and
        /// bookid % 1000; covers are served at that path, with or without "covers/".
        /// </summary>
        public string CoverUrl
        {
            get { return Url + "covers/{0}/{1:D4}/{2:D3}/cover.jpg"; }
        }

        public Catalogue Catalogue { get; private set; }

        /// <summary>
        /// Feedback and suggestions received, oldest first.
        /// </summary>
        public IList<Feedback> Feedback
        {
            get { lock (sync) { return feedback.ToList(); } }
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "store" }.Start();
            StartPush();
        }

        public void Dispose()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
                pushListener.Stop();
            }
        }

        /// <summary>
        /// Pays money into a user's balance, as a deposit made elsewhere would.
        /// </summary>
        public void Credit(string sdid, int amount)
        {
            lock (sync)
            {
                users[sdid].Balance += amount;
            }
        }

        /// <summary>
        /// Moves the server's clock on, e.g. past the tokens' lifetime or into the next day.
        /// </summary>
        public void AdvanceClock(TimeSpan span)
        {
            lock (sync)
            {
                clockOffset += span;
            }
        }

        /// <summary>
        /// A user's state, or null; read it while no call is running.
        /// </summary>
        public UserState User(string sdid)
        {
            lock (sync)
            {
                UserState user;
                return users.TryGetValue(sdid ?? "", out user) ? user : null;
            }
        }

        /// <summary>
        /// The data collection reports received (util.datacollection), as "action:remark".
        /// </summary>
        public IList<string> Collected
        {
            get { lock (sync) { return collected.ToList(); } }
        }

        /// <summary>
        /// The sdid a device (by serial number) is bound to, or null.
        /// </summary>
        public string BoundUser(string sn)
        {
            lock (sync)
            {
                DeviceState device;
                return devices.TryGetValue(sn ?? "", out device) ? device.BoundSdid : null;
            }
        }

        private DateTime Now
        {
            get { return DateTime.Now + clockOffset; }
        }

        private long Seconds
        {
            get { return (long)(DateTime.UtcNow + clockOffset - Epoch).TotalSeconds; }
        }

        private void Listen()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                byte[] body;
                string type = "application/octet-stream";
                if (context.Request.HttpMethod == "POST" && path == "/s.api")
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = Api(ParseForm(reader.ReadToEnd()));
                    }
                }
                else if (path.StartsWith("/woa/"))
                {
                    object reply;
                    lock (sync)
                    {
                        reply = Passport(path, context.Request.QueryString);
                    }
                    body = reply == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
                    type = "text/json; charset=utf-8";
                }
                else if (path == "/data/receive")
                {
                    body = ReceiveStatistics(context.Request.QueryString);
                }
                else
                {
                    body = FileAt(path);
                }
                if (body == null)
                {
                    context.Response.StatusCode = 404;
                    body = new byte[0];
                }
                context.Response.ContentType = type;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                form[WebUtility.UrlDecode(name)] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        /// <summary>
        /// Runs one API call and frames its status and payload.
        /// </summary>
        private byte[] Api(Dictionary<string, string> form)
        {
            int code = ApiCode.SUCCESS;
            string message = "";
            byte[] payload = null;
            long systime;
            lock (sync)
            {
                systime = Seconds;
                try
                {
                    string name;
                    Method method;
                    if (!form.TryGetValue("method", out name) || !methods.TryGetValue(name, out method))
                    {
                        throw new ApiError(ApiCode.UNKNOWN_METHOD, "unknown method");
                    }
                    var call = new Call(form);
                    Authorize(call, method.Level);
                    object reply = method.Handler(call);
                    if (reply != null)
                    {
                        var ms = new MemoryStream();
                        Serializer.NonGeneric.Serialize(ms, reply);
                        payload = ms.ToArray();
                    }
                }
                catch (ApiError e)
                {
                    code = e.Code;
                    message = e.Message;
                }
            }
            var head = new Api_CallResponse { systime = systime };
            head.response.Add(new Api_CallStatus { code = code, message = message, start = 0, length = payload == null ? 0 : payload.Length });
            var headBytes = new MemoryStream();
            Serializer.Serialize(headBytes, head);
            var frame = new MemoryStream();
            frame.Write(BitConverter.GetBytes((int)headBytes.Length + 4), 0, 4);
            headBytes.WriteTo(frame);
            if (payload != null)
            {
                frame.Write(payload, 0, payload.Length);
            }
            return frame.ToArray();
        }

        /// <summary>
        /// Level 0 needs nothing, 1 a live token, 2 a live token of a signed-in user.
        /// </summary>
        private void Authorize(Call call, int level)
        {
            TokenState token = null;
            string value = call.Optional("token");
            if (value != null)
            {
                tokens.TryGetValue(value, out token);
            }
            if (level > 0 && token == null)
            {
                throw new ApiError(ApiCode.INVALID_TOKEN, "invalid token");
            }
            if (token != null && token.Expire <= Seconds)
            {
                if (level > 0)
                {
                    throw new ApiError(ApiCode.TOKEN_TIMEOUT, "token timeout");
                }
                token = null;
            }
            if (token != null)
            {
                call.Device = devices[token.Sn];
                call.User = token.Sdid == null ? null : users[token.Sdid];
            }
            if (level > 1 && call.User == null)
            {
                throw new ApiError(ApiCode.UNKNOWN_USER, "sign in first");
            }
        }

        /// <summary>
        /// A chapter package, a cover or the client's installer; null when there is none.
        /// </summary>
        private byte[] FileAt(string path)
        {
            lock (sync)
            {
                Match m = PackagePath.Match(path);
                if (m.Success)
                {
                    CatalogueBook book = Catalogue.Book(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
                    CatalogueChapter chapter = book == null ? null : book.Chapter(int.Parse(m.Groups[3].Value));
                    return chapter == null ? null : Package(book, chapter);
                }
                m = CoverPath.Match(path);
                if (m.Success)
                {
                    CatalogueBook book = Catalogue.Book(int.Parse(m.Groups[1].Value),
                        int.Parse(m.Groups[2].Value) * 1000 + int.Parse(m.Groups[3].Value));
                    return book == null || book.Cover == null ? null : File.ReadAllBytes(Path.Combine(Catalogue.Folder, book.Cover));
                }
                CatalogueClient client = Catalogue.Client;
                if (client != null && path == "/client/" + Path.GetFileName(client.Package))
                {
                    return File.ReadAllBytes(Path.Combine(Catalogue.Folder, client.Package));
                }
                return null;
            }
        }

        private string NewId()
        {
            var bytes = new byte[16];
            random.GetBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// Lowercase hex, as the client writes a hash.
        /// </summary>
        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Starts the stand-in on the port given, 8090 by default, until the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new StoreServer(args.Length > 0 ? int.Parse(args[0]) : 8090, args.Length > 1 ? args[1] : null);
            server.Start();
            Console.WriteLine("Store stand-in at " + server.ApiUrl + ", covers at " + server.CoverUrl);
            Console.WriteLine("Passport at " + server.PassportUrl + ", statistics at " + server.StatUrl + ", push at " + server.PushUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// An API method: the level it needs (see Authorize) and what answers it.
        /// </summary>
        private class Method
        {
            public readonly int Level;
            public readonly Func<Call, object> Handler;

            public Method(int level, Func<Call, object> handler)
            {
                Level = level;
                Handler = handler;
            }
        }

        /// <summary>
        /// One call's fields and who made it.
        /// </summary>
        private class Call
        {
            private readonly Dictionary<string, string> form;

            public Call(Dictionary<string, string> form)
            {
                this.form = form;
            }

            public DeviceState Device;
            public UserState User;

            public string Optional(string name)
            {
                string value;
                return form.TryGetValue(name, out value) && value.Length > 0 ? value : null;
            }

            public string Get(string name)
            {
                string value = Optional(name);
                if (value == null)
                {
                    throw new ApiError(ApiCode.PARAMETER_ERROR, name + " missing");
                }
                return value;
            }

            public int Int(string name, int fallback)
            {
                string value = Optional(name);
                int number;
                if (value != null && !int.TryParse(value, out number))
                {
                    throw new ApiError(ApiCode.PARAMETER_ERROR, name + " is not a number");
                }
                return value == null ? fallback : int.Parse(value);
            }

            /// <summary>
            /// A comma list, empty when absent.
            /// </summary>
            public string[] List(string name)
            {
                string value = Optional(name);
                return value == null ? new string[0] : value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
