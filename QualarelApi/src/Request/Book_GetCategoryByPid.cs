/*
 * Asks "book.getcategorybypid" for the categories under one pid and decodes them into an
 * Api_List_CategoryInfo. The pid is sent as decimal text, so 12 becomes "12". Null comes back on a
 * non-zero code or an empty body.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Book_GetCategoryByPid : BaseRequest
	{
		public Book_GetCategoryByPid()
		{
			
		}
		public Book_GetCategoryByPid(int pid) : base("book.getcategorybypid", 1, "protobuf", null, null, false, false)
		{
			this.list.Put("pid", pid.ToString());
		}
		public int HandleError()
		{
			return this.response.code;
		}
		public Api.Entity.Api_List_CategoryInfo GetResponse()
		{
			if (this.response.code == 0 && response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_List_CategoryInfo>(this.response.result);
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
