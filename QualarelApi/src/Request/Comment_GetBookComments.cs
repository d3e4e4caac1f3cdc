/*
 * Sends "comment.getbookcomments" for one book, identified by rpid and bookid, and decodes the
 * protobuf reply into an Api_List_CommentInfo. The paging setters add optional pageindex and
 * pagesize values to the same parameter list.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Comment_GetBookComments : BaseRequest
	{
		public Comment_GetBookComments() : base()
		{
		}
		
		public Comment_GetBookComments(int rpid, int bookid) : base("comment.getbookcomments", 1, "protobuf", null, null, false, false)
		{
			// string.Concat turns each int into its decimal text, so bookid 305 is sent as "305".
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
		}
		
		public void setPageIndex(int pageIndex)
		{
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
		
		public Api_List_CommentInfo GetResponse()
		{
			// A nonzero code or an empty body returns null rather than an exception, so null alone
			// doesn't tell the two cases apart.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_List_CommentInfo>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
