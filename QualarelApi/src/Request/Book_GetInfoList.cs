/*
 * Fetches "book.getinfolist" for several books at once and decodes an Api_List_BookInfo. All the
 * ids travel as the one string given to the constructor, forwarded unchanged. schema is an
 * optional integer sent as decimal text.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetInfoList : BaseRequest
	{
		public Book_GetInfoList()
		{
			
		}
		public Book_GetInfoList(string bookids) : base("book.getinfolist", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("bookids", bookids);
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
