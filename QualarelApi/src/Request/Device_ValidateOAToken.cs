/*
 * Builds a "device.validateoatoken" request from an auth type, with the token added by
 * setAuthToken, and decodes a successful reply into an Api_LoginResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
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
			// Nine codes are listed, one as the literal 200006, yet each case only breaks, so
			// response.code is returned unchanged whatever its value.
			switch (response.code)
			{
				case ApiCode.DEVICE_INVALID_AUTH_TYPE:
				case ApiCode.DEVICE_INVALID_OA_TOKEN:
				case ApiCode.DEVICE_AUTH_FAILED:
				case 200006:
				case ApiCode.DEVICE_OA_VALIDATE_TIMEOUT:
				case ApiCode.DEVICE_WOA_USER_NOT_EXIST:
				case ApiCode.DEVICE_WOA_PWD_ERROR:
				case ApiCode.DEVICE_WOA_VALID_CODE_ERROR:
				case ApiCode.DEVICE_WOA_DYNAMIC_PWD_ERROR:
				{
					break;
				}
			}
			return response.code;
		}
		
		public Api_LoginResponse GetResponse()
		{
			// Null covers both a nonzero code and an empty body.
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
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
