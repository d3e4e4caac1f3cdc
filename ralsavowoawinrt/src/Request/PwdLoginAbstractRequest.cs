/*
 * Builds the parameters shared by password logins. The constructor adds fixed client values and an
 * RSA signature to RequestSetting.ApiParams. Subclasses then add their DES-encrypted credentials,
 * and FillPwdRedirUri serializes everything into Uri. This order matters: Uri is a snapshot taken
 * when FillPwdRedirUri runs, so parameters added later are left out.
 */
using ralsavo.woa.winrt.Encrypt.DES;
using ralsavo.woa.winrt.Encrypt;
using ralsavo.woa.winrt.Entity;
using ralsavo.woa.winrt.utils;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 抽象的登录请求流程
    /// </summary>
    abstract class PwdLoginAbstractRequest : SingleRequest<PwdLoginEntity>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="requestCode">请求码</param>
        /// <param name="guid">客户端唯一标示</param>
        public PwdLoginAbstractRequest(string requestCode, string guid)
        {
            // A null requestCode or guid throws before any parameter is added.
            ThrowHelper.ThrowIfNull(requestCode, "requestCode");
            ThrowHelper.ThrowIfNull(guid, "guid");

            this.RequestSetting = new RequestSettings
            {
                BaseDomain = SDKConfig.BaseUri,
                Deserializer = new JsonDeserializer(),
                ContentType = EnumConvert.ToDescription<ResponseContentType>(ResponseContentType.TEXT_JSON)
            };
            // ApiParams is a SortedList, so Add throws on a duplicate key; subclasses must not add
            // any of these keys again.
            this.RequestSetting.ApiParams.Add("RequestCode", requestCode);
            this.RequestSetting.ApiParams.Add("appId", OpenAPI.AppId);
            this.RequestSetting.ApiParams.Add("AreaID", "1");
            this.RequestSetting.ApiParams.Add("GUID", guid);
            this.RequestSetting.ApiParams.Add("ExportIp", "127.0.0.1");
            this.RequestSetting.ApiParams.Add("clientVersion", "2.3.0");
            // Runs last in this constructor, so signature and pubKeyVersion are already present
            // when a subclass constructor body starts.
            this.FillSignatureParams(guid);
        }

        /// <summary>
        /// 填充请求帐号密码的示例
        /// </summary>
        protected void FillPwdRedirUri()
        {
            // Captures the query string at this moment, so call it only after every parameter has
            // been added.
            this.Uri = "/passport/login.shtm" + string.Format("?{0}", this.RequestSetting.GetOpenApiUrl());
        }

        /// <summary>
        /// 帐号密码加密
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        protected string DesEncrypt(string strIn)
        {
            // DES-encrypts with SDKConfig.PtDynamicKey, the same key that FillSignatureParams
            // folds into the signature.
            return SdkDesTools.EncryptStr2Str(strIn, SDKConfig.PtDynamicKey);
        }

        /// <summary>
        /// 填充signature参数
        /// </summary>
        /// <param name="guid"></param>
        private void FillSignatureParams(string guid)
        {
            ThrowHelper.ThrowIfNull(guid, "guid");

            // The version falls back to '1.0.0' when isolated storage has no stored value.
            var pubKeyVersion = StoreageUtil.TryToGetIsoValue<string>("WOA_CFG_KEY_PUBKEYVERSION", "1.0.0");
            // RSA-encrypts PtDynamicKey concatenated with guid, using the stored public key if
            // present or RsaHelper's default key otherwise.
            var signature = RsaHelper.Encrypt(SDKConfig.PtDynamicKey + guid, StoreageUtil.TryToGetIsoValue<string>("WOA_CFG_KEY_PUBKEY", RsaHelper.DefaultPublicKeyString));
            this.RequestSetting.ApiParams.Add("signature", signature);
            this.RequestSetting.ApiParams.Add("pubKeyVersion", pubKeyVersion);
        }
    }
}
