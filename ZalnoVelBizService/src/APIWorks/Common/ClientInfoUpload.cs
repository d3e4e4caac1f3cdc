/*
 * Reports client details to the statistics receiver: channel, hardware ID, intranet IP,
 * application version and OS version. Execute fills these from the native HardwareInfo library and
 * GlobalUtil and joins them into a query string. It RSA-encrypts the string through
 * AnalyticsRSAEncrypt and sends it as the data parameter of a GET request with st_id=22 to
 * StatUrl. The upload counts as done once a response arrives; any exception sets FAILURE and
 * returns false.
 */
using System;
using System.Text;
using Qualarel.Api;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Utils;
using ZalnoVel.Common.Datas;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.Log;
using System.Runtime.InteropServices;
using System.Net;

namespace ZalnoVel.BizService.APIWorks.Common
{
    /// <summary>
    /// 客户端信息统计
    /// </summary>
    public class ClientInfoUpload : Work
    {
        /// <summary>
        /// appSettings "StatUrl": the statistics receiver this report and ClientConnectRegister's
        /// go to.
        /// </summary>
        public static string StatUrl = System.Configuration.ConfigurationManager.AppSettings["StatUrl"] ?? "http://stat.example/data/receive";

        [DllImport("HardwareInfo.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        extern static private void GetHardwareID([MarshalAs(UnmanagedType.LPWStr)]StringBuilder strHardwareID);

        [DllImport("HardwareInfo.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        extern static private void GetIPAddress([MarshalAs(UnmanagedType.LPWStr)]StringBuilder strIP);

        [DllImport("HardwareInfo.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        extern static private void GetCurrentVersion([MarshalAs(UnmanagedType.LPWStr)]StringBuilder currentVersion);

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        public override bool Execute()
        {
            try
            {
                StringBuilder uid = new StringBuilder(100);
                StringBuilder ipIntra = new StringBuilder(100);
                StringBuilder verInfo = new StringBuilder(100);
                StringBuilder osVersion = new StringBuilder(100);
                // The four lookups run in order and stop at the first exception, which is
                // swallowed. For example, a throw in GetCurrentVersion leaves the version, OS and
                // IP buffers empty, and the report is still sent.
                try
                {
                    GetHardwareID(uid);
                    GetCurrentVersion(verInfo);
                    GlobalUtil.GetOSVersion(osVersion);
                    GetIPAddress(ipIntra);
                }
                catch (Exception ex)
                {
                    ;
                }

                // verInfo and osVersion are StringBuilders, so the concatenation uses their
                // ToString text.
                string info = "channel=" + ApiPoolData.Channel + "&uniq_id=" + uid.ToString() + "&intra_ip=" + ipIntra.ToString() + "&app_version=" + verInfo + "&os_version=" + osVersion;
                string data = AnalyticsRSAEncrypt.RsaEncrypt(info);
                string url = StatUrl + "?st_id=22&data=" + data;

                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // Timeout bounds the wait for a response and ReadWriteTimeout bounds stream I/O,
                // both in milliseconds; BypassCache stops a cached reply from standing in for the
                // upload.
                request.Timeout = 10000;
                request.ReadWriteTimeout = 5000;
                request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
                // The response body is never read. Only reaching this point, with no exception,
                // counts as success; the response is closed, or it holds one of the host's two
                // connections.
                request.GetResponse().Close();

                Args.Status = WorkStatus.SUCCESS;
                return true;
            }
            catch (Exception)
            {
                Args.Status = WorkStatus.FAILURE;
                return false;
            }
        }
    }
}
