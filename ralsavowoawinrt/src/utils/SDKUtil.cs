/*
 * Collects request parameters in one static sorted list and formats them as a key=value query
 * string. Also supplies random identifiers, the encryption key and session-id helpers. Parameters
 * stay in the shared list across calls, because neither SetParam nor GetOpenApiUrl removes them.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace ralsavo.woa.winrt.utils
{
    /// <summary>  
    /// 请求与响应类  
    /// </summary>  
    class SDKUtil
    {
        /// <summary>
        /// Static, so every caller shares it. SortedList keeps its keys in sorted order, so the
        /// output order does not depend on the order of SetParam calls.
        /// </summary>
        public static SortedList<string, string> _requestParam = new SortedList<string, string>();
        /// <summary>  
        /// 设置请求指定的对象属性  
        /// </summary>  
        /// <param name="key"></param>  
        /// <param name="value"></param>  
        public static void SetParam(string key, string value)
        {
            _requestParam[key] = value;
        }
        #region DictToStr  
        /// <summary>  
        /// Dictionary转string  
        /// </summary>  
        /// <param name="dict"></param>  
        /// <param name="str_join"></param>  
        /// <param name="isUrlEncode"></param>  
        /// <returns></returns>  
        public static string DictToStr(SortedList<string, string> dict, string str_join, bool isUrlEncode)
        {
            // Each pair is appended with the separator in front, and the leading separator is cut
            // off at the end. Example: {a=1, b="x y"} with encoding builds "&a=1&b=x%20y" and
            // returns "a=1&b=x%20y". A null separator means "&".
            str_join = str_join == null ? "&" : str_join;
            StringBuilder buffer = new StringBuilder();
            String value = string.Empty;
            foreach (string key in dict.Keys)
            {
                value = isUrlEncode ? HttpUtility.UrlEncode(dict[key]) : dict[key];
                buffer.Append(str_join + key + "=" + value);
            }
            if (string.IsNullOrEmpty(str_join) || buffer.Length == 0)
                return buffer.ToString();

            return buffer.ToString().Remove(0, str_join.Length);
        }

        /// <summary>  
        /// 生成非标準Uri  
        /// </summary>  
        /// <returns></returns>  
        public static string GetOpenApiUrl()
        {
            return DictToStr(_requestParam, "&", true);
        }
        #endregion

        public static string UUID
        {
            get {
                // Each read gives a new value: 32 hex digits, the GUID's default text with its
                // dashes removed.
                return Guid.NewGuid().ToString().Replace("-", "");
            }
        }
        public static string GetEncryptKey()
        {
            string encryptKey = StoreageUtil.TryToGetIsoValue<string>(ResultCode.CFG_KEY_ENCRYPT_KEY);

            // If the stored key is null or empty, it falls back to SDKConfig.DESKey followed by
            // OpenAPI.AppId.
            if (string.IsNullOrEmpty(encryptKey))
            {
                encryptKey = SDKConfig.DESKey + OpenAPI.AppId;
            }

            return encryptKey;
        }

        #region 生成sessionid相关
        /// <param name="token"></param>
        public static string GetPwdSessionId(string token)
        {   
            return "";
        }
        /// <summary>
        /// 生成sessionId
        /// </summary>
        /// <param name="smsCode">短信验证码</param>
        public static string GenerateSessionId(String smsCode)
        {   
            return "";
        }

        /// <summary>
        /// 生成sessionId
        /// </summary>
        /// <param name="phone">手机号</param>
        /// <param name="token">表示token(WOA_CFG_KEY_MOBILE_AUTO_LOGIN_TOKEN)</param>
        public static string GenerateSessionId(String phone, String token)
        {
            return "";
        }
        #endregion
    }
}
