/*
 * Calls "book.getchaptersummary" for one book and decodes an Api_List_ChapterInfo. countfromstart,
 * counttoend and isonlymainbody are optional parameters added by setters. The two counts are sent
 * as decimal text.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetChapterSummary : BaseRequest
	{
		public Book_GetChapterSummary()
		{
			
		}
		public Book_GetChapterSummary(int rpid, int bookid) : base("book.getchaptersummary", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
		}
		public void setCountFromStart(int countFromStart)
		{
			this.list.Put("countfromstart", countFromStart.ToString());
		}
		public void setCountToEnd(int countToEnd)
		{
			this.list.Put("counttoend", countToEnd.ToString());
		}
		/// <summary>
		/// Unlike the integer setters, this flag is handed to Put as a bool rather than a string.
		/// Its text form is therefore not decided here.
		/// </summary>
		public void setIsOnlyMainBody(bool isOnlyMainBody)
		{
			this.list.Put("isonlymainbody", isOnlyMainBody);
		}
		public int HandleError()
		{
			return this.response.code;
		}
		/// <summary>
		/// 抢先预览章节信息，获取指定范围章节概要信息
		/// </summary>
		public Api.Entity.Api_List_ChapterInfo GetResponse()
		{
			// Compares against ApiCode.SUCCESS, which has the same value as the literal 0 used by
			// the sibling requests.
			if (this.response.code == ApiCode.SUCCESS && response.length > 0)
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
