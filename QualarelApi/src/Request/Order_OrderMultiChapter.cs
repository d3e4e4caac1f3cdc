/*
 * Builds an "order.ordermultichapter" request for the book given by rpid and bookid; chapterids,
 * channelid, ordernum and addtoshelf are optional and are added only by their setters. A
 * successful reply decodes into an Api_List_ChapterOrderResp.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Order_OrderMultiChapter : BaseRequest
	{
		public Order_OrderMultiChapter() : base()
		{
		}
		
		public Order_OrderMultiChapter(int rpid, int bookid) : base("order.ordermultichapter", 2, "protobuf", null, null, false, false)
		{
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
		}
		
		public void setChapterIds(string chapterIds)
		{
			// The chapter id string is passed as given, with no parsing here.
			list.Put("chapterids", chapterIds);
		}
		
		public void setChannelid(string channelid)
		{
			list.Put("channelid", channelid);
		}
		
		public void setOrderNum(int orderNum)
		{
			// ordernum goes out as decimal text, so 5 is sent as "5".
			list.Put("ordernum", string.Concat(orderNum));
		}
		
		public void setAddtoshelf(int addtoshelf)
		{
			list.Put("addtoshelf", string.Concat(addtoshelf));
		}
		
		public int HandleError()
		{
			int code = response.code;
			// The list holds seventeen codes, the sixteen of the all-chapter order plus
			// UNKNOWN_USER, but each case only breaks, so HandleError returns response.code
			// unchanged for all values.
			switch (code)
			{
				case ApiCode.UNKNOWN_USER:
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
			// Null for a nonzero code or an empty body; decoding errors become QualarelException.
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
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
