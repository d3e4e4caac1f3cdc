/*
 * Sends "monthly.getuserpackage" with no parameters of its own and decodes the reply into an
 * Api_List_MonthlyPackage, the same type the package-info request returns.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Monthly_GetUserPackage : BaseRequest
	{
		public Monthly_GetUserPackage() : base("monthly.getuserpackage", 2, "protobuf", null, null, false, false)
		{
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_List_MonthlyPackage GetResponse()
		{
			// A nonzero code or an empty body gives null.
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
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
