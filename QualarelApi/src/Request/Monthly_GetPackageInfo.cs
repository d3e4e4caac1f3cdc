/*
 * Sends "monthly.getpackageinfo" with an optional pkgids string, passed exactly as given, and
 * decodes the reply into an Api_List_MonthlyPackage.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Monthly_GetPackageInfo : BaseRequest
	{
		public Monthly_GetPackageInfo() : base("monthly.getpackageinfo", 1, "protobuf", null, null, false, false)
		{
		}
		
		public void setPkgids(string pkgids)
		{
			list.Put("pkgids", pkgids);
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_List_MonthlyPackage GetResponse()
		{
			// Null for a nonzero code or an empty body, before any decoding.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_List_MonthlyPackage>(response.result);
			}
			catch (Exception exception)
			{
				// Bad bytes raise QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
