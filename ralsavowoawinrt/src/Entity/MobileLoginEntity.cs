using System;

namespace ralsavo.woa.winrt.Entity
{
    /// <summary>
    /// 短信登录实体
    /// </summary>
    public class MobileLoginEntity : BaseEntity
    {
        /// <summary>
        /// 会话ID
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// RSA公钥Key值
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
        public string FastCallBack { get; set; }      
    }

    
}
