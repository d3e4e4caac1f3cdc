/*
 * Submits a "deposit.mobilecard" request carrying the card number, card password and productid,
 * and decodes the reply into an Api_StringResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Deposit_MobileCard : BaseRequest
	{
		public Deposit_MobileCard() : base()
		{
		}
		
		public Deposit_MobileCard(string cardNo, string cardPwd, int productid) : base("deposit.mobilecard", 2, "protobuf", null, null, false, false)
		{
			// The card number and password are put as the strings passed in; only productid is
			// converted from int, so productid 3 is sent as "3".
			list.Put("cardno", cardNo);
			list.Put("cardpwd", cardPwd);
			list.Put("productid", string.Concat(productid));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_StringResponse GetResponse()
		{
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_StringResponse>(response.result);
			}
			catch (Exception exception)
			{
				// Protobuf errors are wrapped in QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
