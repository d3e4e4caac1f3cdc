/*
 * Sends a util.keepalive call that carries the pkg value from the constructor, and decodes the
 * Api_State reply.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 客户端设备定期向云中心发送保活请求，该接口用于响应客户端的保活请求
	/// </summary>
	public class Util_KeepAlive : BaseRequest
	{
		/// <summary>
		/// Built this way, the request carries neither a method name nor pkg.
		/// </summary>
		public Util_KeepAlive() : base()
		{
		}
		/// <summary>
		/// 客户端设备定期向云中心发送保活请求，该接口用于响应客户端的保活请求
		/// </summary>
		public Util_KeepAlive(string pkg) : base("util.keepalive", 0, "protobuf", null, null, false, false)
		{
			list.Put("pkg", pkg);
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
			// Wraps any decode exception so callers need to catch only one type.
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
