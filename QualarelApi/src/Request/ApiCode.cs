namespace Qualarel.Api.Request
{
	/// <summary>
	/// Result codes the service returns in a reply. Zero is success, positive values are
	/// server-side errors grouped by range (100001 book, 200001 device, 300001 order, 600001 Apple,
	/// 700001 promotion, 800001 package), and negative values come from the SDK layer itself.
	/// </summary>
	public class ApiCode
	{
		#region common error code definition
		/// <summary>
		/// the call is completed successfully.
		/// </summary>
		public const int SUCCESS = 0;
		/// <summary>
		/// Sorting Server internal error, plz try again
		/// </summary>
		public const int SERVER_ERROR = 1;
		/// <summary>
		/// RALSAVO_PtServer error
		/// </summary>
		public const int RALSAVO_PT_SERVER_ERROR = 2;
		
		#endregion
		
		#region api.book error definition
		/// <summary>
		/// 不存在的bookid.
		/// </summary>
		public const int BOOK_NOT_EXIST = 100001;
		/// <summary>
		/// 书籍无法取得免费授权.
		/// </summary>
		public const int BOOK_NOT_FREE_AUTH = 100002;
		/// <summary>
		/// 书籍已经评价过.
		/// </summary>
		public const int BOOK_EVALUATED = 100003;
		/// <summary>
		/// 不能评价本人上传的书籍.
		/// </summary>
		public const int BOOK_EVALUATE_SELF = 100004;
		/// <summary>
		/// AES密钥不存在.
		/// </summary>
		public const int BOOK_AESKEY_NOT_EXIST = 100005;
		#endregion
		#region api.device error definition
		/// <summary>
		/// 设备提交的EkPwd，解密失败.
		/// </summary>
		public const int DEVICE_EKPWD_ERROR = 200001;
		/// <summary>
		/// 无效的设备类型.
		/// </summary>
		public const int DEVICE_INVALID_DEVICE_TYPE = 200002;
		/// <summary>
		/// 无效的授权类型（可能是服务器配置问题）.
		/// </summary>
		public const int DEVICE_INVALID_AUTH_TYPE = 200003;
		/// <summary>
		/// 无效的OA Token.
		/// </summary>
		public const int DEVICE_INVALID_OA_TOKEN = 200004;
		/// <summary>
		/// 设备验证失败.
		/// </summary>
		public const int DEVICE_AUTH_FAILED = 200005;
		/// <summary>
		/// OA服务器验证超时.
		/// </summary>
		public const int DEVICE_OA_VALIDATE_TIMEOUT = 200007;
		/// <summary>
		/// 设备证书无效
		/// </summary>
		public const int DEVICE_INVALID_CERTIFICATE = 200008;
		/// <summary>
		/// 设备序列号已经存在.
		/// </summary>
		public const int DEVICE_SN_EXISTING = 200009;
		/// <summary>
		/// 重复提交设备证书.
		/// </summary>
		public const int DEVICE_DUPLICATE_CERTIFICATE = 200010;
		/// <summary>
		/// 设备未激活（不允许下载.
		/// </summary>
		public const int DEVICE_NOT_ACTIVATE = 200011;
		/// <summary>
		/// 不存在的内容密钥（联系管理员.
		/// </summary>
		public const int CONTENTKEY_NOT_EXIST = 200012;
		/// <summary>
		/// 客户端验证challenge超时.
		/// </summary>
		public const int DEVICE_CHALLENGE_TIMEOUT = 200013;
		/// <summary>
		/// 拒绝访问（可能被加入黑名单.
		/// </summary>
		public const int DEVICE_DENIED = 200014;
		/// <summary>
		/// WOA：不存在的用户.
		/// </summary>
		public const int DEVICE_WOA_USER_NOT_EXIST = 200015;
		/// <summary>
		/// WOA：用户名、密码错误.
		/// </summary>
		public const int DEVICE_WOA_PWD_ERROR = 200016;
		/// <summary>
		/// WOA：校验码错误（四个独立服务商页面）.
		/// </summary>
		public const int DEVICE_WOA_VALID_CODE_ERROR = 200017;
		/// <summary>
		/// WOA：动态密码错误（易網通/多媒通用户）.
		/// </summary>
		public const int DEVICE_WOA_DYNAMIC_PWD_ERROR = 200018;
		#endregion
		#region api.order error definition
		/// <summary>
		/// 设备余额不足.
		/// </summary>
		public const int ORDER_BALANCE_LOW = 300001;
		/// <summary>
		/// 无效的计费类型.
		/// </summary>
		public const int ORDER_BILLING_TYPE_ERROR = 300002;
		/// <summary>
		/// 免费书.
		/// </summary>
		public const int ORDER_BOOK_FREE = 300003;
		/// <summary>
		/// 请不要重复购买整本.
		/// </summary>
		public const int ORDER_WHOLE_BOOK_PAID_ERROR = 300004;
		/// <summary>
		/// 一次只能购买一本书的整本.
		/// </summary>
		public const int ORDER_WHOLE_BOOK_PAY_ERROR = 300005;
		/// <summary>
		/// 该书只能按章购买.
		/// </summary>
		public const int ORDER_CHAPTER_PAY_ONLY = 300006;
		/// <summary>
		/// 授权的章节之前已全部购买.
		/// </summary>
		public const int ORDER_ALL_CHAPTER_PAID = 300007;
		/// <summary>
		/// 购买被设备厂商禁止，通常因设备余额不足.
		/// </summary>
		public const int ORDER_PAY_FORBIDDEN = 300008;
		/// <summary>
		/// 重复购书，服务器未确认.
		/// </summary>
		public const int ORDER_REPAY_PACKAGE = 300009;
		/// <summary>
		/// 出块失败.
		/// </summary>
		public const int ORDER_BLOCK_OUT = 300010;
		/// <summary>
		/// 支付回滚确认时失败.
		/// </summary>
		public const int ORDER_UNLOCKCONFIRM_ERROR = 300011;
		/// <summary>
		/// 支付回滚失败.
		/// </summary>
		public const int ORDER_UNLOCKROLLBACK_ERROR = 300012;
		/// <summary>
		/// 预扣款信息无效.
		/// </summary>
		public const int ORDER_PRELOCK_ERROR = 300013;
		/// <summary>
		/// 计费服务器忙.
		/// </summary>
		public const int ORDER_BILLINGSERVERBUSY = 300014;
		/// <summary>
		/// 授权失败，请稍候重试.
		/// </summary>
		public const int ORDER_AUTHLOG_ERROR = 300015;
		/// <summary>
		/// 计费未知错误.
		/// </summary>
		public const int ORDER_BILLINGTYPE_UNKNOWN = 300016;
		/// <summary>
		/// 一次不能购买超过5章.
		/// </summary>
		public const int ORDER_ERRBUYMULTICHAPTERS = 300017;
		/// <summary>
		/// 单次只能购买连续章节.
		/// </summary>
		public const int ORDER_SINGLECHAPTER_BILLINGTYPE = 300018;
		/// <summary>
		/// Deposit codes sit in the 303xxx band inside the order range, so a range test on
		/// 300001..399999 also catches them.
		/// </summary>
		public const int DEPOSIT_SMS_ERROR = 303113;
		public const int DEPOSIT_SNDACARD_ERROR = 303114;
		public const int DEPOSIT_MOBILE_ERROR = 303115;
		/// <summary>
		/// 异常代码.
		/// </summary>
		public const int ORDER_REMOTESERVERERROR = 399999;
		#endregion
		#region api.apple error definition
		/// <summary>
		/// 苹果IAP校验失败
		/// </summary>
		public const int IAP_VERIFY_FAILED = 600001;
		/// <summary>
		/// Invalid device token
		/// </summary>
		public const int APPLE_INVALID_DEVICE_TOKEN = 600003;
		/// <summary>
		/// Payload is too long
		/// </summary>
		public const int APPLE_PAYLOAD_TOO_LONG = 600004;
		/// <summary>
		/// Device token not exist
		/// </summary>
		public const int APPLE_TOKEN_NOT_EXIST = 600005;
		/// <summary>
		/// Illigal product id
		/// </summary>
		public const int IAP_ILLEGAL_PRODUCTID = 600006;
		/// <summary>
		/// Unknown Order, please try it later
		/// </summary>
		public const int APPLE_UNKNOWN_ORDER = 600007;
		
		#endregion
		#region api.book.promotion error definition
		/// <summary>
		/// 不合法的类型，取值范围1-6
		/// </summary>
		public const int INVALID_PROMOTION_TYPE = 700001;
		#endregion
		#region api.package error definition
		/// <summary>
		/// 不存在的书包
		/// </summary>
		public const int PKG_NOT_EXIST = 800001;
		/// <summary>
		/// 不在设备书包中
		/// </summary>
		public const int BOOK_NOT_IN_USER_PKG = 800002;
		/// <summary>
		/// 书包没有被购买
		/// </summary>
		public const int PKG_NOT_BUY = 800003;
		#endregion
		
		#region sdk error code defination
		/// <summary>
		/// Negative codes are raised on the client or API gateway side, never by a book, device or
		/// order handler, so callers can tell them apart by sign alone.
		/// </summary>
		public const int NOT_INIT = -99999;
		/// <summary>
		/// Carries no summary, so the reply code is its only meaning here.
		/// </summary>
		public const int UNKNOWN_USER = -1070;
		/// <summary>
		/// 签名验证错误
		/// </summary>
		public const int SIGN_CHECK_FAILED = -1060;
		/// <summary>
		/// invalid token
		/// </summary>
		public const int INVALID_TOKEN = -1050;
		/// <summary>
		/// token timeout
		/// </summary>
		public const int TOKEN_TIMEOUT = -1040;
		/// <summary>
		/// 参数解析错误
		/// </summary>
		public const int PARAMETER_PARSE_ERROR = -1030;
		/// <summary>
		/// Access denined
		/// reasons maybe :10003(ip deny),10006(do not act an away),1007(maybe over the num limited per day),1008(2012-02-01 Deleted)
		/// </summary>
		public const int ACCESS_DENIED = -1020;
		/// <summary>
		/// unknown method
		/// </summary>
		public const int UNKNOWN_METHOD = -1010;
		/// <summary>
		/// 请求参数错误
		/// </summary>
		public const int PARAMETER_ERROR = -1000;
        

		/// <summary>
		/// unknown error
		/// </summary>
		public const int UNKNOWN_ERROR = -1;
		/// <summary>
		/// Qualarel depends on system, network is not acceptable
		/// </summary>
		public const int NETWORK_ERROR = -2;
		
		#endregion
	}
}
