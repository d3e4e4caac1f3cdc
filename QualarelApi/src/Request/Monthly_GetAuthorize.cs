/*
 * Sends rpid and bookid under "monthly.getauthorize" and decodes the reply into an
 * Api_List_Authorize; HandleError returns the raw response.code.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Monthly_GetAuthorize : BaseRequest
	{
		public Monthly_GetAuthorize() : base()
		{
		}
		
		public Monthly_GetAuthorize(int rpid, int bookid) : base("monthly.getauthorize", 2, "protobuf", null, null, false, false)
		{
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_List_Authorize GetResponse()
		{
			// Null is returned, not thrown, for a nonzero code or an empty body; undecodable bytes
			// raise QualarelException.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_List_Authorize>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
