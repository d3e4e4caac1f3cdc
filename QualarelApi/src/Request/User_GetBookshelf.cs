/*
 * Requests the current user's shelf through user.getbookshelf, optionally narrowed by an update
 * tag and a comma-separated id list, and decodes the answer as an Api_Bookshelf.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 获得当前登录用户的书架信息。
	/// 注意：
	/// 书架上列出的图书都是当前用户下载的（非试读）图书；也就是说，这些图书都是用户可用的。
	/// </summary>
	public class User_GetBookshelf : BaseRequest
	{
		public User_GetBookshelf() : base("user.getbookshelf", 2, "protobuf", null, null, false, false)
		{
		}
		/// <summary>
		/// -1:为全部信息，0为无时间，其它值为整体标志时间。
		/// </summary>
		public void setUpdateTag(long updateTag)
		{
			// The long is written in decimal, so -1 is sent as the string "-1".
			list.Put("updatetag", updateTag.ToString());
		}
		/// <summary>
		/// 需要更新的bookid列表，少于50个id
		/// 例如：
		/// bookidlist="id1,id2...idN"
		/// </summary>
		public void setBookidList(string bookidList)
		{
			// The list is stored unchecked; the fewer-than-50 limit in the summary is not enforced
			// here.
			list.Put("bookidlist", bookidList);
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_Bookshelf GetResponse()
		{
			Api_Bookshelf output;
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_Bookshelf>(response.result);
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
