/*
 * Starts a "deposit.sms" request for a mobile number and productid and decodes the reply into an
 * Api_SmsDepositResponse. HandleError passes response.code through unchanged.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Deposit_Sms : BaseRequest
	{
		public Deposit_Sms() : base()
		{
		}
		
		public Deposit_Sms(string mobile, int productid) : base("deposit.sms", 2, "protobuf", null, null, false, false)
		{
			list.Put("mobile", mobile);
			list.Put("productid", string.Concat(productid));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_SmsDepositResponse GetResponse()
		{
			// A nonzero code or an empty body short-circuits to null before any protobuf decoding
			// is tried.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_SmsDepositResponse>(response.result);
			}
			catch (Exception exception)
			{
				// Decoding failures surface as QualarelException with the inner cause.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
