using System;
using System.IO;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// Fetches chapter changes since updateTag, the marker from an earlier sync.
	/// </summary>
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
			int ret = this.response.code;
			return this.response.code;
		}
		/// <summary>
		/// Null on a non-zero code or empty body.
		/// </summary>
		public Api.Entity.Api_ChapterSyncInfo GetResponse()
		{
			Api.Entity.Api_ChapterSyncInfo ret;
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					ret = ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_ChapterSyncInfo>((Stream)this.response.result);
					return ret;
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
