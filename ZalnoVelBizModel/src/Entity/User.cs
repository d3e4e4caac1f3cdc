/*
 * Holds one account's identity values, profile fields, balance and coupon amounts, a token with an
 * expiry number, several status flags and a shelf update tag, each tied to a column of the User
 * table in the biz database. Two ProtoBuf tags name the login and base-info responses that share
 * this shape, so a property or column rename touches more than storage.
 */
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    [ProtoBuf("Api_LoginResponse")]
    [DB("biz")]
    [Table("User", Alias = "u")]
    [ProtoBuf("Api_UserbaseInfo")]
    public class User : TableBase
    {
        [Column("s_ptid", false)]
        public string PtId { get; set; }

        [Column("s_sdid", false)]
        public string SDID { get; set; }

        [Column("s_nickname", false)]
        public string NickName { get; set; }

        [Column("b_cnnnicknamemodified", false)]
        public bool CanNickNameModified { get; set; }

        /// <summary>
        /// The creation time is kept as a string, not a DateTime, so any date comparison has to
        /// parse it first.
        /// </summary>
        [Column("s_createts", false)]
        public string Createts { get; set; }

        [Column("i_balance", false)]
        public int Balance { get; set; }

        [Column("s_headurl", false)]
        public string HeadUrl { get; set; }

        [Column("i_level", false)]
        public int Level { get; set; }

        [Column("s_leveldesc", false)]
        public string LevelDesc { get; set; }

        [Column("i_couponamount", false)]
        public int CouponAmount { get; set; }

        /// <summary>
        /// The token sits in the same row as the profile, so whatever saves this row saves the
        /// token and its Expire value too.
        /// </summary>
        [Column("s_token", false)]
        public string Token { get; set; }

        /// <summary>
        /// Expire is a plain long whose unit is not fixed here; compare it only with values made
        /// the same way.
        /// </summary>
        [Column("l_expire", false)]
        public long Expire { get; set; }

        [Column("s_oauserid", false)]
        public string OAuserID { get; set; }

        [Column("b_isbinded", false)]
        public bool IsBinded { get; set; }

        [Column("b_issdoactive", false)]
        public bool IssDoactive { get; set; }

        [Column("b_issdlactive", false)]
        public bool IssDlactive { get; set; }

        [Column("b_isuploadhead", false)]
        public bool IsUploadHead { get; set; }

        [Column("b_isRememberAccount", false)]
        public bool IsRememberAccount { get; set; }

        /// <summary>
        /// AccountName is stored apart from NickName and SDID, so changing one does not update the
        /// others.
        /// </summary>
        [Column("s_account", false)]
        public string AccountName { get; set; }/*用户的帐号*/

        [Column("b_isfirstlogin", false)]
        public bool IsFirstLogin { get; set; }

        [Column("long_shelfupdatetag", false)]
        public long ShelfUpdateTag { get; set; }
    }
}
