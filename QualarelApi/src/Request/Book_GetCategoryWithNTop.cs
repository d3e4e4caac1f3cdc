/*
 * Fetches "book.getcategorywithntop" for one category and decodes an Api_List_CategoryWithNTop.
 * size, csize and schema are optional integers sent as decimal text. A decode failure surfaces as
 * QualarelException wrapping the original error.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetCategoryWithNTop : BaseRequest
	{
		public Book_GetCategoryWithNTop()
		{
			
		}
		public Book_GetCategoryWithNTop(int cateid) : base("book.getcategorywithntop", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("cateid", cateid.ToString());
		}
		/// <summary>
		/// Each setter writes under its own key, so size and csize are independent; setSize(10)
		/// adds "size" = "10".
		/// </summary>
		public void setSize(int size)
		{
			this.list.Put("size", size.ToString());
		}
		public void setCsize(int csize)
		{
			this.list.Put("csize", csize.ToString());
		}
		public void setSchema(int schema)
		{
			this.list.Put("schema", schema.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_List_CategoryWithNTop GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_CategoryWithNTop>(this.response.result);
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
