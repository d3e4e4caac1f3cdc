/*
 * Calls user.getuserinfo with no extra parameters and decodes the protobuf body into an
 * Api_UserbaseInfo.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 获得当前用户信息
	/// 注意：该请求本身只需要SessionID，获得明文返回信息。
	/// </summary>
	public class User_GetUserInfo : BaseRequest
	{
		public User_GetUserInfo() : base("user.getuserinfo", 2, "protobuf", null, null, false, false)
		{
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_UserbaseInfo GetResponse()
		{
			Api_UserbaseInfo output;
			// A nonzero code or zero length skips decoding and returns null, so read HandleError
			// to see why.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_UserbaseInfo>(response.result);
			}
			catch(Exception e)
			{
			throw new QualarelException("deserialize failed.", e);
			}
			}
			else
			{
			return null;
			}
			return output;
		}
	}
}
