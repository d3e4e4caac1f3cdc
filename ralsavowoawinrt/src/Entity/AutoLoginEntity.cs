namespace ralsavo.woa.winrt.Entity
{
    /// <summary>
    /// Shared result header for sign-in replies; every field stays a string exactly as the server
    /// sent it, so a missing node leaves the property null rather than failing the read.
    /// </summary>
    public class BaseEntity
    {
        /// <summary>
        /// 结果，head节点，值为succ表示成功，其他值表示失败
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 结果码，login节点，其返回值的含义可参考错误码列表
        /// </summary>
        public string ResultCode { get; set; }
        /// <summary>
        /// 结果描述,head节点，其返回值的含义可参考错误码列表
        /// </summary>
        public string ResultMsg { get; set; }

        /// <summary>
        /// Only the three header fields are printed, so the output is the same for every derived
        /// reply type and exposes none of their tokens or tickets.
        /// </summary>
        public override string ToString()
        {
            // Null fields format as empty text, so this never throws for a partly filled reply.
            return string.Format("[BaseEntity Result:{0} ResultCode:{1} ResultMsg:{2}]", this.Result, this.ResultCode, this.ResultMsg);
        }
    }

    /// <summary>
    /// 永久登录实体
    /// </summary>
    public class AutoLoginEntity : BaseEntity
    {
        /// <summary>
        /// 登录类型
        /// </summary>
        public string LoginType { get; set; }
        /// <summary>
        /// 用token登录后返回的token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 游戏appId
        /// </summary>
        public string AppId { get; set; }
        /// <summary>
        /// 游戏分区ID
        /// </summary>
        public string AreaId { get; set; }
        /// <summary>
        /// 是否已验证身份证
        /// </summary>
        public string IdCardChecked { get; set; }
        /// <summary>
        /// 验证用户登录密钥
        /// </summary>
        public string ProxyTicket { get; set; }
        /// <summary>
        /// PT的ID值，没有为空
        /// </summary>
        public string PtId { get; set; }
        /// <summary>
        /// 通行证ID值
        /// </summary>
        public string selravikId { get; set; }
        /// <summary>
        /// 是否已实名
        /// </summary>
        public string IdCard { get; set; }
        /// <summary>
        /// 登录时所用IP
        /// </summary>
        public string ClientIP { get; set; }
        /// <summary>
        /// 是否被封账号,如果为Y则该账号为被封账号
        /// </summary>
        public string ForbiddenAccount { get; set; }


        /// <summary>
        /// 是否是信息安全中心认证账号
        /// </summary>
        public string GoldenAccount { set; get; }
        /// <summary>
        /// 返回是否认可该账号为成年账号的结果，N表示非成年账号,F表示没有实名制的账号
        /// </summary>
        public string ADult { get; set; }
        /// <summary>
        /// 返回AppLing对成年用户的识别结果,F表示未实名制成年账号
        /// </summary>
        public string AppLingADult { get; set; }

        /// <summary>
        /// 是否是分享过来的新用户
        /// </summary>
        public string SpreadedUser { get; set; }
        /// <summary>
        /// 回复Y开启推送通知服务，该服务处于测试阶段
        /// </summary>
        public string OnlineSMSNotice { get; set; }
        /// <summary>
        /// 分享人的ID
        /// </summary>
        public string Spreader { get; set; }

        /// <summary>
        /// 游戏账号
        /// </summary>
        public string GameAccount { get; set; }

        /// <summary>
        /// eKey类型
        /// </summary>
        public string eKeyType { get; set; }

        /// <summary>
        /// eKey使用绑定,如绑定序列号和动态密码则返回1；如只绑定序列号则返回0
        /// </summary>
        public string eKeyBindFlag { get; set; }
        /// <summary>
        /// 校验客户端数据的签名
        /// </summary>
        public string ClientSignature { get; set; }
        /// <summary>
        /// eKey序列号
        /// </summary>
        public string eKeySN { get; set; }
        /// <summary>
        /// eCard类型
        /// </summary>
        public string eCardType { get; set; }
        /// <summary>
        /// eCard序列号
        /// </summary>
        public string eCardSN { get; set; }
        /// <summary>
        /// 校验该用户的输入，当该用户输入的为信任设备或区域时，该字段返回为相应的信任设备号或区域号，当该用户输入为账号ID时返回值为空
        /// </summary>
        public string InputAccount { get; set; }
        /// <summary>
        /// 返回Y表示已绑定eCard;N表示未绑定
        /// </summary>
        public string eCardBindFlag { get; set; }
        /// <summary>
        /// 返回Y表示已设置永久登录;N表示未设置永久登录
        /// </summary>
        public string AutoLoginFlag { get; set; }
        /// <summary>
        /// 返回Y表示已绑定动态口令语音U盾;N表示未绑定
        /// </summary>
        public string VocieBindFlag { get; set; }
        /// <summary>
        /// 动态口令语音U盾序列号
        /// </summary>
        public string VoiceSN { get; set; }
    }
}
