/*
 * Sends rpid and bookid, and an optional start chapter id, under "order.getunpaidchapterinfo",
 * decoding the reply into the same Api_List_ChapterOrderInfo type used by the chapter order info
 * request.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Order_GetUnpaidChapterInfo : BaseRequest
	{
		public Order_GetUnpaidChapterInfo() : base()
		{
		}
		
		public Order_GetUnpaidChapterInfo(int rpid, int bookid) : base("order.getunpaidchapterinfo", 2, "protobuf", null, null, false, false)
		{
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
		}
		
		public void setStartChapterId(int startChapterId)
		{
			// Added only when called; the int goes out as decimal text, so 120 becomes "120".
			list.Put("startchapterid", string.Concat(startChapterId));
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
				// Bad bytes raise QualarelException with the cause.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
