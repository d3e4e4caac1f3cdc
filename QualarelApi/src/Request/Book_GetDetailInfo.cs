/*
 * Requests "book.getdetailinfo" for one book and decodes an Api_BookDetail. An optional recid
 * string can be attached after construction. HandleError returns the server code unchanged.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetDetailInfo : BaseRequest
	{
		public Book_GetDetailInfo()
		{
			
		}
		public Book_GetDetailInfo(int rpid, int bookid) : base("book.getdetailinfo", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		/// <summary>
		/// recid is forwarded as given; if this is never called, the key is absent from the
		/// parameters.
		/// </summary>
		public void setRecid(string recid)
		{
			this.list.Put("recid", recid);
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_BookDetail GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_BookDetail>(this.response.result);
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
