/*
 * Sends "book.syncauthorize" for a book, optionally with an authcode string, and decodes an
 * Api_List_Authorize. HandleError singles out BOOK_NOT_EXIST (100001), but returns it unchanged
 * like every other code.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_SyncAuthorize : BaseRequest
	{
		public Book_SyncAuthorize()
		{
			
		}
		public Book_SyncAuthorize(int rpid, int bookid) : base("book.syncauthorize", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		/// <summary>
		/// authCode is forwarded verbatim; if this is never called, the key is omitted.
		/// </summary>
		public void setAuthCode(string authCode)
		{
			this.list.Put("authcode", authCode);
		}
		public int HandleError()
		{
			switch (this.response.code)
			{
				case ApiCode.BOOK_NOT_EXIST:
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
