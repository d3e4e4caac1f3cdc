using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// Activates a device through "device.activate"; the challenge sent must be the same one passed
	/// to ComputeEKeyPwd.
	/// </summary>
	public class Device_Activate : BaseRequest
	{
		public Device_Activate() : base()
		{
		}
		
		public Device_Activate(string certInfo, string challenge, string authType) : base("device.activate", 0, "protobuf", null, null, false, false)
		{
			list.Put("certinfo", certInfo);
			list.Put("challenge", challenge);
			// The password is derived from the same challenge, so the two parameters always
			// correspond.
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
		
		/// <summary>
		/// Sets the "x" parameter as given.
		/// </summary>
		public void setX(string x)
		{
			list.Put("x", x);
		}
		
		public int HandleError()
		{
			// The listed codes fall through to the shared break and do nothing extra; every code,
			// listed or not, is returned unchanged.
			switch (response.code)
			{
				case 200001:
				case 200002:
				case 200003:
				case 200004:
				case 200005:
				case 200006:
				case 200007:
				case 200008:
				case 200009:
				case 200010:
				case 200011:
				case 200012:
				case 200013:
				case 200014:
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
			// Null on an error code or an empty body.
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
