/*
 * Holds app-wide settings stored as the System table in both the sys and biz databases: the
 * database version number, the last login, the auto-login and save-status flags, a first-run flag
 * and the shelf sort order.
 */
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// 系统表
    /// </summary>
    [Table("System", Alias = "s")]
    [DB("sys")]
    [DB("biz")]
    public class SystemX : TableBase
    {
        /// <summary>
        /// FirstRun starts as true, so a newly built record reports a first run until something
        /// sets it to false; the other flags start false, the numbers 0 and LastLoginSDID null.
        /// </summary>
        public SystemX()
        {
            FirstRun = true;
        }

        /// <summary>
        /// 数据库文件的版本号
        /// </summary>
        [Column("i_db_version_no", false)]
        public long DBVersionNo { get; set; }

        /// <summary>
        /// 最近一次登录的账号的SDID
        /// </summary>
        [Column("s_last_login_sdid", false)]
        public string LastLoginSDID { get; set; }

        /// <summary>
        /// 是否自动登录
        /// </summary>
        [Column("b_auto_login", false)]
        public bool AutoLogin { get; set; }

        /// <summary>
        /// 是否保存账号的状态
        /// </summary>
        [Column("b_auto_save_account_status", false)]
        public bool AutoSaveAccountStatus { get; set; }

        /// <summary>
        /// 是否第一次运行
        /// </summary>
        [Column("b_first_run", false)]
        public bool FirstRun { get; set; }

        /// <summary>
        /// 书架排序方式
        /// </summary>
        [Column("i_shelf_sort_type", false)]
        public int ShelfSortType { get; set; }
    }
}
