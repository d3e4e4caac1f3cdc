/*
 * Keeps one shared push connection and routes incoming push messages to callbacks registered per
 * message type. StartPushService reads the last stored tag and the session values, closes any
 * socket already open, and opens a new one whose query string carries them. NotifyMessage then
 * looks up each message's type in the callback table. Callbacks must be added before messages
 * arrive, because a message whose type has no entry is dropped.
 */
using System;
using System.Collections.Generic;
using SuperSocket.ClientEngine;
using WebSocket4Net;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZalnoVel.BizService.DataBase;

namespace ZalnoVel.BizService.Push
{
    public class PushService
    {
        /// <summary>
        /// Created once when the class loads; the constructor is private, so GetInstance is the
        /// only way to reach it.
        /// </summary>
        private static PushService pushInstance = new PushService();

        /// <summary>
        /// appSettings "PushUrl": the push server's address, before "/websocket".
        /// </summary>
        public static string PushUrl = System.Configuration.ConfigurationManager.AppSettings["PushUrl"] ?? "wss://push.example:443";

        private PushService()
        {
        }

        public static PushService GetInstance()
        {
            return pushInstance;
        }

        public void ClosePushService()
        {
            if (mWebSocket != null)
            {
                mWebSocket.close();
            }
        }

        private PushWebSocket mWebSocket;
        /// <summary>
        /// Sent as zero in the connect query, and nothing here changes it.
        /// </summary>
        private int text = 0;

        public bool StartPushService()
        {
            try
            {
                int bmaxTag = DBService.GetBMaxTag();
                string token = ApiPoolData.Instance.Token;
                string version = ApiPoolData.Version;
                string channel = ApiPoolData.Channel;
                // Closing the previous socket first leaves at most one connection per instance.
                if (mWebSocket != null)
                {
                    mWebSocket.close();
                    mWebSocket = null;
                }
                Uri uri = new Uri(PushUrl + "/websocket?" + "text=" + text + "&bmsg=" + bmaxTag + "&token=" + token + "&version=" + version + "&channel=" + channel);

                mWebSocket = new PushWebSocket(uri);
                mWebSocket.open();

                return true;
            }
            catch(Exception e)
            {
                // Any failure, from the database read to the socket open, is logged and reported
                // as false rather than thrown.
                GlobalTrace.CommonLog.Error(e);
                return false;
            }
        }

        public delegate void PushServiceCallback(PushMessage pushmessage);

        IDictionary<PushMessage.PushType, PushServiceCallback> callBackDict = new Dictionary<PushMessage.PushType, PushServiceCallback>();

        public void NotifyMessage(IList<PushMessage> messages)
        {
            foreach (PushMessage message in messages)
            {
                // The numeric type is cast straight to the enum, so a value with no registered
                // callback is skipped.
                var pushType = (PushMessage.PushType)message.type;
                PushServiceCallback callback = null;
                if (callBackDict.TryGetValue(pushType, out callback))
                {
                    callback(message);
                }
            }
        }

        public void SaveMaxTag(int bmaxTag)
        {
            DBService.SaveBMaxTag(bmaxTag);
        }

        public void AddCallback(PushMessage.PushType msgType, PushServiceCallback callback)
        {
            PushServiceCallback currentCallback = null;
            if (callBackDict.ContainsKey(msgType))
            {
                currentCallback = callBackDict[msgType];
            }
            // Adding delegates chains the handlers, so two registrations for one type both run, in
            // the order they were added. Adding to a null entry yields just the new callback.
            callBackDict[msgType] = currentCallback + callback;
        }
    }
}
