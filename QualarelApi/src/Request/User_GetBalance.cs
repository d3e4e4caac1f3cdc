/*
 * Calls user.getbalance with no parameters of its own and decodes the reply as an
 * Api_NumberResponse.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 获得当前用户的图书码币余额
	/// </summary>
	public class User_GetBalance : BaseRequest
	{
		public User_GetBalance() : base("user.getbalance", 2, "protobuf", null, null, false, false)
		{
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_NumberResponse GetResponse()
		{
			Api_NumberResponse output;
			// Decoding runs only for code 0 with a non-empty body, and a failure surfaces as
			// QualarelException.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_NumberResponse>(response.result);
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
