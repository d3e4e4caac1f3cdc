/*
 * Builds a "device.activate" request from certificate info, a challenge and an auth type, adds a
 * key password derived from that challenge, and takes further optional fields through its setters.
 * After the call, HandleError returns response.code and GetResponse decodes a successful body into
 * an Api_LoginResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Device_Activate : BaseRequest
	{
		public Device_Activate() : base()
		{
		}
		
		public Device_Activate(string certInfo, string challenge, string authType) : base("device.activate", 0, "protobuf", null, null, false, false)
		{
			list.Put("certinfo", certInfo);
			list.Put("challenge", challenge);
			// ekeypwd is computed from the same challenge put on the line above, and no setter
			// changes the challenge afterwards, so the two values sent always match.
			list.Put("ekeypwd", ComputeEKeyPwd(challenge));
			list.Put("authtype", authType);
		}
		
		public void setAuthToken(string authToken)
		{
			list.Put("authtoken", authToken);
		}
		
		public void setTn(string tn)
		{
			list.Put("tn", tn);
		}
		
		public void setDeviceInfo(string deviceInfo)
		{
			list.Put("deviceinfo", deviceInfo);
		}
		
		public void setContentKey(string contentKey)
		{
			list.Put("contentkey", contentKey);
		}
		
		public void setX(string x)
		{
			list.Put("x", x);
		}
		
		public int HandleError()
		{
			// Eighteen codes are listed, one as the literal 200006, but each case only breaks, so
			// any code, listed or not, is returned as is by the line after the switch.
			switch (response.code)
			{
				case ApiCode.DEVICE_EKPWD_ERROR:
				case ApiCode.DEVICE_INVALID_DEVICE_TYPE:
				case ApiCode.DEVICE_INVALID_AUTH_TYPE:
				case ApiCode.DEVICE_INVALID_OA_TOKEN:
				case ApiCode.DEVICE_AUTH_FAILED:
				case 200006:
				case ApiCode.DEVICE_OA_VALIDATE_TIMEOUT:
				case ApiCode.DEVICE_INVALID_CERTIFICATE:
				case ApiCode.DEVICE_SN_EXISTING:
				case ApiCode.DEVICE_DUPLICATE_CERTIFICATE:
				case ApiCode.DEVICE_NOT_ACTIVATE:
				case ApiCode.CONTENTKEY_NOT_EXIST:
				case ApiCode.DEVICE_CHALLENGE_TIMEOUT:
				case ApiCode.DEVICE_DENIED:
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
				// Decoding failures are wrapped in QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
