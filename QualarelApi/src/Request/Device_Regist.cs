/*
 * Builds a "device.regist" request from appid, device id, device type and auth type supplied by
 * the caller, with six optional setters for token, tn, device info, content key, x and channel. A
 * successful reply decodes into an Api_RegistResponse; HandleError hands back the raw code.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Device_Regist : BaseRequest
	{
		public Device_Regist() : base()
		{
		}
		
		public Device_Regist(string appid, string deviceId, string deviceType, string authType) : base("device.regist", 0, "protobuf", null, null, false, false)
		{
			// Unlike the login requests, appid and devicetype come from the constructor arguments
			// here, not from inherited fields.
			list.Put("appid", appid);
			list.Put("deviceid", deviceId);
			list.Put("devicetype", deviceType);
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
		
		public void setChannelid(string channelid)
		{
			list.Put("channelid", channelid);
		}
		
		public int HandleError()
		{
			// The sixteen listed codes, one a bare 200006, each just break, so the method returns
			// response.code whether or not the code is listed.
			switch (response.code)
			{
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
		
		public Api_RegistResponse GetResponse()
		{
			// Null for a nonzero code or an empty body; decoding errors become QualarelException.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_RegistResponse>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
