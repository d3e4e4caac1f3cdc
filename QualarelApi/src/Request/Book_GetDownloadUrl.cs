/*
 * Requests "book.getdownloadurl" for a book, optionally limited to listed chapters. It decodes an
 * Api_List_PackageInfo, the same result type Book_GetAuthorizedUrl uses. Null comes back on a
 * non-zero code or an empty body.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetDownloadUrl : BaseRequest
	{
		public Book_GetDownloadUrl()
		{
			
		}
		public Book_GetDownloadUrl(int rpid, int bookid) : base("book.getdownloadurl", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		public void setChapterIds(string chapterIds)
		{
			this.list.Put("chapterids", chapterIds);
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_List_PackageInfo GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_PackageInfo>(this.response.result);
				}
				catch (Exception e)
				{
					throw new QualarelException("deserialize failed.", e);
				}
			}
			return null;
		}
	}
}
