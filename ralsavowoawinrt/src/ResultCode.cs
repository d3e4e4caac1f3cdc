/*
 * Holds the SDK's result codes, session operation types and configuration key names as constants,
 * plus a table that maps each result code to a Chinese message for users. Result codes are
 * strings, so callers compare and look them up as text: success is the string "0", not the integer
 * 0. The static constructor fills the table before any member of the class is first used.
 */
using System.Collections.Generic;

namespace ralsavo.woa.winrt
{
    /// <summary>
    /// 错误码与配置键
    /// </summary>
    internal static class ResultCode
    {
        /// <summary>
        /// Server-side code kept apart from the SDK's own codes. It is the only result code here
        /// that Init does not add to MAP_ERROR_CODE, so an indexer lookup with it throws
        /// KeyNotFoundException and TryGetValue returns false.
        /// </summary>
        public const string SERVER_ERR_CODE_GUID_INVALID = "-10256103";
        /// <summary>
        /// Every value in this block is a distinct string, which Init relies on because
        /// Dictionary.Add throws ArgumentException on a duplicate key. A new code needs its own
        /// unique string and a matching Add call in Init.
        /// </summary>
        public const string ERR_CODE_SUCCESS = "0";
        public const string ERR_CODE_UNKNOWN = "-10801001";
        public const string ERR_CODE_FAIL = "-10801002";
        public const string ERR_CODE_NET_ERROR = "-10801003";
        public const string ERR_CODE_WAITING_FOR_SMS = "-10801011";
        public const string ERR_CODE_PROCESSING_LOGIN = "-10801021";
        public const string ERR_CODE_NO_SIM = "-10801004";
        public const string ERR_CODE_NEED_EKEY = "-10801010";
        public const string ERR_CODE_NEED_A8EKEY = "-10801020";
        public const string ERR_CODE_NEED_ECARD = "-10801030";
        public const string ERR_CODE_NO_AUTO_LOGIN_TOKEN = "-10801005";
        public const string ERR_CODE_SEND_SMS_FAIL = "-10801006";
        public const string ERR_CODE_NEED_INPUT_MOBILE = "-10801101";
        public const string ERR_CODE_NEED_INPUT_VALIDATE_CODE = "-10801102";
        public const string ERR_CODE_NEED_PT_LOGIN = "-10801103";
        public const string ERR_CODE_SDK_NOT_INIT = "-10801099";
        public const string ERR_CODE_NEED_MOBILE_LOGIN = "-10801007";
        public const string ERR_CODE_SERVICE_INVALID = "-10801008";
        public const string ERR_CODE_NEED_INPUT_USER_ID = "-10801104";
        public const string ERR_CODE_SIM_OPERATOR_NOT_CN = "-10801009";
        public const string ERR_CODE_TIMEOUT = "-10801012";
        public const string ERR_CODE_SIM_INVALID = "-10801013";
        public const string ERR_CODE_NETWORK_OPERATOR_NOT_CN = "-10801014";
        public const string ERR_CODE_SIM_CARD_NOT_CN = "-10801015";
        public const string ERR_CODE_MOBILE_CAN_NOT_SEND_SMS = "-10801016";
        public const string ERR_CODE_BEEN_CANCELED = "-10801017";
        public const string ERR_CODE_NO_PERMISSION_SEND_SMS = "-10801603";
        public const string ERR_CODE_NO_NET = "-10801303";
        public const string ERR_CODE_HTTP_SOCKET_FAIL = "-10801304";
        public const string ERR_CODE_HTTP_CODE_ERROR = "-10801305";
        public const string ERR_CODE_HTTP_RESPONSE_ERROR = "-10801306";
        public const string ERR_CODE_HTTP_EXCEPTION = "-10801307";
        public const string ERR_CODE_HTTP_RESPONSE_ERROR_WIFI = "-10801308";
        public const string ERR_CODE_EXIST_SERVICE_RUNNING = "-10801019";
        public const string ERR_CODE_EXIST_AUTO_TOKEN = "-10801022";
        public const string ERR_CODE_PARAMETER_INVALID = "-10801023";
        public const string ERR_CODE_READ_SMS_DENIED = "-10801024";
        public const string ERR_CODE_AUTO_LOGIN_TOKEN_REMOVE = "-10801025";
        public const string ERR_CODE_FAST_LOGIN_UNKNOWNTYPE_CB = "-10801026";
        public const string ERR_CODE_FAST_LOGIN_UNKNOWNTYPE_EKEY = "-10801027";
        public const string ERR_CODE_FAST_LOGIN_UNKNOWNTYPE_ECARD = "-10801028";
        public const string ERR_CODE_SESSION_GEN_FAIL = "-10801029";

        /// <summary>
        /// Integer operation types numbered 0 to 4 with no gaps; unlike the result codes above,
        /// these are ints rather than strings.
        /// </summary>
        internal const int SESSIONID_OPTYPE_MOBILELOGIN = 0;
        internal const int SESSIONID_OPTYPE_MOBILE_AUTOLOGIN = 1;
        internal const int SESSIONID_OPTYPE_PTLOGIN = 2;
        internal const int SESSIONID_OPTYPE_EXPLOGIN = 3;
        internal const int SESSIONID_OPTYPE_EXPAUTOLOGIN = 4;

        /// <summary>
        /// Key names for stored configuration values. SDKUtil.GetEncryptKey reads the value under
        /// CFG_KEY_ENCRYPT_KEY. The full string, including its WOA_ prefix, is the key.
        /// </summary>
        internal const string CFG_KEY_MOBILE_AUTO_LOGIN_TOKEN = "WOA_CFG_KEY_MOBILE_AUTO_LOGIN_TOKEN";
        internal const string CFG_KEY_GUID = "WOA_CFG_KEY_GUID";
        internal const string CFG_KEY_ENCRYPT_KEY = "WOA_CFG_KEY_ENCRYPT_KEY";
        internal const string CFG_KEY_MOBILE_NUM = "WOA_CFG_KEY_MOBILE_NUM";
        internal const string CFG_KEY_PUBKEY = "WOA_CFG_KEY_PUBKEY";
        internal const string CFG_KEY_PUBKEYVERSION = "WOA_CFG_KEY_PUBKEYVERSION";
        internal const string CFG_LOGIN_GUID = "WOA_CFG_LOGIN_GUID";
        internal const string CFG_LOGIN_KEYWORD = "WOA_CFG_LOGIN_KEYWORD";
        internal const string CFG_LOGIN_SESSIONKEY = "WOA_CFG_LOGIN_SESSIONKEY";
        internal const string CFG_LOGIN_TEMP_SESSIONKEY = "WOA_CFG_LOGIN_TEMP_SESSIONKEY";
        internal const string CFG_LOGIN_SERIALNUM = "WOA_CFG_LOGIN_SERIALNUM";

        /// <summary>
        /// Public and mutable, so any caller can change it after initialization. As built, it holds
        /// one entry per ERR_CODE constant, 42 in all.
        /// </summary>
        public static Dictionary<string, string> MAP_ERROR_CODE;

        /// <summary>
        /// Runs once before the first access to any static member. It creates the dictionary first
        /// because Init fills the existing instance.
        /// </summary>
        static ResultCode()
        {
            MAP_ERROR_CODE = new Dictionary<string, string>();
            Init();
        }

        private static void Init()
        {
            // Clearing first makes Init repeatable; on a second run without it, Dictionary.Add
            // would meet keys already present and throw ArgumentException.
            MAP_ERROR_CODE.Clear();
            MAP_ERROR_CODE.Add(ERR_CODE_SUCCESS, "成功");
            MAP_ERROR_CODE.Add(ERR_CODE_UNKNOWN, "未知错误");
            MAP_ERROR_CODE.Add(ERR_CODE_FAIL, "处理失败");
            MAP_ERROR_CODE.Add(ERR_CODE_NET_ERROR, "网络异常");
            MAP_ERROR_CODE.Add(ERR_CODE_WAITING_FOR_SMS, "等待安全校验");
            MAP_ERROR_CODE.Add(ERR_CODE_PROCESSING_LOGIN, "示例通行证登录中");
            MAP_ERROR_CODE.Add(ERR_CODE_NO_SIM, "没有SIM卡");
            MAP_ERROR_CODE.Add(ERR_CODE_NEED_EKEY, "需要密宝验证");
            MAP_ERROR_CODE.Add(ERR_CODE_NEED_A8EKEY, "需要A8密宝验证");
            MAP_ERROR_CODE.Add(ERR_CODE_NEED_ECARD, "需要安全卡验证");
            MAP_ERROR_CODE.Add(ERR_CODE_NO_AUTO_LOGIN_TOKEN, "没有自动登录标识");
            MAP_ERROR_CODE.Add(ERR_CODE_SEND_SMS_FAIL, "发送短信失败");
            MAP_ERROR_CODE.Add(ERR_CODE_NEED_INPUT_MOBILE, "需要输入手机号码");
            MAP_ERROR_CODE.Add(ERR_CODE_NEED_INPUT_VALIDATE_CODE, "需要输入验证码");
            MAP_ERROR_CODE.Add(ERR_CODE_NEED_PT_LOGIN, "请先使用通行证登录");
            MAP_ERROR_CODE.Add(ERR_CODE_SDK_NOT_INIT, "SDK没有初始化");
            MAP_ERROR_CODE.Add(ERR_CODE_NEED_MOBILE_LOGIN, "请先使用本机号码登录");
            MAP_ERROR_CODE.Add(ERR_CODE_SERVICE_INVALID, "其他服务正在运行,请稍候重试");
            MAP_ERROR_CODE.Add(ERR_CODE_NEED_INPUT_USER_ID, "需要输入通行证");
            MAP_ERROR_CODE.Add(ERR_CODE_SIM_OPERATOR_NOT_CN, "SIM卡所属运营商不是国内的");
            MAP_ERROR_CODE.Add(ERR_CODE_TIMEOUT, "超时");
            MAP_ERROR_CODE.Add(ERR_CODE_SIM_INVALID, "SIM卡无效");
            MAP_ERROR_CODE.Add(ERR_CODE_NETWORK_OPERATOR_NOT_CN, "网络运营商不是国内的");
            MAP_ERROR_CODE.Add(ERR_CODE_SIM_CARD_NOT_CN, "SIM卡不是国内的");
            MAP_ERROR_CODE.Add(ERR_CODE_MOBILE_CAN_NOT_SEND_SMS, "无法上行短信");
            MAP_ERROR_CODE.Add(ERR_CODE_BEEN_CANCELED, "被取消");
            MAP_ERROR_CODE.Add(ERR_CODE_NO_PERMISSION_SEND_SMS, "应用程序禁止发送短信");
            MAP_ERROR_CODE.Add(ERR_CODE_NO_NET, "手机没有联网");
            // The four HTTP failure codes share one message, so the text alone cannot tell them
            // apart; callers that must distinguish them have to keep the code.
            MAP_ERROR_CODE.Add(ERR_CODE_HTTP_SOCKET_FAIL, "网络连接异常，请检测您的网络是否连接正常");
            MAP_ERROR_CODE.Add(ERR_CODE_HTTP_CODE_ERROR, "网络连接异常，请检测您的网络是否连接正常");
            MAP_ERROR_CODE.Add(ERR_CODE_HTTP_RESPONSE_ERROR, "网络连接异常，请检测您的网络是否连接正常");
            MAP_ERROR_CODE.Add(ERR_CODE_HTTP_EXCEPTION, "网络连接异常，请检测您的网络是否连接正常");
            MAP_ERROR_CODE.Add(ERR_CODE_HTTP_RESPONSE_ERROR_WIFI, "wifi连接异常,请检测你的网络");
            MAP_ERROR_CODE.Add(ERR_CODE_EXIST_SERVICE_RUNNING, "已经有其他服务在运行,请稍候再试");
            MAP_ERROR_CODE.Add(ERR_CODE_EXIST_AUTO_TOKEN, "已经存在自动登录标识");
            MAP_ERROR_CODE.Add(ERR_CODE_PARAMETER_INVALID, "参数无效");
            MAP_ERROR_CODE.Add(ERR_CODE_READ_SMS_DENIED, "无法读取短信内容");
            MAP_ERROR_CODE.Add(ERR_CODE_AUTO_LOGIN_TOKEN_REMOVE, "自动登录标识被清除");
            MAP_ERROR_CODE.Add(ERR_CODE_FAST_LOGIN_UNKNOWNTYPE_CB, "快速登录执行sessionid回调当前type未知");
            MAP_ERROR_CODE.Add(ERR_CODE_FAST_LOGIN_UNKNOWNTYPE_EKEY, "快速登录执行ekey回调当前type未知");
            MAP_ERROR_CODE.Add(ERR_CODE_FAST_LOGIN_UNKNOWNTYPE_ECARD, "快速登录执行ecard回调当前type未知");
            MAP_ERROR_CODE.Add(ERR_CODE_SESSION_GEN_FAIL, "sessionid生成失败");
        }
    }
}
