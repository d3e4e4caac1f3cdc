/*
 * Prepares a user.delshelfbook call for the ids passed to the constructor and decodes the
 * Api_State answer. Built with no arguments, it carries no method name.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 接口：从当前用户书架上删除一批存在的图书。
	/// </summary>
	public class User_DelShelfBook : BaseRequest
	{
		public User_DelShelfBook() : base()
		{
		}
		/// <summary>
		/// 接口：从当前用户书架上删除一批存在的图书。
		/// </summary>
		public User_DelShelfBook(string bookidList) : base("user.delshelfbook", 2, "protobuf", null, null, false, false)
		{
			list.Put("bookidlist", bookidList);
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_State GetResponse()
		{
			Api_State output;
			// Both conditions must hold before decoding; otherwise the result is null and
			// HandleError gives the code.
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
