using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.ClientEngine;
using WebSocket4Net;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.Push
{
    /// <summary>
    /// The push channel: a WebSocket to the push server whose text frames go to PushService.
    /// A frame is one push message (JSON object) or a JSON array of them; a message may carry an
    /// integer "tag", and once the frame is handed on its largest tag is saved as the max tag
    /// sent on the next connect. Open, close and errors are only logged; there is no reconnect here.
    /// </summary>
    public class PushWebSocket
    {
        private readonly Uri uri;
        private readonly WebSocket webSocket;

        public PushWebSocket(Uri uri)
        {
            this.uri = uri;
            webSocket = new WebSocket(uri.AbsoluteUri);
            webSocket.Opened += OnOpened;
            webSocket.Closed += OnClosed;
            webSocket.Error += OnError;
            webSocket.MessageReceived += OnMessageReceived;
        }

        /// <summary>
        /// Starts connecting; returns at once.
        /// </summary>
        public void open()
        {
            webSocket.Open();
        }

        /// <summary>
        /// Closes the connection, or gives up connecting; safe in any state.
        /// </summary>
        public void close()
        {
            try
            {
                webSocket.Close();
            }
            catch (Exception e)
            {
                GlobalTrace.PushLog.Error("WebSocket--close failed:" + e.Message);
            }
        }

        private void OnOpened(object sender, EventArgs e)
        {
            GlobalTrace.PushLog.Info("WebSocket--opened:" + uri.GetLeftPart(UriPartial.Path));
        }

        private void OnClosed(object sender, EventArgs e)
        {
            GlobalTrace.PushLog.Info("WebSocket--closed");
        }

        private void OnError(object sender, ErrorEventArgs e)
        {
            GlobalTrace.PushLog.Error("WebSocket--error:" + (e.Exception != null ? e.Exception.Message : ""));
        }

        /// <summary>
        /// Runs on the socket's thread; a bad frame or a failing callback is logged, never thrown.
        /// </summary>
        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            GlobalTrace.PushLog.Info("WebSocket--message:" + e.Message);
            try
            {
                JToken frame = JToken.Parse(e.Message);
                IEnumerable<JToken> items = frame is JArray ? (IEnumerable<JToken>)frame : new JToken[] { frame };
                List<PushMessage> messages = new List<PushMessage>();
                int maxTag = 0;
                foreach (JToken item in items)
                {
                    JToken tag = item.Type == JTokenType.Object ? item["tag"] : null;
                    if (tag != null && tag.Type == JTokenType.Integer)
                    {
                        maxTag = Math.Max(maxTag, tag.Value<int>());
                    }
                    messages.Add(new PushMessage(item.ToString(Formatting.None)));
                }
                PushService.GetInstance().NotifyMessage(messages);
                if (maxTag > 0)
                {
                    PushService.GetInstance().SaveMaxTag(maxTag);
                }
            }
            catch (Exception ex)
            {
                GlobalTrace.PushLog.Error("WebSocket--message failed:" + ex.Message);
            }
        }
    }
}
