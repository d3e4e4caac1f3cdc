/*
 * Queries "book.getcategorydetail" for the books in one category and decodes an Api_List_BookInfo.
 * Paging, book format and schema are optional and added by setters. Only the category id is
 * required; a setter that is never called leaves its key out of the parameter list.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetCategoryDetail : BaseRequest
	{
		public Book_GetCategoryDetail()
		{
			
		}
		public Book_GetCategoryDetail(int cateid) : base("book.getcategorydetail", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("cateid", cateid.ToString());
		}
		/// <summary>
		/// pageIndex and pageSize are sent as given with no range check, so 0 or -1 become "0" or
		/// "-1".
		/// </summary>
		public void setPageIndex(int pageIndex)
		{
			this.list.Put("pageindex", pageIndex.ToString());
		}
		public void setPageSize(int pageSize)
		{
			this.list.Put("pagesize", pageSize.ToString());
		}
		public void setBookFormat(int bookFormat)
		{
			this.list.Put("bookformat", bookFormat.ToString());
		}
		public void setSchema(int schema)
		{
			this.list.Put("schema", schema.ToString());
		}
		/// <summary>
		/// Zero matches ApiCode.SUCCESS and is the only code for which GetResponse decodes a body.
		/// </summary>
		public int HandleError()
		{
			return this.response.code;
		}
		/// <summary>
		/// Null on a non-zero code or empty body; decode errors become QualarelException.
		/// </summary>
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
