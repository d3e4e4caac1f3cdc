/*
 * Sends pkgid, and an optional channelid, under "monthly.purchasepackage" and decodes the reply
 * into an Api_State.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Monthly_PurchasePackage : BaseRequest
	{
		public Monthly_PurchasePackage() : base()
		{
		}
		
		public Monthly_PurchasePackage(int pkgid) : base("monthly.purchasepackage", 2, "protobuf", null, null, false, false)
		{
			list.Put("pkgid", string.Concat(pkgid));
		}
		
		public void setChannelid(string channelid)
		{
			list.Put("channelid", channelid);
		}
		
		public int HandleError()
		{
			int code = response.code;
			// Four named codes are listed, but each case only breaks, so HandleError returns
			// response.code unchanged for all values.
			switch (code)
			{
				case ApiCode.UNKNOWN_USER:
				case ApiCode.SERVER_ERROR:
				case ApiCode.ORDER_BALANCE_LOW:
				case ApiCode.ORDER_REPAY_PACKAGE:
				{
					break;
				}
			}
			return response.code;
		}
		
		public Api_State GetResponse()
		{
			// Returns null without decoding for a nonzero code or an empty body.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_State>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
