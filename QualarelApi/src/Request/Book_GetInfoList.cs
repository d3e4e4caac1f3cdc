using System;
using System.IO;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// Info for several books in one call; bookids is one comma-separated string sent as given.
	/// </summary>
	public class Book_GetInfoList : BaseRequest
	{
		public Book_GetInfoList()
		{
			
		}
		public Book_GetInfoList(string bookids) : base("book.getinfolist", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("bookids", bookids);
		}
		/// <summary>
		/// Optional; left out of the request when not set.
		/// </summary>
		public void setSchema(int schema)
		{
			this.list.Put("schema", schema.ToString());
		}
		public int HandleError()
		{
			int ret = this.response.code;
			
			return this.response.code;
		}
		/// <summary>
		/// Null on a non-zero code or empty body.
		/// </summary>
		public Api.Entity.Api_List_BookInfo GetResponse()
		{
			Api.Entity.Api_List_BookInfo ret;
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					ret = ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_BookInfo>((Stream)this.response.result);
					return ret;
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
