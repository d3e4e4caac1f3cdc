/*
 * Asks "book.getfreeauth" for a book's authorization, optionally for a chapter list, and decodes
 * an Api_List_Authorize. A refusal arrives in the code, as ApiCode.BOOK_NOT_FREE_AUTH (100002),
 * rather than as an exception.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetFreeAuth : BaseRequest
	{
		public Book_GetFreeAuth()
		{
			
		}
		public Book_GetFreeAuth(int rpid, int bookid) : base("book.getfreeauth", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		public void setChapterIds(string chapterIds)
		{
			this.list.Put("chapterids", chapterIds);
		}
		/// <summary>
		/// The BOOK_NOT_FREE_AUTH case leaves the code untouched, so 100002 is returned like any
		/// other code.
		/// </summary>
		public int HandleError()
		{
			switch (this.response.code)
			{
				case ApiCode.BOOK_NOT_FREE_AUTH:
				{
					
					break;
				}
			}
			return this.response.code;
		}
		public Api.Entity.Api_List_Authorize GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_Authorize>(this.response.result);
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
