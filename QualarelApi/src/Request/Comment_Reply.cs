/*
 * Posts a reply through "comment.reply" to the object identified by objid, with the reply text in
 * content, and decodes the server's answer into an Api_State.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Comment_Reply : BaseRequest
	{
		public Comment_Reply() : base()
		{
		}
		
		public Comment_Reply(int objid, string content) : base("comment.reply", 2, "protobuf", null, null, false, false)
		{
			list.Put("objid", string.Concat(objid));
			list.Put("content", content);
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_State GetResponse()
		{
			// Returns null without decoding when response.code is nonzero or the body is empty.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_State>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
