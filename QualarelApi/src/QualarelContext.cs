/*
 * Builds, signs, sends and decodes API calls. A request's parameters, or several requests merged
 * into one list, gain the session token and shared extra parameters, are signed, URL-encoded into
 * a form body and POSTed to ServerUrl. The reply is a 4-byte length, a protobuf Api_CallResponse
 * header, and raw payload bytes that each status points into. Certificate data (sn, deviceType,
 * appid and the signer delegate) must be set through SetCertificateInfo before any call with a
 * non-zero security type; token, SDID and connectivity state live in ApiPoolData and GlobalData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;
using System.Security.Cryptography;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using ZalnoVel.Common.Misc;

namespace Qualarel.Api
{
    public class QualarelContext
    {
        public string sn;
        public string deviceType;
        public string appid;

        /// <summary>
        /// Delegate that turns bytes into a signature string; used for non-zero security types and
        /// for ComputeEKeyPwd.
        /// </summary>
        private SignString signer;
        /// <summary>
        /// The store API address: the "ApiUrl" setting of the program's config, else the store's own.
        /// </summary>
        public static string ServerUrl = System.Configuration.ConfigurationManager.AppSettings["ApiUrl"] ?? "http://api.books.example/s.api";
        /// <summary>
        /// Static, so parameters added here go into every request from every context, on every
        /// send.
        /// </summary>
        private static ParameterList additionalParams = new ParameterList();
        public static void AddAddtionalParam(string name, string value)
        {
            additionalParams.Put(name, value);
        }

        /// <summary>
        /// All four values must be non-null or nothing is stored; calling again replaces the
        /// previous set.
        /// </summary>
        public void SetCertificateInfo(String sn, String deviceType, String appid, SignString signer)
        {
            if (sn == null || deviceType == null || appid == null || signer == null) {
                throw new QualarelException("invalid value.");
            }
            this.sn = sn;
            this.deviceType = deviceType;
            this.appid = appid;
            this.signer = signer;
        }

        public bool HasCertificate()
        {
            return this.signer != null;
        }

        public String ComputeEKeyPwd(string challenge)
        {
            if (signer == null) {
                throw new QualarelException("certificate is null.");
            }
            // The challenge must be Base64; invalid text makes Convert.FromBase64String throw
            // FormatException before the signer runs.
            return signer(Convert.FromBase64String(challenge));
        }

        /// <summary>
        /// Works on the request's own list, so token, extra parameters and sig stay in it after the
        /// call, and a later send keeps the first sig.
        /// </summary>
        public String GetParameterString(BaseRequest req)
        {
            return GetParameterStringInternal(req.list, req.securityType);
        }

        /// <summary>
        /// Merges a batch into one call. Example: two requests with methods a and b, each with a
        /// bookid, give method=a,b plus 0_bookid and 1_bookid; format, lo, reqsig and version come
        /// from the first request that has them. The strictest securityType in the batch applies.
        /// </summary>
        public String GetParameterString(BaseRequest[] requests)
        {
            bool ssl = false;
            int securityType = 0;
            ParameterList list = new ParameterList(requests.Length * 2);
            StringBuilder methodList = new StringBuilder();
            for (int i = 0; i < requests.Length; ++i) {
                BaseRequest req = requests[i];
                ssl |= req.ssl;
                securityType = Math.Max(securityType, req.securityType);
                foreach (string name in req.list.KeySet()) {
                    if ("method".Equals(name)) {
                        methodList.Append(req.list.Get(name));
                        methodList.Append(",");
                    }
                    else if ("format".Equals(name)) {
                        if (!list.ContainsKey("format")) {
                            list.Put("format", req.list.Get("format"));
                        }
                    }
                    else if ("lo".Equals(name)) {
                        if (!list.ContainsKey("lo")) {
                            list.Put("lo", req.list.Get("lo"));
                        }
                    }
                    else if ("reqsig".Equals(name)) {
                        if (!list.ContainsKey("reqsig")) {
                            list.Put("reqsig", req.list.Get("reqsig"));
                        }
                    }
                    else if ("version".Equals(name)) {
                        if (!list.ContainsKey("version")) {
                            list.Put("version", req.list.Get("version"));
                        }
                    }
                    else {
                        list.Put(i + "_" + name, req.list.Get(name));
                    }
                }
            }
            if (methodList.Length > 0) {
                // Drops the trailing comma left by the loop; the check keeps an empty batch from
                // shrinking the length below zero.
                methodList.Length = methodList.Length - 1;
            }
            list.Put("method", methodList.ToString());
            return GetParameterStringInternal(list, securityType);
        }

        /// <summary>
        /// POSTs the form body and reads the whole reply into memory in 2 KB chunks, with a 10 s
        /// request limit, a 5 s read/write limit, no cache and no proxy. Failures are rethrown to
        /// the caller.
        /// </summary>
        public static byte[] GetResponse(String str)
        {
            try {
                byte[] data = Encoding.UTF8.GetBytes(str);
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(ServerUrl));
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                request.Timeout = 10 * 1000;
                request.ReadWriteTimeout = 5 * 1000;
                request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
                request.UserAgent = @"Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1)";
                request.Proxy = null;
                System.IO.Stream stream = null;
                using (stream = request.GetRequestStream()) {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
                    using (Stream ss = response.GetResponseStream()) {
                        using (MemoryStream ms = new MemoryStream()) {
                            byte[] buf = new byte[2048];
                            int rc = 0;
                            while ((rc = ss.Read(buf, 0, buf.Length)) > 0) {
                                ms.Write(buf, 0, rc);
                            }
                            return ms.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Sends one request and fills it from every returned status, so with several statuses the
        /// last one wins. Returns the server time on success, -2 on a web error, and -1 when the
        /// reply is too short or has a null header, or on any other exception.
        /// </summary>
        public long FillResponse(BaseRequest request)
        {
            try {
                string body = GetParameterString(request);
                byte[] data = GetResponse(body);
                if (data.Length > 4) { // first 4 bytes is length
                    int a1 = data[0] >= 0 ? data[0] : data[0] + 256;
                    int a2 = data[1] >= 0 ? data[1] : data[1] + 256;
                    int a3 = data[2] >= 0 ? data[2] : data[2] + 256;
                    int a4 = data[3] >= 0 ? data[3] : data[3] + 256;
                    // Little-endian length that counts its own 4 bytes. Example: bytes 20 01 00 00
                    // give 32 + 256 = 288, so the header is data[4..288) and payloads start at
                    // offset 288.
                    int packageLen = (a1 + (a2 << 8) + (a3 << 16) + (a4 << 24));
                    using (MemoryStream ms = new MemoryStream(data, 4, packageLen - 4, false)) {
                        Api_CallResponse protoResp = ProtoBuf.Serializer.Deserialize<Api_CallResponse>(ms);
                        if (protoResp != null) {
                            long systime = protoResp.systime;
                            List<Api_CallStatus> statusList = protoResp.response;
                            foreach (Api_CallStatus status in statusList) {
                                if (status.code == ApiCode.INVALID_TOKEN || status.code == ApiCode.ACCESS_DENIED){
                                    GlobalTrace.CommonLog.Error("QualarelContext: -1050和-1020错误，method:" + request.list.Get("method"));
                                }
                                // 版本需要更新
                                if (status.code == -1100){
                                    // The main window is notified through UIDispatcher; the status
                                    // is still copied into the request below.
                                    UIDispatcher.Invoke_Asyn(new System.Threading.ThreadStart(delegate(){
                                        UIUtil.PostMsgToMainWindow(Constants.WM_USER_NEEDUPDATE, 0, 0);
                                    }));
                                }
                                if (status.code == ApiCode.TOKEN_TIMEOUT){
                                    // Lets ApiPoolData react to an expired token; the response is
                                    // still filled afterwards.
                                    ApiPoolData.OnTokenTimeout(this, null);
                                }
                                request.FillResponse(status.code, status.length, status.message,
                                    status.length == 0 ? null : new MemoryStream(data, packageLen + status.start, status.length, false));
                            }
                            // A decoded reply shows the server was reachable, so a flag cleared by
                            // a socket error is restored here.
                            if (!GlobalData.NetworkConnected){
                                GlobalData.NetworkConnected = true;
                            }
                            return systime;
                        }
                    }
                }
            }
            catch (WebException webEx) {
                GlobalTrace.CommonLog.Error(webEx);
                //到达api服务器网络错误
                if (webEx != null && webEx.InnerException != null) {
                    var socketEx = webEx.InnerException as System.Net.Sockets.SocketException;
                    // Only these socket errors mark the network as down; other web errors leave
                    // GlobalData.NetworkConnected unchanged.
                    if (socketEx != null && (socketEx.SocketErrorCode == System.Net.Sockets.SocketError.NetworkUnreachable ||
                        socketEx.SocketErrorCode == System.Net.Sockets.SocketError.NotConnected ||
                        socketEx.SocketErrorCode == System.Net.Sockets.SocketError.HostUnreachable ||
                        socketEx.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound ||
                        socketEx.SocketErrorCode == System.Net.Sockets.SocketError.NetworkDown ||
                        socketEx.SocketErrorCode == System.Net.Sockets.SocketError.SystemNotReady)) {
                        GlobalData.NetworkConnected = false;
                    }
                }
                else if (webEx.Status == System.Net.WebExceptionStatus.ProtocolError) {
                    request.response.message = "服务器异常，请稍候重试。";
                }
                // On the web-error paths the response code is not changed; only the -2 return
                // tells the caller.
                return -2;
            }
            catch (Exception ex) {
                request.response.code = -1;
                request.response.message = ex.Message;
            }
            return -1;
        }

        /// <summary>
        /// Decodes a batch reply for a body built by GetParameterString(BaseRequest[]) from the
        /// same array: status i fills requests[i], so the order must match. Unlike the single form,
        /// it catches nothing and throws when the status count differs. It returns -1 only for a
        /// reply of 4 bytes or less or a null header.
        /// </summary>
        public long FillResponse(BaseRequest[] requests, string str)
        {
            byte[] data = GetResponse(str);
            if (data.Length > 4) { // first 4 bytes is length
                int a1 = data[0] >= 0 ? data[0] : data[0] + 256;
                int a2 = data[1] >= 0 ? data[1] : data[1] + 256;
                int a3 = data[2] >= 0 ? data[2] : data[2] + 256;
                int a4 = data[3] >= 0 ? data[3] : data[3] + 256;
                int packageLen = (a1 + (a2 << 8) + (a3 << 16) + (a4 << 24));
                using (MemoryStream ms = new MemoryStream(data, 4, packageLen - 4, false)) {
                    Api_CallResponse protoResp = ProtoBuf.Serializer.Deserialize<Api_CallResponse>(ms);
                    if (protoResp != null) {
                        long systime = protoResp.systime;
                        List<Api_CallStatus> statusList = protoResp.response;
                        if (statusList.Count != requests.Length) {
                            throw new QualarelException("request size unmatch.");
                        }
                        for (int i = 0; i < statusList.Count; ++i) {
                            requests[i].FillResponse(statusList[i].code, statusList[i].length, statusList[i].message,
                                statusList[i].length == 0 ? null : new MemoryStream(data, packageLen + statusList[i].start, statusList[i].length, false));
                        }
                        return systime;
                    }
                }
            }
            return -1;
        }

        #region -- internal methods --

        /// <summary>
        /// Checks that the session can support the security type, adds the token and shared
        /// parameters, signs, then URL-encodes values (names as they are) into name=value pairs
        /// joined by &amp;. Signing comes last so the sig covers the token and extra parameters; it
        /// is computed over raw, not encoded, values.
        /// </summary>
        private String GetParameterStringInternal(ParameterList list, int securityType)
        {
            if (securityType == 1)
            {
                if (ApiPoolData.Instance.Token == null)
                    throw new QualarelException("token missing.");
            } else if (securityType == 2)
            {
                // Type 2 needs a token and an SDID that is non-empty and not the default one.
                if (ApiPoolData.Instance.Token == null || string.IsNullOrEmpty(ApiPoolData.Instance.SDID) || ApiPoolData.Instance.IsDefaultSDID(ApiPoolData.Instance.SDID))
                    throw new QualarelException("SDID invalid.");
            }
            if (ApiPoolData.Instance.Token != null)
            {
                list.Put("token", ApiPoolData.Instance.Token);
            }

            list.Put(additionalParams);
            SignRequest(list, securityType);
            if (list.Size() > 0) {
                StringBuilder sb = new StringBuilder(list.Size() * 7);
                foreach (string name in list.KeySet()) {
                    sb.Append(name); sb.Append('='); sb.Append(CommonUtils.UrlEncode(list.Get(name))); sb.Append('&');
                }
                // Removes the trailing &; the Size() check above guarantees there is one.
                sb.Length = sb.Length - 1;
                return sb.ToString();
            }
            else {
                return String.Empty;
            }
        }

        /// <summary>
        /// A list that already has sig is left as it is. Otherwise keys are sorted and written as
        /// name=value with no separator, for example format=protobufmethod=x, and the whole string
        /// is lower-cased before hashing or signing, so case differences in values do not change
        /// the sig.
        /// </summary>
        private void SignRequest(ParameterList list, int securityType)
        {
            if (list.ContainsKey("sig")) return;

            StringBuilder sb = new StringBuilder(list.Size() * 5);

            // ensure the list order
            List<string> keys = new List<string>(list.KeySet());
            // Sorting makes the same parameters always produce the same sig, whatever their
            // insertion order.
            keys.Sort();
            foreach (string name in keys)
            {
                sb.Append(name); sb.Append('='); sb.Append(list.Get(name));
            }

            if (securityType == 0) {
                // Type 0 needs no certificate: a fixed suffix is appended, then the SHA-1 of the
                // UTF-8 bytes is Base64-encoded.
                sb.Append("SIGN_SALT_PLACEHOLDER");
                SHA1 s = new SHA1Managed();
                list.Put("sig", Convert.ToBase64String(s.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString().ToLower()))));
            }
            else {
                if (signer == null) {
                    throw new QualarelException("certificate is null.");
                }
                // Other types send the same lower-cased text to the certificate signer instead.
                list.Put("sig", signer(Encoding.UTF8.GetBytes(sb.ToString().ToLower())));
            }
        }

        #endregion
    }
}
