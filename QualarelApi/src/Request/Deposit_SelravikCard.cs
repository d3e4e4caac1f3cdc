/*
 * Submits a card number and password under the method name "deposit.sndacard" and decodes the
 * reply into an Api_SelravikCardDepositResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Deposit_SelravikCard : BaseRequest
	{
		public Deposit_SelravikCard() : base()
		{
		}
		
		public Deposit_SelravikCard(string cardNo, string cardPwd) : base("deposit.sndacard", 2, "protobuf", null, null, false, false)
		{
			list.Put("cardno", cardNo);
			list.Put("cardpwd", cardPwd);
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_SelravikCardDepositResponse GetResponse()
		{
			// Null is returned, not thrown, when the code is nonzero or no bytes came back;
			// undecodable bytes raise QualarelException.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_SelravikCardDepositResponse>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
