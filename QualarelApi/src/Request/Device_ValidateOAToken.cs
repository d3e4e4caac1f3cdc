using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// Validates an auth token for authType without binding; the token is supplied through
	/// setAuthToken.
	/// </summary>
	public class Device_ValidateOAToken : BaseRequest
	{
		public Device_ValidateOAToken() : base()
		{
		}
		
		public Device_ValidateOAToken(string authType) : base("device.validateoatoken", 0, "protobuf", null, null, false, false)
		{
			list.Put("authtype", authType);
		}
		
		public void setAuthToken(string authToken)
		{
			list.Put("authtoken", authToken);
		}
		
		public int HandleError()
		{
			// Uses the same code list as Device_Bind; the cases only break and the code is
			// returned unchanged.
			switch (response.code)
			{
				case 200003:
				case 200004:
				case 200005:
				case 200006:
				case 200007:
				case 200015:
				case 200016:
				case 200017:
				case 200018:
				{
					break;
				}
			}
			return response.code;
		}
		
		public Api_LoginResponse GetResponse()
		{
			// Null on an error code or an empty reply.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_LoginResponse>(response.result);
			}
			catch (Exception exception)
			{
				// Decoding failures are wrapped.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
