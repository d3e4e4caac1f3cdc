/*
 * Sends "book.getinfobysdid" with rpid and bookid, plus an optional recid, and decodes an
 * Api_UserBookDetail. Its constructor passes 2 as the second base argument, where
 * Book_GetDetailInfo passes 1.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetInfoBySdid : BaseRequest
	{
		public Book_GetInfoBySdid()
		{
			
		}
		public Book_GetInfoBySdid(int rpid, int bookid) : base("book.getinfobysdid", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		public void setRecid(string recid)
		{
			this.list.Put("recid", recid);
		}
		public int HandleError()
		{
			return this.response.code;
		}
		/// <summary>
		/// Only a zero code with a non-empty body is decoded; decode errors are wrapped in
		/// QualarelException.
		/// </summary>
		public Api.Entity.Api_UserBookDetail GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_UserBookDetail>(this.response.result);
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
