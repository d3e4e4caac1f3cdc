using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// 设备表
    /// </summary>
    [Table("Device", Alias = "d")]
    [ProtoBufAttribute("Api_RegistResponse")]
    [DBAttribute("biz")]
    public class Device : TableBase
    {
        /// <summary>
        /// 设备证书, 用于数据交互的数据加密与解密
        /// </summary>
        [Column("s_certificate", false)]
        public string Certificate { get; set; }

        /// <summary>
        /// 细腻度
        /// </summary>
        [Column("i_bmaxtag", false)]
        public int BMaxTag { get; set; }
    }
}
