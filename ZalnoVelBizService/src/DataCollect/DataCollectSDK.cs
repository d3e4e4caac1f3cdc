/*
 * Queues usage events in the local database and uploads them later. Each public Report method maps
 * its arguments onto fixed JSON keys. Report then adds the sdid and local time, serializes the
 * fields with Json.NET and stores them through DBService.AddLog under one of the action constants.
 * UploadOfflineData reads every stored row and sends each as its own request. After the loop it
 * deletes, in one DelLogs call, only the rows the server accepted. Rows that were rejected or
 * never sent stay in the database for the next upload.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Qualarel.Api;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.DataCollect
{
    /// <summary>
    /// Collects usage events. Each report is kept as one AnalysisLog row in the "log" database
    /// (PackageType = action name, Data = the event as JSON) until UploadOfflineData sends it.
    /// No method throws: failures are only logged.
    /// </summary>
    public class DataCollectSDK
    {
        /// <summary>
        /// These names become each row's PackageType and, on upload, the request's action. Both
        /// purchase reports share PURCHASE_BOOK and are told apart by their "kind" field.
        /// </summary>
        private const string ACTION_LOGIN = "LOGIN";
        private const string ACTION_ZALNOVEL_JUMP = "ZALNOVEL_JUMP";
        private const string ACTION_SNB_DECODE = "SNB_DECODE";
        private const string ACTION_READ_SETTING = "READ_SETTING";
        private const string ACTION_APP_CRASH = "APP_CRASH";
        private const string ACTION_PURCHASE_BOOK = "PURCHASE_BOOK";

        /// <summary>
        /// Created once when the type initializes. Because the constructor is private, this is the
        /// only instance.
        /// </summary>
        private static readonly DataCollectSDK instance = new DataCollectSDK();

        private DataCollectSDK()
        {
        }

        public static DataCollectSDK Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 登录结果
        /// </summary>
        public void ReportUserlogin(string sdid, string loginType, bool success, string msg)
        {
            // For example, ReportUserlogin("s1", "qq", true, "ok") stores a LOGIN row whose JSON
            // has the keys login_type, success, msg, sdid and time.
            Report(sdid, ACTION_LOGIN, new Dictionary<string, object>
            {
                { "login_type", loginType },
                { "success", success },
                { "msg", msg }
            });
        }

        /// <summary>
        /// 跳转到网站
        /// </summary>
        public void ReportZalnovelJump(string sdid, int source)
        {
            // source is passed through unchanged as a JSON number.
            Report(sdid, ACTION_ZALNOVEL_JUMP, new Dictionary<string, object>
            {
                { "source", source }
            });
        }

        /// <summary>
        /// SNB章节解码结果
        /// </summary>
        public void ReportSnbDecode(string sdid, bool success, int decodeType, int rpId, int bookId, int chapterId, bool md5Valid)
        {
            // Both the outcome and md5_valid are stored as JSON booleans, so one row records the
            // decode result and the check separately.
            Report(sdid, ACTION_SNB_DECODE, new Dictionary<string, object>
            {
                { "success", success },
                { "decode_type", decodeType },
                { "rpid", rpId },
                { "bookid", bookId },
                { "chapterid", chapterId },
                { "md5_valid", md5Valid }
            });
        }

        /// <summary>
        /// 阅读设置的修改
        /// </summary>
        public void ReportReadSetting(string sdid, string name, string value)
        {
            // The setting value is kept as a string, whatever type it has in the reader.
            Report(sdid, ACTION_READ_SETTING, new Dictionary<string, object>
            {
                { "name", name },
                { "value", value }
            });
        }

        /// <summary>
        /// 程序崩溃，附崩溃日志全文
        /// </summary>
        public void ReportAppCrash(string sdid, string crashLog)
        {
            // The whole crash log becomes one JSON string. A large log therefore makes a large row
            // and a large request remark.
            Report(sdid, ACTION_APP_CRASH, new Dictionary<string, object>
            {
                { "log", crashLog }
            });
        }

        /// <summary>
        /// 整本订购
        /// </summary>
        public void ReportWholeBookBuy(string sdid, string billingType, int rpId, int bookId, int chapterCount, int boughtCount, string msg)
        {
            // "whole_book" tells this purchase apart from the multi-chapter purchase, which uses
            // the same action.
            Report(sdid, ACTION_PURCHASE_BOOK, new Dictionary<string, object>
            {
                { "kind", "whole_book" },
                { "billing_type", billingType },
                { "rpid", rpId },
                { "bookid", bookId },
                { "chapter_count", chapterCount },
                { "bought_count", boughtCount },
                { "msg", msg }
            });
        }

        /// <summary>
        /// 多章订购，从chapterId起chapterNum章
        /// </summary>
        public void ReportMultiChapterBuy(string sdid, string billingType, int rpId, int bookId, int chapterId, int chapterNum, int boughtCount, string msg)
        {
            // The range bought starts at chapterid and covers chapter_num chapters. bought_count
            // is reported separately from the range.
            Report(sdid, ACTION_PURCHASE_BOOK, new Dictionary<string, object>
            {
                { "kind", "multi_chapter" },
                { "billing_type", billingType },
                { "rpid", rpId },
                { "bookid", bookId },
                { "chapterid", chapterId },
                { "chapter_num", chapterNum },
                { "bought_count", boughtCount },
                { "msg", msg }
            });
        }

        /// <summary>
        /// Sends the stored reports one request each (action = PackageType, remark = Data) and
        /// deletes those the server accepted with state 0. Stops at the first request without a
        /// reply, so an offline client does not wait out every request.
        /// </summary>
        public void UploadOfflineData()
        {
            try
            {
                // Every stored row is loaded at once before the first request is sent.
                ICollection<AnalysisLog> logs = DBService.GetLogs();
                // Holds only the rows whose requests returned state 0.
                List<AnalysisLog> sent = new List<AnalysisLog>();
                foreach (AnalysisLog log in logs)
                {
                    Util_DataCollection request = new Util_DataCollection();
                    request.setAction(log.PackageType);
                    request.setRemark(log.Data);
                    request.setImei(ApiPoolData.Instance.SN);
                    request.setVersionName(ApiPoolData.Version);
                    request.setChannel(ApiPoolData.Channel);
                    request.setOs("windows");
                    request.setClientType("client");
                    BaseRequest.Context.FillResponse(request);
                    Api_State response = request.GetResponse();
                    // A null reply ends the loop. Rows already accepted before it are still
                    // deleted below.
                    if (response == null)
                    {
                        GlobalTrace.CommonLog.Info("DataCollect: upload stopped, code:" + request.HandleError());
                        break;
                    }
                    // A non-zero state keeps the row and the loop moves on. For example, if rows
                    // A, B and C get state 0, state 1 and no reply, only A is deleted and B and C
                    // are sent again next time.
                    if (response.state == 0)
                    {
                        sent.Add(log);
                    }
                }
                // Runs even when nothing was accepted, with an empty list.
                DBService.DelLogs(sent);
            }
            catch (Exception e)
            {
                // An exception anywhere in the loop, or in DelLogs itself, drops the sent list.
                // Rows the server already accepted then stay stored and are sent again.
                GlobalTrace.CommonLog.Error(e);
            }
        }

        /// <summary>
        /// Stores one report; sdid and the local time are added to the fields.
        /// </summary>
        private void Report(string sdid, string action, IDictionary<string, object> fields)
        {
            try
            {
                // Writes into the dictionary the caller passed in, overwriting any existing sdid
                // or time entry.
                fields["sdid"] = sdid;
                // Local time, to the second, with no time zone.
                fields["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string data = JsonConvert.SerializeObject(fields);
                DBService.AddLog(new AnalysisLog(sdid, data, action));
            }
            catch (Exception e)
            {
                // A serialization or database failure is only logged, and that event is not
                // stored.
                GlobalTrace.CommonLog.Error(e);
            }
        }
    }
}
