/*
 * Builds a "device.bind" request from an auth type, with authtoken, tn and channelid added by
 * optional setters, and decodes a successful reply into an Api_LoginResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Device_Bind : BaseRequest
	{
		public Device_Bind() : base()
		{
		}
		
		public Device_Bind(string authType) : base("device.bind", 1, "protobuf", null, null, false, false)
		{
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
		
		public void setChannelid(string channelid)
		{
			list.Put("channelid", channelid);
		}
		
		public int HandleError()
		{
			// Nine codes are listed, one written as the literal 200006, but each case only breaks,
			// so the method returns response.code unchanged for every value.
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
			if (response.code != 0 || response.length <= 0)
			{
				// Null for a nonzero code or an empty body.
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_LoginResponse>(response.result);
			}
			catch (Exception exception)
			{
				// Bad bytes raise QualarelException with the cause.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
