/*
 * Builds a "book.cancelsubscribe" call from an rpid and a book id, and reads back an Api_State.
 * GetResponse checks only for a non-empty body, not the code. So a reply with a non-zero code can
 * still be decoded into a status object.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_CancelSubscribe : BaseRequest
	{
		public Book_CancelSubscribe()
		{
			
		}
		public Book_CancelSubscribe(int rpid, int bookid) : base("book.cancelsubscribe", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		/// <summary>
		/// The server code comes back unchanged; 0 matches ApiCode.SUCCESS.
		/// </summary>
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_State GetResponse()
		{
			if (response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_State>(this.response.result);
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
