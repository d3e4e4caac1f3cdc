/*
 * Maps one integer column of the SystemExt table and is tagged for both the sys and biz databases.
 */
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// 系统扩展表 (biz, sys)
    /// </summary>
    [Table("SystemExt", Alias = "se")]
    [DB("sys")]
    [DB("biz")]
    public class SystemExt : TableBase
    {
        [Column("i_bbpkg_ver", false)]
        public int BBPkgVer { get; set; }
    }
}
