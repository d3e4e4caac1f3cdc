/*
 * Requests "book.getchapterinfo" for one book and decodes its chapters into an
 * Api_List_ChapterInfo. Optional setters restrict the result to listed chapter ids or page through
 * it.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetChapterInfo : BaseRequest
	{
		public Book_GetChapterInfo()
		{
			
		}
		public Book_GetChapterInfo(int rpid, int bookid) : base("book.getchapterinfo", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		/// <summary>
		/// Expects the ids already joined into one string; the string is not split or validated
		/// here.
		/// </summary>
		public void setChapterIds(string chapterIds)
		{
			this.list.Put("chapterids", chapterIds);
		}
		public void setPageIndex(int pageIndex)
		{
			this.list.Put("pageindex", pageIndex.ToString());
		}
		public void setPageSize(int pageSize)
		{
			this.list.Put("pagesize", pageSize.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		/// <summary>
		/// Decoding is skipped for any non-zero code, so an error reply gives null rather than a
		/// partial list.
		/// </summary>
		public Api.Entity.Api_List_ChapterInfo GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_ChapterInfo>(this.response.result);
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
