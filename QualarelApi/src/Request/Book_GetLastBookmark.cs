/*
 * Reads the last bookmark through "book.getlastbookmark" and decodes an Api_List_BookmarkInfo.
 * Unlike most requests here, the parameterless constructor sets up the call. rpid and bookid are
 * added only through setters, and skipping one leaves that key out.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetLastBookmark : BaseRequest
	{
		public Book_GetLastBookmark() : base("book.getlastbookmark", 2, "protobuf", null, null, false, false)
		{
			
		}
		public void setRpid(int rpid)
		{
			this.list.Put("rpid", rpid.ToString());
		}
		public void setBookid(int bookid)
		{
			this.list.Put("bookid", bookid.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_List_BookmarkInfo GetResponse()
		{
			if (this.response.code == 0 && this.response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_BookmarkInfo>(this.response.result);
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
