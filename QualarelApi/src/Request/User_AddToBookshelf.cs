/*
 * Prepares a user.addtobookshelf call that carries the book id list given to the constructor, and
 * decodes the server's Api_State reply once a response is present.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 接口用于将一个图书加入的当前用户的书架上。
	/// 注意：
	/// 若当前用户没有当前书的任何权限，接口调用会失败；若用户书架达到上限，接口调用会失败。
	/// </summary>
	public class User_AddToBookshelf : BaseRequest
	{
		public User_AddToBookshelf() : base()
		{
		}
		/// <summary>
		/// 接口用于将一个图书加入的当前用户的书架上。
		/// 注意：
		/// 若当前用户没有当前书的任何权限，接口调用会失败；若用户书架达到上限，接口调用会失败。
		/// </summary>
		public User_AddToBookshelf(string bookidList) : base("user.addtobookshelf", 2, "protobuf", null, null, false, false)
		{
			// The string goes in as is; no splitting, counting or validation of the ids is done
			// here.
			list.Put("bookidlist", bookidList);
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
			return null;
			}
			return output;
		}
	}
}
