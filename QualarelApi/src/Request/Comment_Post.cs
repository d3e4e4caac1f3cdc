/*
 * Posts a comment on a book through "comment.post", sending title, rpid, bookid and content, plus
 * an optional rate set by setRate. The reply decodes into an Api_State.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Comment_Post : BaseRequest
	{
		public Comment_Post() : base()
		{
		}
		
		public Comment_Post(string title, int rpid, int bookid, string content) : base("comment.post", 2, "protobuf", null, null, false, false)
		{
			// title and content are put exactly as given, while the two ids go through
			// string.Concat, so rpid 7 becomes "7".
			list.Put("title", title);
			list.Put("rpid", string.Concat(rpid));
			list.Put("bookid", string.Concat(bookid));
			list.Put("content", content);
		}
		
		public void setRate(int rate)
		{
			list.Put("rate", string.Concat(rate));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_State GetResponse()
		{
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
				// A bad payload raises QualarelException wrapping the decoder error.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
