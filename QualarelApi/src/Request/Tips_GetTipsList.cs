using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 通用接口：获得小助手热门搜索、大家都在搜、搜索框提示key List接口。
	/// </summary>
	public class Tips_GetTipsList : BaseRequest
	{
		/// <summary>
		/// Parameterless form sends no method name or parameters; it exists for callers that fill
		/// the request in some other way.
		/// </summary>
		public Tips_GetTipsList() : base()
		{
		}
		/// <summary>
		/// 通用接口：获得小助手热门搜索、大家都在搜、搜索框提示key List接口。
		/// </summary>
		public Tips_GetTipsList(int typeid) : base("tips.gettipslist", 1, "protobuf", null, null, false, false)
		{
			// Every parameter is sent as a string, so numeric values go through ToString here.
			list.Put("typeid", typeid.ToString());
		}
		/// <summary>
		/// 请求页码，0表示第一页，提示起步值是0。
		/// </summary>
		public void setPageIndex(int pageIndex)
		{
			list.Put("pageindex", pageIndex.ToString());
		}
		/// <summary>
		/// 每页请求数。
		/// </summary>
		public void setPageSize(int pageSize)
		{
			list.Put("pagesize", pageSize.ToString());
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_List_TipsInfo GetResponse()
		{
			Api_List_TipsInfo output;
			// A zero code with an empty body counts as "no data" and yields null, the same as a
			// failure code; callers must check HandleError to tell these apart.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_List_TipsInfo>(response.result);
			}
			catch(Exception e)
			{
			// Any decoding failure is wrapped so callers only need to catch QualarelException.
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
