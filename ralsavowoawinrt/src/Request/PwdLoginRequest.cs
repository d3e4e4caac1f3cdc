/*
 * Builds the account-password login request (request code 201). It DES-encrypts the account and
 * password, adds fixed AutoLogin and SaveTime values, and then fixes the request URI.
 */
namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 账号登录流程
    /// </summary>
    class PwdLoginRequest : PwdLoginAbstractRequest
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="guid">客户端唯一表示</param>
        /// <param name="userAccount">登录帐号</param>
        /// <param name="password">登录密码</param>
        public PwdLoginRequest(string guid, string userAccount, string password)
            : base("201", guid)
        {
            utils.ThrowHelper.ThrowIfNull(userAccount, "userAccount");
            utils.ThrowHelper.ThrowIfNull(password, "password");

            this.RequestSetting.ApiParams.Add("Account", this.DesEncrypt(userAccount));
            this.RequestSetting.ApiParams.Add("Pwd", this.DesEncrypt(password));
            this.RequestSetting.ApiParams.Add("AutoLogin", "1");
            this.RequestSetting.ApiParams.Add("SaveTime", "30");
            // Must stay last so that the credentials and login options appear in the query string.
            this.FillPwdRedirUri();
        }
    }
}
