/*
 * Builds a "device.getchallenge" request in its only constructor, filling sn and devicetype from
 * values inherited from BaseRequest, and decodes the reply into an Api_Challenge.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Device_GetChallenge : BaseRequest
	{
		public Device_GetChallenge() : base("device.getchallenge", 0, "protobuf", null, null, false, false)
		{
			// sn and deviceType are read while the object is built, so they must already hold
			// their values when this constructor runs.
			list.Put("sn", sn);
			list.Put("devicetype", deviceType);
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_Challenge GetResponse()
		{
			if (response.code != 0 || response.length <= 0)
			{
				return null;
			}
			try
			{
				return ProtoBuf.Serializer.Deserialize<Api_Challenge>(response.result);
			}
			catch (Exception exception)
			{
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
