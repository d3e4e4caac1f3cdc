using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// Orders every chapter of a book; addtoshelf and channelid are optional.
	/// </summary>
	public class Order_OrderAllChapter : BaseRequest
	{
		public Order_OrderAllChapter() : base()
		{
		}
		
		public Order_OrderAllChapter(int rpid, int bookid) : base("order.orderallchapter", 2, "protobuf", null, null, false, false)
		{
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
		}
		
		public void setAddtoshelf(int addtoshelf)
		{
			// addtoshelf is an int sent as its decimal text.
			list.Put("addtoshelf", string.Concat(addtoshelf));
		}
		
		public void setChannelid(string channelid)
		{
			list.Put("channelid", channelid);
		}
		
		public int HandleError()
		{
			// Codes 100001 and 300001 to 300015 are listed but only break; every code, listed or
			// not, is returned unchanged to the caller.
			switch (response.code)
			{
				case 100001:
				case 300001:
				case 300002:
				case 300003:
				case 300004:
				case 300005:
				case 300006:
				case 300007:
				case 300008:
				case 300009:
				case 300010:
				case 300011:
				case 300012:
				case 300013:
				case 300014:
				case 300015:
				{
					break;
				}
			}
			return response.code;
		}
		
		public Api_List_ChapterOrderResp GetResponse()
		{
			// A nonzero code, listed or not, yields null.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_List_ChapterOrderResp>(response.result);
			}
			catch (Exception exception)
			{
				// Decoding failures are wrapped in QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
