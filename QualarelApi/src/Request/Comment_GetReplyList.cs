/*
 * Fetches the replies under one comment through "comment.getreplylist", with optional pageindex
 * and pagesize values, and decodes them into an Api_List_ReplyInfo. HandleError and GetResponse
 * both read the response left on the base request.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Comment_GetReplyList : BaseRequest
	{
		public Comment_GetReplyList() : base()
		{
		}
		
		public Comment_GetReplyList(int commentid) : base("comment.getreplylist", 1, "protobuf", null, null, false, false)
		{
			list.Put("commentid", string.Concat(commentid));
		}
		
		public void setPageIndex(int pageIndex)
		{
			// The paging keys are added only when these setters are called; the constructor puts
			// just commentid.
			list.Put("pageindex", string.Concat(pageIndex));
		}
		
		public void setPageSize(int pageSize)
		{
			list.Put("pagesize", string.Concat(pageSize));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_List_ReplyInfo GetResponse()
		{
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_List_ReplyInfo>(response.result);
			}
			catch (Exception exception)
			{
				// Decoding failures are wrapped in QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
