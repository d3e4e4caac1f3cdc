/*
 * Holds per-request settings: the base domain, the deserializer and expected content type, and the
 * API parameters that become the query string.
 */
using System.Collections.Generic;
using ralsavo.woa.winrt.Interfaces;
using ralsavo.woa.winrt.utils;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 请求配置
    /// </summary>
    public class RequestSettings
    {
        /// <summary>
        /// 请求域名
        /// </summary>
        public string BaseDomain { get; set; }

        /// <summary>
        /// 序列化处理
        /// </summary>
        public IDeserializer Deserializer { get; set; }

        /// <summary>
        /// 内容类型
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 接口参数
        /// </summary>
        public SortedList<string, string> ApiParams { get; set; }

        public RequestSettings()
        {
            // SortedList keeps keys ordered by string comparison, so the query string lists
            // parameters in key order rather than in the order added. Adding the same key twice
            // throws.
            this.ApiParams = new SortedList<string, string>();
        }

        /// <summary>
        /// 获得链接字符串
        /// </summary>
        /// <returns></returns>
        public string GetOpenApiUrl()
        {
            // Delegates to SDKUtil.DictToStr with '&' as separator; callers prepend the '?'
            // themselves.
            return SDKUtil.DictToStr(this.ApiParams, "&", true);
        }
    }
}
