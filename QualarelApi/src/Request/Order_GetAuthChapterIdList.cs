/*
 * Sends rpid and bookid under "order.getauthchapteridlist" and decodes the reply into an
 * Api_StringResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Order_GetAuthChapterIdList : BaseRequest
	{
		public Order_GetAuthChapterIdList() : base()
		{
		}
		
		public Order_GetAuthChapterIdList(int rpid, int bookid) : base("order.getauthchapteridlist", 2, "protobuf", null, null, false, false)
		{
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_StringResponse GetResponse()
		{
			// A nonzero code or an empty body yields null; the code from HandleError distinguishes
			// the two.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_StringResponse>(response.result);
			}
			catch (Exception exception)
			{
				// Decoding errors are wrapped in QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
