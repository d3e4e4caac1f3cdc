/*
 * Builds the client verification request to /autologin/verifyClientEx.shtm. Unlike the other
 * requests, it writes the query string by hand in a fixed order and leaves
 * RequestSetting.ApiParams empty.
 */
using ralsavo.woa.winrt.Entity;
using ralsavo.woa.winrt.utils;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 客户端移动验证
    /// </summary>
    class VerifyClientRequest : SingleRequest<VerifyClientEntity>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="uuid">动态密钥</param>
        /// <param name="smsCode">短信验证码</param>
        public VerifyClientRequest(string uuid, string smsCode)
        {
            this.RequestSetting = new RequestSettings
            {
                BaseDomain = SDKConfig.BaseUri,
                Deserializer = new JsonDeserializer(),
                ContentType = EnumConvert.ToDescription<ResponseContentType>(ResponseContentType.TEXT_JSON)
            };

            // URL-encodes uuid, the GUID stored under WOA_CFG_KEY_GUID, smsCode and the app id;
            // areaId and extParamIn are inserted as is. The query ends, for example, as
            // '&areaId=1&extParamIn=&clientVersion=0&endpointOS=PCClient'.
            this.Uri = "/autologin/verifyClientEx.shtm" + string.Format("?uuid={0}&guid={1}&smsCode={2}&appId={3}&areaId={4}&extParamIn={5}&clientVersion={6}&endpointOS={7}",
                HttpUtility.UrlEncode(uuid),
                HttpUtility.UrlEncode(StoreageUtil.TryToGetIsoValue<string>("WOA_CFG_KEY_GUID")),
                HttpUtility.UrlEncode(smsCode),
                HttpUtility.UrlEncode(OpenAPI.AppId),
                "1",
                string.Empty,
                HttpUtility.UrlEncode("0"),
                HttpUtility.UrlEncode("PCClient"));
        }
    }
}
