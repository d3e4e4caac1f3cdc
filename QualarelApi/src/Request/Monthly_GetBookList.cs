/*
 * Requests the book list of one package through "monthly.getbooklist", with optional updatetime
 * and schema values, and decodes it into an Api_BookListInPkg.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Monthly_GetBookList : BaseRequest
	{
		public Monthly_GetBookList() : base()
		{
		}
		
		public Monthly_GetBookList(int pkgid) : base("monthly.getbooklist", 1, "protobuf", null, null, false, false)
		{
			list.Put("pkgid", string.Concat(pkgid));
		}
		
		public void setUpdateTime(long updateTime)
		{
			// updateTime is a long, so values past the int range are still sent in full, e.g.
			// 5000000000 as "5000000000".
			list.Put("updatetime", string.Concat(updateTime));
		}
		
		public void setSchema(int schema)
		{
			list.Put("schema", string.Concat(schema));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_BookListInPkg GetResponse()
		{
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_BookListInPkg>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
