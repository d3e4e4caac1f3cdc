/*
 * Builds a "device.login" request from the inherited sn, appid and deviceType plus the caller's
 * challenge, adds a key password computed from that challenge, and takes optional sdid and
 * channelid. A successful reply decodes into an Api_LoginResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Device_Login : BaseRequest
	{
		public Device_Login() : base()
		{
		}
		
		public Device_Login(string challenge) : base("device.login", 0, "protobuf", null, null, false, false)
		{
			list.Put("sn", sn);
			list.Put("appid", appid);
			list.Put("devicetype", deviceType);
			list.Put("challenge", challenge);
			// ekeypwd must come from the same challenge sent alongside it; both are fixed at
			// construction.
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
			// Each of the five listed cases only breaks, so those codes and all others are
			// returned unchanged.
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
				// Decoding failures are wrapped in QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
