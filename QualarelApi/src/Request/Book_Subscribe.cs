/*
 * Subscribes to a book through "book.subscribe", with an optional cflag integer, and returns the
 * status as an Api_State. Like Book_CancelSubscribe, it decodes any non-empty body whatever the
 * code, so a failed call can still yield a status object.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_Subscribe : BaseRequest
	{
		public Book_Subscribe()
		{
			
		}
		public Book_Subscribe(int rpid, int bookid) : base("book.subscribe", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		public void setCflag(int cflag)
		{
			this.list.Put("cflag", cflag.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_State GetResponse()
		{
			if (this.response.length > 0)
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
