/*
 * Builds the e-card login request (request code 203). The account and all e-card passwords are
 * DES-encrypted and added to the shared login parameters before the request URI is fixed.
 */
using ralsavo.woa.winrt.utils;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 一卡通帐号请求流程
    /// </summary>
    class PwdLoginECardRequest : PwdLoginAbstractRequest
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="userAccount">一卡通帐号</param>
        /// <param name="eCardPwd">以“|”分割的一卡通密码数组</param>
        public PwdLoginECardRequest(string guid, string userAccount, string[] eCardPwd)
            : base("203", guid)
        {
            ThrowHelper.ThrowIfNull(userAccount, "userAccount");
            ThrowHelper.ThrowIfNull(eCardPwd, "eCardPwd");
            // Rejects an empty password array.
            ThrowHelper.ThrowIfNonPositive(eCardPwd.Length, "eCardPwd.Length");

            this.RequestSetting.ApiParams.Add("Account", this.DesEncrypt(userAccount));
            // Passwords are joined with '|' before encryption; for example {"12", "34"} is
            // encrypted as "12|34".
            this.RequestSetting.ApiParams.Add("ECardPwd", this.DesEncrypt(string.Join("|", eCardPwd)));
            this.FillPwdRedirUri();
        }
    }
}
