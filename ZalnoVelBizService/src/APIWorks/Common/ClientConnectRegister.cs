/*
 * Reports one client connection to the statistics receiver named by ClientInfoUpload.StatUrl.
 * Execute gathers the current SDID, a hardware ID and an intranet IP from the native HardwareInfo
 * library, plus a start time in Unix seconds. It joins them into a query string, RSA-encrypts it
 * and sends it as the data parameter of a GET request with st_id=16. Any exception sets FAILURE
 * and returns false.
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
    /// 客户端连接统计
    /// </summary>
    public class ClientConnectRegister : Work
    {
        [DllImport("HardwareInfo.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        extern static private void GetHardwareID([MarshalAs(UnmanagedType.LPWStr)]StringBuilder strHardwareID);

        [DllImport("HardwareInfo.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        extern static private void GetIPAddress([MarshalAs(UnmanagedType.LPWStr)]StringBuilder strIP);

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        public override bool Execute()
        {
            try
            {
                // Ticks are 100-nanosecond units, so dividing the difference from 1970 by
                // 10,000,000 gives whole Unix seconds; for example, 25,000,000 ticks becomes 2.
                long timeNow = DateTime.UtcNow.Ticks - DateTime.Parse("01/01/1970 00:00:00").Ticks;
                timeNow = timeNow / 10000000;
                string st = timeNow.ToString();

                StringBuilder uid = new StringBuilder(100);
                StringBuilder ipIntra = new StringBuilder(100);
                // Native failures are swallowed so the report still goes out; if GetHardwareID
                // throws, GetIPAddress is skipped, and any buffer that was not filled stays an
                // empty string. Each buffer has a capacity of 100.
                try
                {
                    GetHardwareID(uid);
                    GetIPAddress(ipIntra);
                }
                catch (Exception ex)
                {
                    ;
                }

                string info = "user_id=" + ApiPoolData.Instance.SDID + "&uniq_id=" + uid.ToString() + "&intra_ip=" + ipIntra.ToString() + "&start_time=" + st + "&end_time=0";
                string data = AnalyticsRSAEncrypt.RsaEncrypt(info);
                string url = ClientInfoUpload.StatUrl + "?st_id=16&data=" + data;

                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // Timeout bounds the wait for GetResponse and ReadWriteTimeout bounds stream I/O,
                // both in milliseconds, while BypassCache makes every report reach the server.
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
