/*
 * Asks "comment.getrate" for the book given by rpid and bookid and decodes the reply into an
 * Api_CommentRate.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Comment_GetRate : BaseRequest
	{
		public Comment_GetRate() : base()
		{
		}
		
		public Comment_GetRate(int rpid, int bookid) : base("comment.getrate", 1, "protobuf", null, null, false, false)
		{
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_CommentRate GetResponse()
		{
			// Null means the server reported a nonzero code or sent no bytes; HandleError's code
			// tells which of the two happened.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_CommentRate>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
