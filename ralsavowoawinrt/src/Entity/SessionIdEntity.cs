namespace ralsavo.woa.winrt.Entity
{
    /// <summary>
    /// WOA Session ID
    /// </summary>
    public class SessionIdEntity
    {
        /// <summary>
        /// 操作类型，有效值为1或2。1-表示本请求用于通行证WPF用户打开网站登录来构造sessionId；2-表示本请求用于通行证WP用户打开网站登录来构造sessionId
        /// </summary>
        public int optype { get; set; }

        /// <summary>
        /// 是否有外部存储卡，有效值：0、1。外部存储卡为用户可自由拆卸更改的存储卡
        /// </summary>
        public int hasSDCard { get; set; }

        /// <summary>
        /// 代表一个会话的guid。由接口生成，获取后需要加密后存入浏览器的cookie，再传入
        /// </summary>
        public string sessionId { get; set; }

        /// <summary>
        /// 当前手机唯一标识。当用户首次安装游戏时由某个库生成，并持久化存储在未拆卸的内部存储卡上，安装通行证时被覆盖。如果内部存储卡因故损坏或者被拆卸更换则uuid会变。为向下兼容，有效长度为最大10个数字。
        /// </summary>
        public string uuid { get; set; }

        /// <summary>
        /// 人机验证码验证返回的guid。验证成功由验证码系统返回，验证失败由本接口返回，然后调用本登录接口的程序做其他处理
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// 用于免输入手机号登录
        /// </summary>
        public string phoneNo { get; set; }

        /// <summary>
        /// 用户通行证ID
        /// </summary>
        public string selravikId { get; set; }

        /// <summary>
        /// 用户通行证登录Token
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// 游戏客户端应用的版本号，形如1.0.101.030
        /// </summary>
        public string clientVersion { get; set; }

        /// <summary>
        /// 终端的OS信息，形如"Android OS,200,0","Windows Phone OS,+7.0,+8.0"，来在统计日志中使用。这个参数必须符合引号中的指定格式。
        /// </summary>
        public string endpointOS { get; set; }

        /// <summary>
        /// 客户端SIM卡的IMSI，有则填无则留空
        /// </summary>
        public string imsi { get; set; }

        /// <summary>
        /// 客户端手机的IMEI，有则填无则留空
        /// </summary>
        public string imei { get; set; }

        /// <summary>
        /// 游戏AppId
        /// </summary>
        public string appId { get; set; }

        /// <summary>
        /// 游戏客户端所在的默认分区号
        /// </summary>
        public string areaId { get; set; }

        /// <summary>
        /// Sent values are strings except optype and hasSDCard, which default to 0 when not set.
        /// </summary>
        public string smsCode { get; set; }
    }
}
