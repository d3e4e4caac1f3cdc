/*
 * Lists promoted books through "book.getpromotionlist" and decodes an Api_List_BookInfo. Every
 * parameter is optional and is added by a setter after the parameterless constructor. Each value
 * is sent as decimal text.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetPromotionList : BaseRequest
	{
		public Book_GetPromotionList() : base("book.getpromotionlist", 1, "protobuf", null, null, false, false)
		{
			
		}
		/// <summary>
		/// ApiCode.INVALID_PROMOTION_TYPE (700001) is documented for types outside 1-6. This setter
		/// does no range check of its own, so 9 is sent as "9".
		/// </summary>
		public void setPromotionType(int promotionType)
		{
			this.list.Put("promotiontype", promotionType.ToString());
		}
		public void setPrice(int price)
		{
			this.list.Put("price", price.ToString());
		}
		public void setPageIndex(int pageIndex)
		{
			this.list.Put("pageindex", pageIndex.ToString());
		}
		public void setPageSize(int pageSize)
		{
			this.list.Put("pagesize", pageSize.ToString());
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
