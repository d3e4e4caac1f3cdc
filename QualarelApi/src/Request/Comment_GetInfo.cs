/*
 * Requests "comment.getinfo" for one comment id and decodes the reply into an Api_CommentInfo;
 * HandleError returns the raw response.code for the caller to inspect.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Comment_GetInfo : BaseRequest
	{
		public Comment_GetInfo() : base()
		{
		}
		
		public Comment_GetInfo(int commentid) : base("comment.getinfo", 1, "protobuf", null, null, false, false)
		{
			list.Put("commentid", string.Concat(commentid));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_CommentInfo GetResponse()
		{
			// A nonzero code or a zero-length body returns null instead of decoding, so a null
			// result covers both cases.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_CommentInfo>(response.result);
			}
			catch (Exception exception)
			{
				// Malformed bytes surface as QualarelException with the original exception inside.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
