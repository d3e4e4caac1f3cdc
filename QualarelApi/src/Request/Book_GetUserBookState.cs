/*
 * Asks "book.getuserbookstate" for the state of several books named in one id string, and decodes
 * an Api_List_UserBookState. The string goes through unchanged. Any non-zero code makes
 * GetResponse return null without reading the body.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetUserBookState : BaseRequest
	{
		public Book_GetUserBookState()
		{
			
		}
		public Book_GetUserBookState(string bookids) : base("book.getuserbookstate", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("bookids", bookids);
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_List_UserBookState GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_UserBookState>(this.response.result);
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
