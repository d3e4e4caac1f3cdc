/*
 * Queries util.getgrayflag for a type id and code given at construction, and decodes the reply as
 * an Api_State.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 获取灰度控制开关。
	/// </summary>
	public class Util_GetGrayFlag : BaseRequest
	{
		public Util_GetGrayFlag() : base()
		{
		}
		/// <summary>
		/// 获取灰度控制开关。
		/// </summary>
		public Util_GetGrayFlag(int typeid, string code) : base("util.getgrayflag", 0, "protobuf", null, null, false, false)
		{
			// The type id is written as decimal text, and code is added unchanged.
			list.Put("typeid", typeid.ToString());
			list.Put("code", code);
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_State GetResponse()
		{
			Api_State output;
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_State>(response.result);
			}
			catch(Exception e)
			{
			throw new QualarelException("deserialize failed.", e);
			}
			}
			else
			{
			// Null also covers a successful but empty reply.
			return null;
			}
			return output;
		}
	}
}
