/*
 * Sends a content key under "device.updatersapublickey" and decodes the reply into an Api_State;
 * HandleError returns response.code unchanged.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Device_UpdateRsaPublicKey : BaseRequest
	{
		public Device_UpdateRsaPublicKey() : base()
		{
		}
		
		public Device_UpdateRsaPublicKey(string contentKey) : base("device.updatersapublickey", 1, "protobuf", null, null, false, false)
		{
			list.Put("contentkey", contentKey);
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_State GetResponse()
		{
			// A nonzero code or zero-length body returns null; undecodable bytes throw
			// QualarelException wrapping the cause.
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_State>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
