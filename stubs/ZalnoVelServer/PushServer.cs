/*
 * The push server stand-in, part of ZalnoVelServer, written for this project from what
 * PushService and PushWebSocket (ZalnoVelBizService) do: the client opens
 * ws://host:port/websocket?text=..&bmsg=<largest tag it has>&token=<its store token>&... The
 * WebSocket handshake (RFC 6455) is answered over a TcpListener, as Mono's HttpListener cannot
 * accept WebSockets. Each message the store's state produces (a sign-in coupon, a new chapter of
 * a book on a user's shelf or subscribed to, a config change) takes the next tag and is kept; a
 * connection gets those addressed to its token's user, or to everyone, with a tag above bmsg as
 * one JSON array text frame, then each new one as it happens. A message is a JSON object: type
 * (4 coupon, 5 chapter update, 6 config), title, content, extend, sdid and tag.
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
using Newtonsoft.Json.Linq;

namespace ZalnoVelServer
{
    public partial class StoreServer
    {
        private readonly List<JObject> pushed = new List<JObject>();
        private readonly List<PushConnection> connections = new List<PushConnection>();
        private readonly int pushPort;
        private TcpListener pushListener;

        /// <summary>
        /// What the client's "PushUrl" setting takes, once started.
        /// </summary>
        public string PushUrl
        {
            get { return "ws://127.0.0.1:" + ((IPEndPoint)pushListener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Adds a chapter to a book, as the store's editors would; users with the book on their
        /// shelf or subscribed to it are told.
        /// </summary>
        public void AddChapter(int rpid, int bookid, CatalogueChapter chapter)
        {
            lock (sync)
            {
                CatalogueBook book = Catalogue.Book(rpid, bookid);
                book.Chapters.Add(chapter);
                book.Updated = Now.ToString("yyyy-MM-dd HH:mm:ss");
                foreach (UserState user in users.Values)
                {
                    ShelfEntry entry = user.OnShelf(rpid, bookid);
                    if (user.Subscriptions.Contains(book.Key) || (entry != null && !entry.Deleted))
                    {
                        Push(user.Sdid, 5, book.Name, chapter.Name, rpid + "|" + bookid + "|" + chapter.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Changes a client setting for everyone (e.g. "enable_data_collection", "on").
        /// </summary>
        public void SetClientConfig(string key, string value)
        {
            lock (sync)
            {
                Push(null, 6, "config", "", JsonConvert.SerializeObject(new[] { new { key, value } }));
            }
        }

        /// <summary>
        /// Keeps a message for the user (null: everyone) and sends it to their open connections;
        /// called holding sync.
        /// </summary>
        private void Push(string sdid, int type, string title, string content, string extend)
        {
            var message = new JObject { { "type", type }, { "title", title }, { "content", content }, { "extend", extend }, { "sdid", sdid }, { "tag", pushed.Count + 1 } };
            pushed.Add(message);
            foreach (PushConnection connection in connections.Where(c => sdid == null || c.Sdid == sdid))
            {
                connection.Send(message.ToString(Formatting.None));
            }
        }

        private void StartPush()
        {
            pushListener = new TcpListener(IPAddress.Loopback, pushPort);
            pushListener.Start();
            TcpListener current = pushListener;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = current.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    new Thread(() => ServePush(client)) { IsBackground = true, Name = "push client" }.Start();
                }
            }) { IsBackground = true, Name = "push" }.Start();
        }

        /// <summary>
        /// Answers the handshake for a known token, sends what is waiting, then reads the client's
        /// frames until it closes (a ping gets a pong).
        /// </summary>
        private void ServePush(TcpClient client)
        {
            PushConnection connection = null;
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        int b = stream.ReadByte();
                        if (b < 0)
                        {
                            return;
                        }
                        head.Append((char)b);
                    }
                    Match target = Regex.Match(head.ToString(), @"^GET /websocket\?(\S*) HTTP/1\.1");
                    Match key = Regex.Match(head.ToString(), @"\r\nSec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase);
                    Dictionary<string, string> query = ParseForm(target.Groups[1].Value);
                    string token;
                    lock (sync)
                    {
                        TokenState state;
                        if (!target.Success || !key.Success || !query.TryGetValue("token", out token) || !tokens.TryGetValue(token, out state))
                        {
                            byte[] refused = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\n\r\n");
                            stream.Write(refused, 0, refused.Length);
                            return;
                        }
                        string accept;
                        using (SHA1 sha1 = SHA1.Create())
                        {
                            accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key.Groups[1].Value + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                        }
                        byte[] upgrade = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                        stream.Write(upgrade, 0, upgrade.Length);
                        connection = new PushConnection { Stream = stream, Sdid = state.Sdid };
                        string bmsg;
                        long since = query.TryGetValue("bmsg", out bmsg) ? long.Parse(bmsg) : 0;
                        List<JObject> waiting = pushed.Where(m => (long)m["tag"] > since && ((string)m["sdid"] == null || (string)m["sdid"] == state.Sdid)).ToList();
                        if (waiting.Count > 0)
                        {
                            connection.Send(new JArray(waiting).ToString(Formatting.None));
                        }
                        connections.Add(connection);
                    }
                    while (true)
                    {
                        byte[] frame = Read(stream, 2);
                        long length = frame[1] & 0x7f;
                        if (length >= 126)
                        {
                            byte[] extended = Read(stream, length == 126 ? 2 : 8);
                            length = extended.Aggregate(0L, (n, b) => n << 8 | b);
                        }
                        byte[] mask = (frame[1] & 0x80) != 0 ? Read(stream, 4) : new byte[4];
                        byte[] payload = Read(stream, (int)length);
                        for (int i = 0; i < payload.Length; i++)
                        {
                            payload[i] ^= mask[i % 4];
                        }
                        int opcode = frame[0] & 0x0f;
                        if (opcode == 8)
                        {
                            connection.Send(payload, 8);
                            return;
                        }
                        if (opcode == 9)
                        {
                            connection.Send(payload, 10);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    lock (sync)
                    {
                        connections.Remove(connection);
                    }
                }
            }
        }

        private static byte[] Read(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int done = 0, n; done < count; done += n)
            {
                if ((n = stream.Read(buffer, done, count - done)) <= 0)
                {
                    throw new IOException("closed");
                }
            }
            return buffer;
        }

        /// <summary>
        /// An open push connection and the user its token was for (null: the device alone).
        /// </summary>
        private class PushConnection
        {
            public Stream Stream;
            public string Sdid;

            public void Send(string text)
            {
                Send(Encoding.UTF8.GetBytes(text), 1);
            }

            /// <summary>
            /// One unmasked frame; a connection that is gone is left to its reader to drop.
            /// </summary>
            public void Send(byte[] payload, int opcode)
            {
                var frame = new MemoryStream();
                frame.WriteByte((byte)(0x80 | opcode));
                if (payload.Length < 126)
                {
                    frame.WriteByte((byte)payload.Length);
                }
                else
                {
                    frame.WriteByte(126);
                    frame.WriteByte((byte)(payload.Length >> 8));
                    frame.WriteByte((byte)payload.Length);
                }
                frame.Write(payload, 0, payload.Length);
                lock (this)
                {
                    try
                    {
                        frame.WriteTo(Stream);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
