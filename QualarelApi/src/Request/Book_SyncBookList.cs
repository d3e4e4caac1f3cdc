/*
 * Syncs a list of books through "book.syncbooklist" and decodes an Api_List_BookUpdateInfo.
 * needauthinfo is a bool handed straight to Put, and needschema is an integer sent as text.
 * GetResponse decodes any non-empty body, even when the code is non-zero.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_SyncBookList : BaseRequest
	{
		public Book_SyncBookList()
		{
			
		}
		public Book_SyncBookList(string bookidList) : base("book.syncbooklist", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("bookidlist", bookidList);
		}
		public void setNeedAuthInfo(bool needAuthInfo)
		{
			this.list.Put("needauthinfo", needAuthInfo);
		}
		public void setNeedSchema(int needSchema)
		{
			this.list.Put("needschema", needSchema.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_List_BookUpdateInfo GetResponse()
		{
			if (this.response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_BookUpdateInfo>(this.response.result);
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
