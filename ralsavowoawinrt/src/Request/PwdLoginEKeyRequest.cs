using ralsavo.woa.winrt.utils;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 密宝验证请求流程: the second step of a password login that asked for the e-key's random code
    /// or challenge answer, sent to login.shtm like the account and e-card steps.
    /// </summary>
    class PwdLoginEKeyRequest : PwdLoginAbstractRequest
    {
        /// <param name="guid">客户端唯一标示</param>
        /// <param name="userAccount">登录帐号</param>
        /// <param name="eKeyPwd">密宝随机码或挑战码的应答</param>
        public PwdLoginEKeyRequest(string guid, string userAccount, string eKeyPwd)
            : base("202", guid)
        {
            ThrowHelper.ThrowIfNull(userAccount, "userAccount");
            ThrowHelper.ThrowIfNull(eKeyPwd, "eKeyPwd");

            this.RequestSetting.ApiParams.Add("Account", this.DesEncrypt(userAccount));
            this.RequestSetting.ApiParams.Add("EKeyPwd", this.DesEncrypt(eKeyPwd));
            this.FillPwdRedirUri();
        }
    }
}
