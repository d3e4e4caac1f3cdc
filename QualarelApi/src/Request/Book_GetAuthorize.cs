/*
 * Sends "book.getauthorize" for one book and decodes the reply as an Api_List_Authorize. rpid and
 * bookid are set at construction, and an optional chapter list can be added afterwards. The setter
 * adds to the same parameter list the constructor fills.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetAuthorize : BaseRequest
	{
		public Book_GetAuthorize()
		{
			
		}
		public Book_GetAuthorize(int rpid, int bookid) : base("book.getauthorize", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		/// <summary>
		/// 授权章节ID列表，章节间用英文逗号","分隔
		/// </summary>
		public void setChapterIds(string chapterIds)
		{
			this.list.Put("chapterids", chapterIds);
		}
		/// <summary>
		/// The BOOK_NOT_EXIST (100001) case goes straight to the return, so every code comes back
		/// unchanged.
		/// </summary>
		public int HandleError()
		{
			switch (this.response.code)
			{
				case ApiCode.BOOK_NOT_EXIST:
				{
					
					break;
				}
			}
			return this.response.code;
		}
		public Api.Entity.Api_List_Authorize GetResponse()
		{
			// A non-zero code or an empty body yields null without reading the body. A body that
			// fails to decode is rethrown as QualarelException, with the original error as the
			// inner exception.
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_Authorize>(this.response.result);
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
