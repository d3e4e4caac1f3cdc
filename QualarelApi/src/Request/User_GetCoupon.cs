/*
 * Fetches the user's coupons through user.getcoupon, with an optional flag parameter, and decodes
 * them into an Api_List_CouponItem.
 */
using System;
using Qualarel.Api.Entity;
using ProtoBuf;

namespace Qualarel.Api.Request
{
	/// <summary>
	/// 当前用户获得优惠券列表
	/// </summary>
	public class User_GetCoupon : BaseRequest
	{
		public User_GetCoupon() : base("user.getcoupon", 2, "protobuf", null, null, false, false)
		{
		}
		/// <summary>
		/// 为0时不统计各状态优惠券数量，否则统计各状态数量
		/// 0：不返回各状态优惠券数量;
		/// 1：返回各状态优惠券数量;
		/// 统计规则：不统计过期优惠券。
		/// </summary>
		public void setFlag(int flag)
		{
			// Any int is accepted and sent as text; only 0 and 1 have meanings given in the
			// summary.
			list.Put("flag", flag.ToString());
		}

		public int HandleError()
		{
			return response.code;
		}

		public Api_List_CouponItem GetResponse()
		{
			Api_List_CouponItem output;
			// Null here means there was no decodable payload.
			if(response.code == 0 && response.length > 0) 
			{
			try
			{
			output = Serializer.Deserialize<Api_List_CouponItem>(response.result);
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
