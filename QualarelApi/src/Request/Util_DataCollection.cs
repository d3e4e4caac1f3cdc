using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// util.datacollection 数据收集接口提供上报数据给云中心
	/// 本接口能够接收如下类型的操作日志参数。
	/// （1）CHECK_UPDATE：登陆了云阅读APP，在后台自动检测升级 
	/// （2）CHECK_UPDATE_MANUALLY：登陆云阅读APP，设备主动点击“更新”检测升级 
	/// （3）SHELF_VIEW：登陆云阅读APP，查看“书架”页面 
	/// （4）SHELF_VIEW_CATALOG：登陆云阅读APP，查看“书架”页面（图书目录）
	/// （5）SHELF_VIEW_BOOKMARKS：登陆云阅读APP，查看“书架”页面(图书书签)
	/// （6）SHELF_VIEW_NOTES：登陆云阅读APP，查看“书架”页面(图书目录)(图书笔记)
	/// （7）DL_FILE_SUCCESS：下载目标文件完成
	/// （8）DL_FILE_INSTALL：安装下载的云阅读更新版本文件
	/// （9）BOOK_START_READING ：开始看某本书
	/// （10）BOOK_END_READING：看完某本书
	/// （11）LOGIN：登陆云阅读APP，进行登陆
	/// （12）LOGOUT：APP退出
	/// （13）VIEW_MAIN_PAGE：查看APP主页
	/// （14）VIEW_BORROW_PAGE：查看“借阅”页面
	/// （15）VIEW_BUYED_PAGE：查看“已购”页面
	/// （16）VIEW_LISTS_PAGE：查看“清单”页面
	/// （17）VIEW_PROPAGANDA_PAGE：查看“推广”页面
	/// （18）VIEW_RANKINGS_OVERALL_PAGE：查看“全站”榜单
	/// （19）VIEW_RANKINGS_CLASSIFIED_PAGE：查看“分类”榜单
	/// （20）VIEW_RANKINGS_NEW_BOOKS_PAGE：查看“新书”榜单
	/// （21）VIEW_PROPAGANDA_PAGE：查看“推广”页面
	/// （22）VIEW_PUSH_PAGE：查看“推送”页面
	/// （23）VIEW_RANKINGS_PAGE：查看“榜单”页面
	/// （24）VIEW_SEARCH_PAGE：查看“搜索”页面
	/// （25）VIEW_SETTING_PAGE：查看“设置”页面
	/// （26）VIEW_SHELF_PAGE：查看“书架”页面
	/// （27）VIEW_USER_PAGE：查看“用户”页面
	/// （28）PROMOTION_CLICK_TIMES：U点击一个推广值
	/// （29）SEARCH_KEY_WORD：U搜索关键字
	/// （30）LOAD_APP_TIME：云阅读APP进入页面加载时长
	/// （31）DOWNLOAD_BOOK：使用U客户端下载图书：bookid
	/// （32）PURCHASE_BOOK：使用U客户端购买图书：bookid
	/// （33）AUDIO_STOP_SYNTH：点击停止合成朗读音频按钮
	/// （34）LISTING_REMOVE：删除清单
	/// （35）BOOKSHELF_ADD_TO：添加图书到书架
	/// （36）NOTE_OR_MARK：添加笔记/标签
	/// （37）ADD_BOOK_OR_FILE：添加图书/友享文件
	/// （38）CATALOG_CLICK：点击采编
	/// （39）BOOK_REMOVE：删除图书
	/// （40）AUDIO_PASST_RESYNTH：点击再次合成音频文件播放按钮
	/// （41）USER_COMMUNITY_CLICK：用户访问个人社区
	/// </summary>
	public class Util_DataCollection : BaseRequest
	{
		/// <summary>
		/// Every field is an optional setter; an unset key is simply not sent.
		/// </summary>
		public Util_DataCollection() : base("util.datacollection", 0, "protobuf", null, null, false, false)
		{
		}
		/// <summary>
		/// 针对本次上传数据的动作名称，用逗号分隔。
		/// ACTION_VIEW_AC
		/// </summary>
		public void setAction(string action)
		{
			// Several action names from the list above may be joined with commas in one call.
			list.Put("action", action);
		}
		/// <summary>
		/// 应用的版本名称。
		/// versionName=阅读2.1正式版
		/// </summary>
		public void setVersionName(string versionName)
		{
			// Free-form display name, sent unchanged.
			list.Put("versionname", versionName);
		}
		/// <summary>
		/// 用于查找用户的imei（imei（International Mobile Equipment Identity）为国际移动设备识别码，
		/// 是区别移动设备的标志，储存在手机SIM卡中。可通过拨号键“* # 0 6 #”获取。
		/// 当然也可以通过手机设置，系统信息，状态，IMEI获得。）请参见云阅读其他接口的sessionID参数不为空时，
		/// 可确保可以取得该参数值。
		/// 例如：
		/// imei=345678900876345
		/// </summary>
		public void setImei(string imei)
		{
			// The device id goes out as given; the client does not check its format.
			list.Put("imei", imei);
		}
		/// <summary>
		/// 请求方的OS类型。参考：http://baike.baidu.com/view/1248.htm
		/// android
		/// </summary>
		public void setOs(string os)
		{
			// Expected values are lowercase names such as android.
			list.Put("os", os);
		}
		/// <summary>
		/// 当前APP的发布渠道。如：PC数字版。
		/// PC数字版，hp数字版
		/// </summary>
		public void setChannel(string channel)
		{
			// Release channel label, sent verbatim.
			list.Put("channel", channel);
		}
		/// <summary>
		/// 用于描述客户端的动作启动者，如：查看，编辑，合成，提交，同步等。
		/// </summary>
		public void setRemark(string remark)
		{
			// Describes who or what started the action, such as viewing or syncing.
			list.Put("remark", remark);
		}
		/// <summary>
		/// 请求方类别。
		/// clienttype=client
		/// </summary>
		public void setClientType(string clientType)
		{
			// Expected value is client.
			list.Put("clienttype", clientType);
		}
		/// <summary>
		/// 客户端的IP地址，ADL9009UW60100131上报该字段，以便跟踪客户端的合成情况。
		/// 203.0.113.10
		/// </summary>
		public void setClientip(string clientip)
		{
			// Address is sent as a plain string with no format check.
			list.Put("clientip", clientip);
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_State GetResponse()
		{
			Api_State output;
			// The reply carries only a state; null means an error code or an empty body.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_State>(response.result);
			}
			catch(Exception e)
			{
			throw new QualarelException("deserialize failed.", e);
			}
			}
			else
			{
			return null;
			}
			return output;
		}
	}
}
