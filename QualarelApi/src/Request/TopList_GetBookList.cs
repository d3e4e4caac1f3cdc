/*
 * Builds a toplist.getbooklist call for one chart's books. The constructor names the method and
 * stores toplistid, optional setters add paging and schema to the shared parameter list, and
 * GetResponse decodes a successful protobuf payload into an Api_List_BookInfo.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 接口用于取得一个榜单的图书列表信息
	/// </summary>
	public class TopList_GetBookList : BaseRequest
	{
		/// <summary>
		/// Passes nothing to the base, so no method name or toplistid is set; only the int overload
		/// prepares a real call.
		/// </summary>
		public TopList_GetBookList() : base()
		{
		}
		/// <summary>
		/// 接口用于取得一个榜单的图书列表信息
		/// </summary>
		public TopList_GetBookList(int toplistid) : base("toplist.getbooklist", 1, "protobuf", null, null, false, false)
		{
			list.Put("toplistid", toplistid.ToString());
		}
		/// <summary>
		/// 页码（页码起始值为0）
		/// </summary>
		public void setPageIndex(int pageIndex)
		{
			list.Put("pageindex", pageIndex.ToString());
		}
		/// <summary>
		/// 每页条数
		/// </summary>
		public void setPageSize(int pageSize)
		{
			list.Put("pagesize", pageSize.ToString());
		}
		/// <summary>
		/// 返回结构类型：有几类返回结构，就分别填入相应数值。
		/// 对应：0，全量结构。包括：basicbookinfo、copyrightbookinfo、carrierbookinfo、resourcebookinfo、listingbookinfo五部分
		/// 1，basicbookinfo返回结构。包括：basicbookinfo部分信息
		/// 2，copyrightbookinfo返回结构。包括：basicbookinfo,copyrightbookinfo部分信息
		/// 3，carrierbookinfo返回结构。包括：basicbookinfo,carrierbookinfo部分信息
		/// 4，resourcebookinfo返回结构。包括：basicbookinfo,resourcebookinfo部分信息
		/// 5，listingbookinfo返回结构。包括：basicbookinfo,listingbookinfo部分信息
		/// 
		/// 注意：
		/// 全量结构可能不包含部分字段，因为已发布流程中，图书在最终发布时，所有状态需要是云中心处理后的结束状态。
		/// 比如：图书状态值
		/// 0，图书新上传到服务器
		/// 1，处理图书EPUB加密中
		/// 2，处理图书EPUB加密完成
		/// 3，上传云中心准备中
		/// 4，上传云中心进行中
		/// 5，上传云中心完成
		/// 6，图书版权信息同步中
		/// 7，图书版权信息已同步
		/// 8，图书内容文件同步中
		/// 9，图书全部信息同步完成（此状态下，图书信息为最终结果状态）
		/// 
		/// 建议：
		/// 而如果需要实时查询图书信息时，应当采用5，也就是listingbookinfo返回类型请求，它才是获得全量数据。
		/// </summary>
		public void setSchema(int schema)
		{
			list.Put("schema", schema.ToString());
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_List_BookInfo GetResponse()
		{
			Api_List_BookInfo output;
			// Null comes back both for a nonzero code and for an empty successful body, and
			// callers tell them apart through HandleError. For example, code 0 with length 0
			// yields null, not an empty list.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_List_BookInfo>(response.result);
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
