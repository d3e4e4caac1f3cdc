/*
 * Lists subscribed books through "book.getsubscribedbooks" and decodes an Api_List_BookInfo. No
 * book-specific parameter is added, only an optional schema integer. Null comes back on a non-zero
 * code or an empty body.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetSubscribedBooks : BaseRequest
	{
		public Book_GetSubscribedBooks() : base("book.getsubscribedbooks", 2, "protobuf", null, null, false, false)
		{
			
		}
		public void setSchema(int schema)
		{
			this.list.Put("schema", schema.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_List_BookInfo GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_BookInfo>(this.response.result);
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
