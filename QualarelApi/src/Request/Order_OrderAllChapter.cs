/*
 * Builds an "order.orderallchapter" request for the book given by rpid and bookid, with optional
 * addtoshelf and channelid values, and decodes a successful reply into an
 * Api_List_ChapterOrderResp. HandleError returns response.code for the caller to act on.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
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
			// addtoshelf is an int sent as decimal text, so 1 goes out as "1".
			list.Put("addtoshelf", string.Concat(addtoshelf));
		}
		
		public void setChannelid(string channelid)
		{
			list.Put("channelid", channelid);
		}
		
		public int HandleError()
		{
			// Sixteen order and book codes are listed, but each case only breaks, so every code,
			// listed or not, comes back unchanged.
			switch (response.code)
			{
				case ApiCode.BOOK_NOT_EXIST:
				case ApiCode.ORDER_BALANCE_LOW:
				case ApiCode.ORDER_BILLING_TYPE_ERROR:
				case ApiCode.ORDER_BOOK_FREE:
				case ApiCode.ORDER_WHOLE_BOOK_PAID_ERROR:
				case ApiCode.ORDER_WHOLE_BOOK_PAY_ERROR:
				case ApiCode.ORDER_CHAPTER_PAY_ONLY:
				case ApiCode.ORDER_ALL_CHAPTER_PAID:
				case ApiCode.ORDER_PAY_FORBIDDEN:
				case ApiCode.ORDER_REPAY_PACKAGE:
				case ApiCode.ORDER_BLOCK_OUT:
				case ApiCode.ORDER_UNLOCKCONFIRM_ERROR:
				case ApiCode.ORDER_UNLOCKROLLBACK_ERROR:
				case ApiCode.ORDER_PRELOCK_ERROR:
				case ApiCode.ORDER_BILLINGSERVERBUSY:
				case ApiCode.ORDER_AUTHLOG_ERROR:
				{
					break;
				}
			}
			return response.code;
		}
		
		public Api_List_ChapterOrderResp GetResponse()
		{
			// Null for a nonzero code or an empty body.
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
