/*
 * Requests "book.getsectionhash" for a book between start and end, and decodes an Api_SectionMD5.
 * All four values are required by the constructor. start and end are sent as given, with no check
 * that start is not greater than end.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetSectionHash : BaseRequest
	{
		public Book_GetSectionHash()
		{
			
		}
		public Book_GetSectionHash(int rpid, int bookid, int start, int end) : base("book.getsectionhash", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
			this.list.Put("start", start.ToString());
			this.list.Put("end", end.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_SectionMD5 GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_SectionMD5>(this.response.result);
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
