/*
 * Saves a reading position through "book.updatelastbookmark" and decodes the server's Api_State
 * only on a zero code. The constructor records the book, chapter id and index, offset, sync type
 * and chapter name. An optional deviceinfo string can be added afterwards.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_UpdateLastBookmark : BaseRequest
	{
		public Book_UpdateLastBookmark()
		{
			
		}
		/// <summary>
		/// All seven values are required; the integers become decimal text, so an offset of 1500 is
		/// sent as "1500".
		/// </summary>
		public Book_UpdateLastBookmark(int rpid, int bookid, int chapterid, string chapternameb64, int chapterIndex, int offset, int syncType) : base("book.updatelastbookmark", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("rpid", rpid.ToString());
			this.list.Put("bookid", bookid.ToString());
			this.list.Put("chapterid", chapterid.ToString());
			// The chapter name value is stored as given, with no conversion here.
			this.list.Put("chapternameb64", chapternameb64);
			this.list.Put("chapterindex", chapterIndex.ToString());
			this.list.Put("offset", offset.ToString());
			this.list.Put("synctype", syncType.ToString());
		}
		public void setDeviceInfo(string deviceInfo)
		{
			this.list.Put("deviceinfo", deviceInfo);
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_State GetResponse()
		{
			if (this.response.code == 0 && this.response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_State>(this.response.result);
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
