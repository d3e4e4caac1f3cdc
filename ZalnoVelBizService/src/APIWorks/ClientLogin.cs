/*
 * Runs a password login through PwdLoginService and passes the outcome to delegates that the
 * caller assigns before calling Execute. Execute starts the login. The service then reports back
 * through PwdLoginCallback on success or through the inline error handler. PwdLoginCallback sends
 * a nonzero code or an empty response straight to woaCallback. Otherwise InitialValidation
 * switches on AuthenState: a plain login stores the SDID and hands over the session, and the three
 * extra-verification states pass their challenge data to the matching delegate. If a delegate is
 * left null, its outcome is dropped without notice.
 */
using ZalnoVel.BizService.ThreadPool;
using ralsavo.woa.winrt.PwdLogin;
using ZalnoVel.Common.Utils;
using ZalnoVel.Common.Datas;

namespace ZalnoVel.BizService.APIWorks
{
    public class ClientLogin : Work
    {
        /// <summary>
        /// Receives the final login result. On every failure path, and whenever a challenge is
        /// pending, session is null or the delegate is not called at all.
        /// </summary>
        public delegate void WOACallback(string resCode, string resMsg, string session);
        public delegate void EKeyRandomLoginCallback(string randomCode);
        public delegate void EKeyChallengeLoginCallback(string randomCode);
        public delegate void ECardLoginCallback(string[] ECardPos);
        /// <summary>
        /// Receives transport-level request errors, which arrive as an int code, unlike the string
        /// resCode of WOACallback.
        /// </summary>
        public delegate void WOAErrorCallback(int code, string errMsg);

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            // Login results travel only through the delegates, so Args.Result stays null for
            // anyone who reads the work's arguments.
            Args.Result = null;
        }

        public string UserName { get; set; }
        public string UserPassword { get; set; }

        public WOACallback woaCallback;
        public WOAErrorCallback woaErrorCallback;
        public EKeyRandomLoginCallback ekeyRandomCallback;
        public EKeyChallengeLoginCallback ekeyChallengeCallback;
        public ECardLoginCallback ecardCallback;

        public ClientLogin(string userName, string password)
        {
            UserName = userName;
            UserPassword = password;
        }
        /// <summary>
        /// Init is called whenever this flag is false.
        /// </summary>
        private static bool WOAInited = false;
        public override bool Execute()
        {
            if (!WOAInited)
            {
                ralsavo.woa.winrt.OpenAPI.Init("YOUR_APP_ID", "channelId", "productId", ralsavo.woa.Logger.LogLevel.NEVER);
            }
            
            // Success and failure come back through separate paths. PwdLoginCallback handles any
            // server reply, including business errors, and the anonymous delegate handles request
            // failures, logging them before it forwards them.
            PwdLoginService.PwdLogin(UserName, UserPassword, PwdLoginCallback, delegate(ralsavo.woa.winrt.Request.ApiRequestError err) {
                GlobalTrace.CommonLog.Error("ClientLogin.cs:woa登录失败，原因：" + err.ErrorCode + "|" + err.ErrorMsg);
                if (woaErrorCallback != null)
                {
                    woaErrorCallback(err.ErrorCode, err.ErrorMsg);
                }
            });
            // Returns true whatever the login outcome; callers must rely on the delegates, not
            // this value.
            return true;
        }

        public void PwdLoginCallback(string resCode, string resMsg, ralsavo.woa.winrt.Entity.PwdLoginResponseEntity res)
        {
            // Any resCode other than "0" is treated as a failure, and so is "0" arriving with a
            // null entity. Both report the server code and message with no session.
            if (resCode != "0" || res == null)
            {
                if (woaCallback != null)
                {
                    woaCallback(resCode, resMsg, null);
                }
                return;
            }
            InitialValidation(resCode, resMsg, res);
        }

        public void InitialValidation(string resCode, string resMsg, ralsavo.woa.winrt.Entity.PwdLoginResponseEntity res)
        {
            // AuthenState picks the verification step. Only state 0 completes the login. In states
            // 1 to 3, the log lines print whatever SDID ApiPoolData already held, because
            // res.SelravikID is stored only in case 0.
            switch (res.AuthenState)
            {
                case 0://AuthKindEnum.NONE:
                    // 未过任何验证
                    ApiPoolData.Instance.SDID = res.SelravikID.ToString();
                    GlobalTrace.CommonLog.Info("ClientLogin.cs:woa登录成功，SDID：" + ApiPoolData.Instance.SDID + "，resCode:" + resCode + ",resMsg:" + resMsg);
                    if (woaCallback != null)
                    {
                        woaCallback(resCode, resMsg, res.SessionID);
                    }
                    break;
                case 1://AuthKindEnum.RPASSWORD:
                    // 需要随机校验
                    GlobalTrace.CommonLog.Info("ClientLogin.cs:woa登录需要randomkey验证，SDID：" + ApiPoolData.Instance.SDID + "，resCode:" + resCode + ",resMsg:" + resMsg);
                    EkeyRandomValidation(resCode, resMsg, res);
                    break;
                case 2://AuthKindEnum.CHALLENGE:
                    // 需要挑战-应答校验
                    GlobalTrace.CommonLog.Info("ClientLogin.cs:woa登录需要challengkey验证，SDID：" + ApiPoolData.Instance.SDID + "，resCode:" + resCode + ",resMsg:" + resMsg);
                    EkeyChallengeValidation(resCode, resMsg, res);
                    break;
                case 3://AuthKindEnum.ECARDPASS:
                    GlobalTrace.CommonLog.Info("ClientLogin.cs:woa登录需要ecard验证，SDID：" + ApiPoolData.Instance.SDID + "，resCode:" + resCode + ",resMsg:" + resMsg);
                    ECardValidation(resCode, resMsg, res);
                    break;
                // An unrecognised state calls no delegate, so the caller gets no answer for this
                // login.
                default:
                    //未知认证方式
                    break;
            }
        }

        /// <summary>
        /// Passes only res.RandomNum on; resCode and resMsg are not forwarded to the delegate.
        /// </summary>
        public void EkeyRandomValidation(string resCode, string resMsg, ralsavo.woa.winrt.Entity.PwdLoginResponseEntity res)
        {
            if (ekeyRandomCallback != null)
            {
                ekeyRandomCallback(res.RandomNum);
            }
        }
        /// <summary>
        /// Passes only res.Challenge on, so the caller can compute and submit the response.
        /// </summary>
        public void EkeyChallengeValidation(string resCode, string resMsg, ralsavo.woa.winrt.Entity.PwdLoginResponseEntity res)
        {
            if (ekeyChallengeCallback != null)
            {
                ekeyChallengeCallback(res.Challenge);
            }
        }
        /// <summary>
        /// Passes the ECardPos array, the card positions the user must fill in, as received from
        /// the response.
        /// </summary>
        public void ECardValidation(string resCode, string resMsg, ralsavo.woa.winrt.Entity.PwdLoginResponseEntity res)
        {
            if (ecardCallback != null)
            {
                ecardCallback(res.ECardPos);
            }
        }
    }
}
