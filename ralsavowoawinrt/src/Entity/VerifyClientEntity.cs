using System;

namespace ralsavo.woa.winrt.Entity
{
    /// <summary>
    /// 一键获取登录token
    /// </summary>
    public class VerifyClientEntity : BaseEntity
    {
        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNo { get; set; }

        /// <summary>
        /// Token登录所获取的Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 客户端缓存Token可使用的最大时间
        /// </summary>
        public string TokenTime { get; set; }

        /// <summary>
        /// Guid
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// RSA公钥Key值
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// sp回传数据 
        /// </summary>
        public string ExtParamOut { get;set; }
    }
}
