/*
 * Sends pkgid under "monthly.cancel" and decodes the reply into an Api_State.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;

namespace Qualarel.Api.Request
{
	public class Monthly_Cancel : BaseRequest
	{
		public Monthly_Cancel() : base()
		{
		}
		
		public Monthly_Cancel(int pkgid) : base("monthly.cancel", 2, "protobuf", null, null, false, false)
		{
			// pkgid goes out as decimal text, so 12 becomes "12".
			list.Put("pkgid", string.Concat(pkgid));
		}
		
		public int HandleError()
		{
			return response.code;
		}
		
		public Api_State GetResponse()
		{
			// Returns null instead of decoding for a nonzero code or an empty body.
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
				// Decoding failures surface as QualarelException.
				throw new QualarelException("deserialize failed.", exception);
			}
		}
	}
}
