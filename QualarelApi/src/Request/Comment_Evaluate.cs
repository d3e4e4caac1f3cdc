/*
 * Rates an object through "comment.evaluate" with objid and a useful value, and returns an
 * Api_State. Rejections come back as codes rather than exceptions. BOOK_EVALUATED (100003) and
 * BOOK_EVALUATE_SELF (100004) are documented for a repeat rating and for rating one's own upload.
 */
using System;
using System.IO;

namespace Qualarel.Api.Request
{
	public class Comment_Evaluate : BaseRequest
	{
		public Comment_Evaluate()
		{
			
		}
		public Comment_Evaluate(int objid, int useful) : base("comment.evaluate", 2, "protobuf", null, null, false, false)
		{
			this.list.Put("objid", objid.ToString());
			this.list.Put("useful", useful.ToString());
		}
		/// <summary>
		/// Both named cases break out without changing anything, so every code, including these
		/// two, is returned unchanged.
		/// </summary>
		public int HandleError()
		{
			switch (this.response.code)
			{
				case ApiCode.BOOK_EVALUATED:
				{
					
					break;
				}
				case ApiCode.BOOK_EVALUATE_SELF:
				{
					
					break;
				}
			}
			return this.response.code;
		}
		public Api.Entity.Api_State GetResponse()
		{
			if (this.response.code == 0 && this.response.length > 0)
			{
				try
				{
					return ProtoBuf.Serializer.Deserialize<Qualarel.Api.Entity.Api_State>(this.response.result);
				}
				catch (Exception e)
				{
					throw new QualarelException("deserialize failed.", e);
				}
			}
			return null;
		}
	}
}
