using System;

namespace ralsavo.woa.winrt.Entity
{
    /// <summary>
    /// 短信登录实体
    /// </summary>
    public class ConfigEntity
    {
        /// <summary>
        /// 结果，值为succ表示成功，其他值表示失败
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 会话ID
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// 公钥
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 短信回捞标志位，若回0或任意数字值表示无需回捞等待登录，回-1表示需等待登录，其他值事系统错误状态
        /// </summary>
        public string SMSLoginStatus { get; set; }
        /// <summary>
        /// 短信登录流水号
        /// </summary>
        public string SSN { get; set; }

        /// <summary>
        /// 多短信验证码登录流水号
        /// </summary>
        public string SSNList { get; set; }
        /// <summary>
        /// 发送短信的号码
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// guid超时时间
        /// </summary>
        public string GuidTime { get; set; }
        /// <summary>
        /// 短信秒回开关，默认为1开启
        /// </summary>
        public string FastCallback { get; set; }
        /// <summary>
        ///  短信强制登录开关，默认0未开启,1为开启
        /// </summary>
        public string StrongLogin { get; set; }

        /// <summary>
        /// 短信登录配置version
        /// </summary>
        public string configVersion { get; set; }
        /// <summary>
        /// 发送短信连接超时时间
        /// </summary>
        public string TimeoutToExp { get; set; }
        /// <summary>
        /// 回捞短信连接超时时间
        /// </summary>
        public string TimeoutReadSMS { get; set; }
        /// <summary>
        /// 登录连接超时时间
        /// </summary>
        public string TimeoutTryLogin { get; set; }
        /// <summary>
        /// 回捞短信休眠时间
        /// </summary>
        public string TimeReadSMS { get; set; }
        /// <summary>
        /// 登录休眠时间
        /// </summary>
        public string TimeTryLogin { get; set; }
        /// <summary>
        /// 绑定手机超时时间
        /// </summary>
        public string TimeoutBindMobile { get; set; }
        /// <summary>
        /// guid超时时间
        /// </summary>
        public string TimeoutGuid { get; set; }
        /// <summary>
        /// PreMobileLogin连接超时时间
        /// </summary>
        public string TimeoutPreMobileLoginProcess { get; set; }
        /// <summary>
        /// 用户反馈接口连接超时时间
        /// </summary>
        public string TimeoutMustLoginFeedback { get; set; }
        /// <summary>
        /// 第一次尝试休眠时间
        /// </summary>
        public string IntevalFirstTry { get; set; }
        /// <summary>
        /// 第一次之后尝试休眠时间
        /// </summary>
        public string IntevalNextTry { get; set; }
        /// <summary>
        /// 运营商多短信验证码第二次回捞的错峰时间
        /// </summary>
        public string IntervalReadSMS { get; set; }
        /// <summary>
        /// 国家码
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// RSA公钥key值
        /// </summary>
        public string PubKey { get; set; }
        /// <summary>
        /// RSA公钥key的版本号
        /// </summary>
        public string PubKeyVersion { get; set; }
    }
}
