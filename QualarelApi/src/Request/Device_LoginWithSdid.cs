/*
 * Sends "device.loginwithsdid" with the inherited sn, appid and deviceType, the caller's challenge
 * and a key password computed from it; sdid and channelid are optional. The reply decodes into an
 * Api_LoginResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Device_LoginWithSdid : BaseRequest
	{
		public Device_LoginWithSdid() : base()
		{
		}
		
		public Device_LoginWithSdid(string challenge) : base("device.loginwithsdid", 0, "protobuf", null, null, false, false)
		{
			// The inherited sn, appid and deviceType are read at construction, so the base must
			// already hold them.
			list.Put("sn", sn);
			list.Put("appid", appid);
			list.Put("devicetype", deviceType);
			list.Put("challenge", challenge);
			list.Put("ekeypwd", ComputeEKeyPwd(challenge));
		}
		
		public void setSdid(string sdid)
		{
			list.Put("sdid", sdid);
		}
		
		public void setChannelid(string channelid)
		{
			list.Put("channelid", channelid);
		}
		
		public int HandleError()
		{
			// Each listed code only breaks, so the returned value is response.code in every case.
			switch (response.code)
			{
				case ApiCode.DEVICE_EKPWD_ERROR:
				case ApiCode.DEVICE_INVALID_DEVICE_TYPE:
				case ApiCode.DEVICE_NOT_ACTIVATE:
				case ApiCode.CONTENTKEY_NOT_EXIST:
				case ApiCode.DEVICE_CHALLENGE_TIMEOUT:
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
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
