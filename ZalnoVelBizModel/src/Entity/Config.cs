/*
 * Maps three JSON keys onto properties through Newtonsoft attributes: a coupon-tip switch, a
 * nested SignInTip object and the coupon tip text.
 */
using Newtonsoft.Json;

namespace ZalnoVel.BizModel.Entity
{
    public class Config : EntityBase
    {
        [JsonProperty(PropertyName = "baidu_coupon_tip")]
        public bool BaiduCouponTipOn
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "signin_tip")]
        public SignInTip SignInTip { get; set; }

        [JsonProperty(PropertyName = "coupon_tip_str")]
        public string CouponTipString { get; set; }

    }
}
