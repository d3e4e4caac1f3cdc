/*
 * Prepares a user.addsuggest call whose only parameter, content, is passed through unchanged by
 * setContent. GetResponse turns a successful protobuf body into an Api_State.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 通过该接口提交联系方式和反馈内容
	/// </summary>
	public class User_AddSuggest : BaseRequest
	{
		public User_AddSuggest() : base("user.addsuggest", 0, "protobuf", null, null, false, false)
		{
		}
		/// <summary>
		/// 意见反馈内容：是一种经过自定义编码后的特定内容。
		/// 编码规则如下：
		/// 1、用户编辑的意见反馈内容文本；转换成ASCII数字串；
		/// 2、将转换后的ASCII字串，作为内容；一次后续提交。
		/// 比如：
		/// “今天天气例如，阳光强烈。”文字
		/// 转换成 31 32 33 34 35 36 37 38 39 30（ASCII码表示）
		/// 将ASCII串，作为本参数的内容
		/// </summary>
		public void setContent(string content)
		{
			// No encoding happens here, so the caller must supply content already converted as the
			// summary describes.
			list.Put("content", content);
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
			// Any decode error is rethrown as QualarelException, with the original as the inner
			// exception.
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
