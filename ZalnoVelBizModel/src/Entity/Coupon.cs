using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// New has no Column attribute, so it is never stored and resets to false when a coupon is
    /// loaded.
    /// </summary>
    [Table("Coupon", Alias = "c")]
    [DB("biz")]
    public class Coupon : TableBase
    {

        /// <summary>
        /// 卡券的面额
        /// </summary>
        [Column("i_amount", false)]
        public int Amount { get; set; }
        /// <summary>
        /// 生效日期
        /// </summary>
        [Column("s_validstartdate", false)]
        public string Validstartdate { get; set; }
        /// <summary>
        /// 失效日期, null或者""没有截止日期
        /// </summary>
        [Column("s_validenddate", false)]
        public string Validenddate { get; set; }
        /// <summary>
        /// 卡券的使用门槛类型,1、全店不限，2、限品类，3、限产品
        /// </summary>
        [Column("i_useconditiontype", false)]
        public int UseConditionType { get; set; }
        /// <summary>
        /// 达到多少金额可以使用,单位为分
        /// </summary>
        [Column("i_useconditionamount", false)]
        public int UseConditionAmount { get; set; }
        /// <summary>
        /// PT
        /// </summary>
        [Column("s_pt", false)]
        public string Pt { get; set; }
        /// <summary>
        /// SDID
        /// </summary>
        [Column("s_sdid", false)]
        public string SDID { get; set; }
        /// <summary>
        /// 过期、未过期、已使用
        /// </summary>
        [Column("i_status", false)]
        public int Status { get; set; }
        /// <summary>
        /// 限制使用类型，1、全店不限，2、限品类，3、限产品
        /// </summary>
        [Column("i_conditiontype", false)]
        public int ConditionType { get; set; }
        /// <summary>
        /// 产品限制范围，多个产品码以逗号分割
        /// </summary>
        [Column("s_portcodes", false)]
        public string PortCodes { get; set; }
        /// <summary>
        /// 产品的有效期
        /// </summary>
        [Column("s_validate", false)]
        public string Validate { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [Column("s_desc", false)]
        public string Description { get; set; }
        /// <summary>
        /// 卡券码
        /// </summary>
        [Column("s_couponcode", false)]
        public string CouponCode { get; set; }
        /// <summary>
        /// PromotionID
        /// </summary>
        [Column("i_promotionid", false)]
        public int PromotionId { get; set; }
        /// <summary>
        /// 是否是新获得的卡券
        /// </summary>
        public bool New { get; set; }
    }
}
