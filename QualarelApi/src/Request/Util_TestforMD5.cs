/*
 * Sends a book list to util.testformd5 and decodes the answer into an Api_List_BookItem. The list
 * string is passed through with no parsing.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 检查图书MD5指纹信息（包含版权信息，加密文件、图书资源文件）是否匹配。
	/// </summary>
	public class Util_TestforMD5 : BaseRequest
	{
		public Util_TestforMD5() : base()
		{
		}
		/// <summary>
		/// 检查图书MD5指纹信息（包含版权信息，加密文件、图书资源文件）是否匹配。
		/// </summary>
		public Util_TestforMD5(string booklist) : base("util.testformd5", 1, "protobuf", null, null, false, false)
		{
			list.Put("booklist", booklist);
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_List_BookItem GetResponse()
		{
			Api_List_BookItem output;
			// A nonzero code or empty payload returns null instead of an empty list.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_List_BookItem>(response.result);
			}
			catch(Exception e)
			{
			// The inner exception keeps the protobuf-net error.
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
