using System.Collections.Generic;
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// Purchase result for one or more chapters.
    /// </summary>
    public class Order : EntityBase
    {
        /// <summary>
        /// Tells how Price and PaidPrice are counted, either cents or points.
        /// </summary>
        public string BillingType { get; set; } //结算方式: "cent": 分; "point": 积分
        /// <summary>
        /// A double here, while PaidPrice and the chapter prices are ints.
        /// </summary>
        public double Price { get; set; }//购买总价
        public int PaidPrice { get; set; } // 实际消费金额
        /// <summary>
        /// Per-chapter lines of this order.
        /// </summary>
        public ICollection<OrderChapter> Chpaters { get; set; }//订单详情
    }

    /// <summary>
    /// One chapter inside an order, with the key needed to read it once bought.
    /// </summary>
    public class OrderChapter : EntityBase
    {
        public int ChapterId { get; set; } // 章节ID
        public int Price { get; set; }  // 章节价格
        public int IsOrdered { get; set; }// 是否购买过
        /// <summary>
        /// The value 10 means the order was created; other values carry an error.
        /// </summary>
        public int Status { get; set; }// 处理状态: 返回错误内容，或者 10表示订单生成
        /// <summary>
        /// Base64 text, so decode it before using it as a DES key.
        /// </summary>
        public string Key { get; set; }// DES加密密匙, 消息加密key, 通过base64编码
    }
}
