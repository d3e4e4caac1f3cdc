/*
 * Sends rpid, bookid and a chapterids string under "order.getchapterorderinfo" and decodes the
 * reply into an Api_List_ChapterOrderInfo.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Order_GetChapterOrderInfo : BaseRequest
	{
		public Order_GetChapterOrderInfo() : base()
		{
		}
		
		public Order_GetChapterOrderInfo(int rpid, int bookid, string chapterIds) : base("order.getchapterorderinfo", 2, "protobuf", null, null, false, false)
		{
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
			// chapterIds is put as the caller's string with no parsing or checks here, so its
			// format is whatever the caller builds.
			list.Put("chapterids", chapterIds);
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_List_ChapterOrderInfo GetResponse()
		{
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_List_ChapterOrderInfo>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
