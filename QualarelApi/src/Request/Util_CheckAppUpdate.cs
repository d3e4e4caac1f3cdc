/*
 * Checks for an app update through util.checkappupdate. The two-argument constructor sets the
 * application and current version, setChannel optionally limits the check to one channel, and
 * GetResponse decodes an Api_VersionInfo.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 校验一个Android端发布包是否需更新
	/// </summary>
	public class Util_CheckAppUpdate : BaseRequest
	{
		/// <summary>
		/// Leaves the method name unset; use the two-argument constructor to build a usable check.
		/// </summary>
		public Util_CheckAppUpdate() : base()
		{
		}
		/// <summary>
		/// 校验一个Android端发布包是否需更新
		/// </summary>
		public Util_CheckAppUpdate(string application, string cversion) : base("util.checkappupdate", 0, "protobuf", null, null, false, false)
		{
			list.Put("application", application);
			list.Put("cversion", cversion);
		}
		/// <summary>
		/// 更新检查关注的渠道。如果带此参数，将只在此渠道内检查更新。
		/// </summary>
		public void setChannel(string channel)
		{
			// Skip this call to leave the channel parameter out entirely.
			list.Put("channel", channel);
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_VersionInfo GetResponse()
		{
			Api_VersionInfo output;
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_VersionInfo>(response.result);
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
