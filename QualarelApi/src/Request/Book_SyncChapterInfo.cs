/*
 * Fetches chapter changes through "book.syncchapterinfo" for one book and decodes an
 * Api_ChapterSyncInfo. An updatetag string is passed alongside rpid and bookid, and is forwarded
 * unchanged. A non-zero code or an empty body gives null.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_SyncChapterInfo : BaseRequest
	{
		public Book_SyncChapterInfo()
		{
			
		}
		public Book_SyncChapterInfo(int rpid, int bookid, string updateTag) : base("book.syncchapterinfo", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
			this.list.Put("updatetag", updateTag);
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_ChapterSyncInfo GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_ChapterSyncInfo>(this.response.result);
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
