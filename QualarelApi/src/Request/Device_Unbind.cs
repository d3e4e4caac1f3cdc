/*
 * Builds a "device.unbind" request in its only constructor, with the target sdid added through
 * setSdid, and decodes a successful reply into an Api_LoginResponse.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Device_Unbind : BaseRequest
	{
		public Device_Unbind() : base("device.unbind", 1, "protobuf", null, null, false, false)
		{
		}
		
		/// <summary>
		/// No sdid is put unless this setter is called.
		/// </summary>
		public void setSdid(string sdid)
		{
			list.Put("sdid", sdid);
		}
		
		public int HandleError()
		{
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
				// Decoding errors are wrapped in QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
