/*
 * Prepares a user.addfeedback call. setContent puts the message text, channel, version, app data
 * and a fixed app id into the parameter list, and GetResponse decodes the Api_State reply.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 通过该接口提交反馈内容
	/// </summary>
	public class User_AddFeedback : BaseRequest
	{
		public User_AddFeedback() : base("user.addfeedback", 0, "protobuf", null, null, false, true)
		{
		}
		/// <summary>
		/// 通过该接口提交反馈内容
		/// </summary>
		public void setContent(string content, string channel, string appVersion, string appData)
		{
			list.Put("msgContent", content);
			list.Put("appchannel", channel);
			list.Put("appversion", appVersion);
			list.Put("appdata", appData);
			// The app id is always this literal and is never taken from a caller.
			list.Put("appid", "YOUR_APP_ID");
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_State GetResponse()
		{
			Api_State output;
			// A nonzero code or an empty body gives null rather than an exception.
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
			return null;
			}
			return output;
		}
	}
}
