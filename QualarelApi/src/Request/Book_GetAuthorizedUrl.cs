/*
 * Requests "book.getauthorizedurl" for a book in a given bookformat, optionally narrowed to
 * chapter ids, and decodes an Api_List_PackageInfo. The error code is returned untouched, and the
 * body is read only when the code is zero.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetAuthorizedUrl : BaseRequest
	{
		public Book_GetAuthorizedUrl()
		{
			
		}
		public Book_GetAuthorizedUrl(int rpid, int bookid, int bookformat) : base("book.getauthorizedurl", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
			this.list.Put("bookformat", bookformat.ToString());
		}
		/// <summary>
		/// Takes the ids as one preformatted string and forwards it without splitting or checking
		/// it.
		/// </summary>
		public void setChapterids(string chapterids)
		{
			this.list.Put("chapterids", chapterids);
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
