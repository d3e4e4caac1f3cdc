/*
 * Sends a parameterless user.signin call and decodes the result as an Api_SignInResult.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 用户签到
	/// </summary>
	public class User_SignIn : BaseRequest
	{
		public User_SignIn() : base("user.signin", 2, "protobuf", null, null, false, false)
		{
		}

		/// <summary>
		/// Returns the raw status code, which is 0 on the path that GetResponse decodes.
		/// </summary>
		public int HandleError()
		{
			return response.code;
		}

		public Api_SignInResult GetResponse()
		{
			Api_SignInResult output;
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			// A malformed body throws inside protobuf-net and is caught and wrapped below.
			output = Serializer.Deserialize<Api_SignInResult>(response.result);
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
