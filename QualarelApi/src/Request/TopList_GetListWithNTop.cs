using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 接口用于获得N个榜单信息
	/// </summary>
	public class TopList_GetListWithNTop : BaseRequest
	{
		/// <summary>
		/// No parameter is required here, so size, type and schema are all optional setters and the
		/// server applies its own defaults.
		/// </summary>
		public TopList_GetListWithNTop() : base("toplist.getlistwithntop", 1, "protobuf", null, null, false, false)
		{
		}
		/// <summary>
		/// 前N的榜单种子，范围：1-200
		/// </summary>
		public void setSize(int size)
		{
			// Documented range is 1 to 200; the value is sent as given without clamping.
			list.Put("size", size.ToString());
		}
		/// <summary>
		/// 榜单类型ID，可用形象分组图书榜，类型暂时有：
		/// （1）TOP_LIST_TYPE_UNKNOWN = "top_list_type_unknown",
		/// 未知类型
		/// （2）TOP_LIST_TYPE_REALTIME_HOT = "top_list_type_realtime_hot",
		/// 实时热门
		/// （3）TOP_LIST_TYPE_WEEK_CHARGE = "top_list_type_week_charge",
		/// 周收费排行
		/// （4）TOP_LIST_TYPE_WEEK_DOWNLOAD = "top_list_type_week_download",
		/// 周下载排行
		/// （5）TOP_LIST_TYPE_WEEK_COLLECT = "top_list_type_week_collect",
		/// 周收藏排行
		/// （6）TOP_LIST_TYPE_WEEK_FIND = "top_list_type_week_find",
		/// 周发现排行
		/// </summary>
		public void setType(string type)
		{
			// Type is sent as a raw string, so it must match one of the listed lowercase keys
			// exactly.
			list.Put("type", type);
		}
		/// <summary>
		/// 返回结构类型：有几类返回结构，就分别填入相应数值。
		/// 对应：0，全量结构。
		/// 1，basicinfo返回结构。包括：basicinfo部分信息
		/// 2，itemcontent返回结构。包括：basicinfo,itemcontent部分信息
		/// </summary>
		public void setSchema(int schema)
		{
			list.Put("schema", schema.ToString());
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_List_TopListInfo GetResponse()
		{
			Api_List_TopListInfo output;
			// Zero code with zero length returns null rather than an empty list.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_List_TopListInfo>(response.result);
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
