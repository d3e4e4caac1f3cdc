/*
 * Represents one message from the push server, built by parsing its JSON text in the constructor.
 * The text is deserialised into a second instance of the same type, and its fields are copied onto
 * this object. pushType keeps the type as an enum for isUpdateShelfType and
 * getRpidBookidChapterid. Configuration messages are handled at once: their extend field is parsed
 * as a list of key/value pairs and may switch the static Config.enableDailyWorks flag, which is
 * shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.Push
{
    public class PushMessage
    {
        /// <summary>
        /// Config key whose value switches Config.enableDailyWorks on or off.
        /// </summary>
        public static string CONFIG_ENABLE_DAILYWORKS = "enable_data_collection";

        /// <summary>
        /// Aliases share values: PUSH_SYNC_UPDATE_BOOKCHAPTER and REAL_TIME_NEW_BOOK equal UPDATE
        /// (5), and PUSH_SYNC_UPDATE_SHELF and REAL_TIME_NEW_CATAGROUP equal UPDATE_SHELF (7). A
        /// dictionary keyed by this enum treats each group as one key.
        /// </summary>
        public enum PushType : int
        {
            NONE = 0,
            ACTIVITY = 1,
            SUBJECT = 2,
            FREE = 3,
            COUPON = 4,
            UPDATE,
            CONFIG,
            UPDATE_SHELF,
            type_receive_coupom_end = COUPON,
            PUSH_SYNC_UPDATE_BOOKCHAPTER = UPDATE, REAL_TIME_NEW_BOOK = UPDATE,
            PUSH_SYNC_UPDATE_SHELF = UPDATE_SHELF, REAL_TIME_NEW_CATAGROUP = UPDATE_SHELF
        }

        /// <summary>
        /// One key/value item of a CONFIG message's extend list.
        /// </summary>
        public class Config
        {
            [JsonProperty("key")]
            public string key { get; set; }

            [JsonProperty("value")]
            public string value { get; set; }

            public static bool enableDailyWorks = false;
        }

        [JsonProperty("type")]
        public int type { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("content")]
        public string content { get; set; }

        [JsonProperty("extend")]
        public string extend { get; set; }

        [JsonProperty("start_time")]
        public string startTime { get; set; }

        [JsonProperty("end_time")]
        public string endTime { get; set; }

        [JsonProperty("sdid")]
        public string sdid { get; set; }

        /// <summary>
        /// The raw JSON text passed to the constructor.
        /// </summary>
        private string message;

        private PushType pushType;
        private Config config;

        public PushMessage(String message)
        {
            this.message = message;
            // A null or empty message skips parsing and leaves every field at its default, so
            // pushType is NONE.
            if (!string.IsNullOrEmpty(message))
            {
                try
                {
                    PushMessage pushMessage = JsonConvert.DeserializeObject<PushMessage>(message);
                    type = pushMessage.type;
                    title = pushMessage.title;
                    content = pushMessage.content;
                    startTime = pushMessage.startTime;
                    endTime = pushMessage.endTime;
                    sdid = pushMessage.sdid;

                    // Any int is cast, including values that have no enum name.
                    pushType = (PushType)type;
                    // For CONFIG the extend text is consumed here, and the extend property stays
                    // null.
                    if (pushType == PushType.CONFIG)
                    {
                        config = new Config();
                        GlobalTrace.PushLog.Info("Extend:" + pushMessage.extend);
                        ICollection<Config> configs = JsonConvert.DeserializeObject<ICollection<Config>>(pushMessage.extend);
                        for (int i = 0; i < configs.Count; i++)
                        {
                            Config conf = configs.ElementAt(i);
                            string key = conf.key;
                            string value = conf.value;
                            if (key == CONFIG_ENABLE_DAILYWORKS)
                            {
                                // Any value other than "on", including null, turns the flag off;
                                // if several entries carry the key, the last one wins.
                                if (value == "on")
                                {
                                    Config.enableDailyWorks = true;
                                    GlobalTrace.PushLog.Info("Config:on");
                                }
                                else
                                {
                                    Config.enableDailyWorks = false;
                                    GlobalTrace.PushLog.Info("Config:off");
                                }
                            }
                        }
                    }
                    else
                    {
                        extend = pushMessage.extend;
                    }
                }
                catch (JsonException ex)
                {
                    // A JSON error keeps whatever fields were already copied, including pushType
                    // if it was set. Any other exception also resets pushType to NONE.
                    GlobalTrace.PushLog.Error("illegle json," + ex.Message);
                }
                catch (Exception e)
                {
                    GlobalTrace.PushLog.Error("illegle pushType" + e.Message);
                    pushType = PushType.NONE;
                }
            }
        }

        public bool isUpdateShelfType()
        {
            return this.pushType == PushType.UPDATE_SHELF;
        }

        /// <summary>
        /// Example: "12|345|6789" gives "12_345_6789"; backslashes also split. Fewer than three
        /// parts, or a null extend, throws inside the try and yields an empty string. Parts after
        /// the third are dropped.
        /// </summary>
        public static string getRpidBookidChapterid(string extend)
        {
            string rpid_bookid_chapterid = "";
            try
            {
                GlobalTrace.PushLog.Info("WebSocket--extend:" + extend);
                String[] chapterInfo = extend.Split(new Char[] { '\\', '|' });
                rpid_bookid_chapterid = chapterInfo[0] + "_" + chapterInfo[1] + "_" + chapterInfo[2];
            }
            catch (Exception exception)
            {
                GlobalTrace.PushLog.Info("WebSocket--parse rpidbooid failed:" + exception.Message);
            }
            GlobalTrace.PushLog.Info("WebSocket--rpid_bookid:" + rpid_bookid_chapterid);
            return rpid_bookid_chapterid;
        }

        /// <summary>
        /// Only UPDATE messages, including its aliases, produce a value; any other type, or a null
        /// message, gives an empty string.
        /// </summary>
        public static string getRpidBookidChapterid(PushMessage pushMessage)
        {
            string rpid_bookid_chapterid = "";
            if (pushMessage != null && pushMessage.pushType == PushType.UPDATE)
            {
                rpid_bookid_chapterid = getRpidBookidChapterid(pushMessage.extend);
            }
            GlobalTrace.PushLog.Info("WebSocket--rpid_bookid:" + rpid_bookid_chapterid);
            return rpid_bookid_chapterid;
        }

        /// <summary>
        /// The lower-case name means this does not override Object.ToString; startTime, endTime and
        /// sdid are left out.
        /// </summary>
        public string toString()
        {
            StringBuilder sb = new StringBuilder();

            return sb.Append("type:")
                .Append(type)
                .Append(", title:")
                .Append(title)
                .Append(", content:")
                .Append(content)
                .Append(", extend:")
                .Append(extend)
                .ToString();
        }
    }
}
