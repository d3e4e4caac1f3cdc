/*
 * Defines the config service's operation codes and builds the request that obtains client
 * configuration from /config/obtain.shtm. All parameters go into RequestSetting.ApiParams and are
 * serialized into Uri in the constructor.
 */
using ralsavo.woa.winrt.Entity;
using ralsavo.woa.winrt.utils;
using ralsavo.woa.winrt.Interfaces;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// OPType
    /// </summary>
    enum OPType : int
    {
        GetGUID = 0,                  //获取终端唯一标识
        SaveGUID = 1,           //保存终端唯一标识
        NoBegin = 3,                  //Begin前面的部分
        NoEnd = 4,                    //End后面的部分
        NoUpdate = 5,                 //更新GUID
        GetAll = 6,                    //首次初始化客户端
        ChangeAKSK = 8,                   //改变应用KEY
    }

    /// <summary>
    /// 读取配置
    /// </summary>
    class ReadConfigRequest : SingleRequest<ConfigEntity>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="appId">appId</param>
        public ReadConfigRequest(string appId)
        {
            this.RequestSetting = new RequestSettings
            {
                BaseDomain = SDKConfig.BaseUri,
                Deserializer = new JsonDeserializer(),
                ContentType = EnumConvert.ToDescription<ResponseContentType>(ResponseContentType.TEXT_JSON)
            };
            this.RequestSetting.ApiParams.Add("configVersion", "0");
            this.RequestSetting.ApiParams.Add("appId", appId);
            this.RequestSetting.ApiParams.Add("imsi", string.Empty);
            this.RequestSetting.ApiParams.Add("smsp", string.Empty);
            this.RequestSetting.ApiParams.Add("spcode", string.Empty);
            // Sends the numeric value of OPType.GetGUID, so the query carries optype=0.
            this.RequestSetting.ApiParams.Add("optype", ((int)OPType.GetGUID).ToString());
            this.RequestSetting.ApiParams.Add("clientVersion", "2.3.0");
            this.RequestSetting.ApiParams.Add("endpointOS", "PCClient");
            // Sends the locally stored public key version, or '1.0.0' if none is stored, the same
            // source PwdLoginAbstractRequest uses next to its signature.
            this.RequestSetting.ApiParams.Add("pubKeyVersion", StoreageUtil.TryToGetIsoValue<string>("WOA_CFG_KEY_PUBKEYVERSION", "1.0.0"));
            // Uri is computed from the parameters here; changes to ApiParams after construction do
            // not update it.
            this.Uri = "/config/obtain.shtm" + string.Format("?{0}", this.RequestSetting.GetOpenApiUrl());
        }
    }
}
