/*
 * Requests resources from util.getresource for the ids passed to the constructor and decodes them
 * into an Api_List_ResourceItem.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 云中心，通过该接口，响应客户端的资源请求。
	/// </summary>
	public class Util_GetResource : BaseRequest
	{
		public Util_GetResource() : base()
		{
		}
		/// <summary>
		/// 云中心，通过该接口，响应客户端的资源请求。
		/// </summary>
		public Util_GetResource(string resids) : base("util.getresource", 0, "protobuf", null, null, false, false)
		{
			// The ids string goes out verbatim under the key resids.
			list.Put("resids", resids);
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_List_ResourceItem GetResponse()
		{
			Api_List_ResourceItem output;
			// Decoding happens only for code 0 with a non-empty body; anything else returns null.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_List_ResourceItem>(response.result);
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
