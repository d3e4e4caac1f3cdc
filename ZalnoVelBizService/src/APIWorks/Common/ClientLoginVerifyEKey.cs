/*
 * Verifies a user's second-factor codes with PwdLoginService and passes the outcome to callbacks
 * the caller supplies. The single-code constructor serves DEVICE and COMMENT, which go through
 * EKeyVerify, and the array constructor serves SafeCard, which goes through ECardVerify. Each
 * branch gives the service two delegates: one for a returned result, which forwards a session ID
 * only when the code is "0", the entity is present and RetValue is 0, and one for a request error,
 * which forwards its numeric code and message. Execute returns true whatever the outcome, so
 * callers learn the result only from woaCallback or woaErrorCallback.
 */
using System;
using ZalnoVel.BizService.ThreadPool;
using Qualarel.Api;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.DataBase;
using ralsavo.woa.winrt.PwdLogin;
using ralsavo.woa.winrt.Request;
using ralsavo.woa.winrt.Entity;
using ZalnoVel.BizService.Push;
using ZalnoVel.Common.Datas;

namespace ZalnoVel.BizService.APIWorks.Common
{
    /// <summary>
    /// 用户密保登陆，获取Token
    /// </summary>
    public class ClientLoginVerifyEKey : Work
    {
        /// <summary>
        /// DEVICE (challenge) and COMMENT (random) both verify one code through EKeyVerify, while
        /// SafeCard verifies an array of codes through ECardVerify.
        /// </summary>
        public enum EKEY_LOGIN_TYPE
        {
            DEVICE,
            COMMENT,
            SafeCard
        }
        /// <summary>
        /// Sent along with the codes and written into every log line of the callbacks.
        /// </summary>
        public string UserName
        {
            get;
            set;
        }
        /// <summary>
        /// The code used by the DEVICE and COMMENT branches; only the first constructor sets it.
        /// </summary>
        public String CodeNeedVerify
        {
            get;
            set;
        }

        /// <summary>
        /// The codes used by the SafeCard branch; only the second constructor sets them, so a
        /// SafeCard built with the single-code constructor passes null to ECardVerify.
        /// </summary>
        public String[] CodesNeedVerify
        {
            get;
            set;
        }

        public EKEY_LOGIN_TYPE LoginType
        {
            get;
            set;
        }

        public ClientLoginVerifyEKey(string userName, string codeNeedVerify, EKEY_LOGIN_TYPE loginType)
        {
            UserName = userName;
            CodeNeedVerify = codeNeedVerify;
            LoginType = loginType;
        }

        public ClientLoginVerifyEKey(string userName, string[] codesNeedVerify, EKEY_LOGIN_TYPE loginType)
        {
            UserName = userName;
            CodesNeedVerify = codesNeedVerify;
            LoginType = loginType;
        }

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        /// <summary>
        /// Receives the service's result code and message; session is r.SessionID on success and
        /// null when any of the success checks fails.
        /// </summary>
        public delegate void WOACallback(String resCode, String resMsg, String session);

        /// <summary>
        /// Receives the numeric code and message of an ApiRequestError when the request fails
        /// instead of returning a result.
        /// </summary>
        public delegate void WOAErrorCallback(int code, string errMsg);

        /// <summary>
        /// Both callback fields are read when the service invokes the delegates, not when Execute
        /// runs, so they must be set before the service replies; a null field means the outcome is
        /// only logged.
        /// </summary>
        public WOACallback woaCallback;

        public WOAErrorCallback woaErrorCallback;

        /// <summary>
        /// Starts the verification that matches LoginType and never sets Args.Status; the outcome
        /// reaches callers only through the callbacks.
        /// </summary>
        public override bool Execute()
        {
            if (Args == null)
            {
                ConstructArgs();
            }
            switch (LoginType)
            {
                // COMMENT and DEVICE pass the same single code, and a LoginType outside the three
                // values matches no case and starts nothing.
                case EKEY_LOGIN_TYPE.COMMENT:
                    PwdLoginService.EKeyVerify(UserName, CodeNeedVerify, 
                        delegate(string code, string msg, PwdLoginResponseEntity r)
                        {
                            // All three checks must pass for success: a code of "0" with a null
                            // entity or a nonzero RetValue still counts as a failure and sends a
                            // null session.
                            if (code != "0" || r == null || r.RetValue != 0)
                            {
                                GlobalTrace.CommonLog.Error(@"ClientLoginVerifyEKey.cs:randomkey登录失败，username：" + UserName + "，resCode:" + code + ",resMsg:" + msg);

                                if (woaCallback != null)
                                {
                                    woaCallback(code, msg, null);
                                }
                            }
                            else
                            {
                                GlobalTrace.CommonLog.Info(@"ClientLoginVerifyEKey.cs:randomkey登录成功，username：" + UserName + "，resCode:" + code + ",resMsg:" + msg);

                                if (woaCallback != null)
                                {
                                    woaCallback(code, msg, r.SessionID);
                                }
                            }
                        },
                        delegate(ApiRequestError err)
                        {
                            GlobalTrace.CommonLog.Error("ClientLoginVerifyEKey.cs:randomkey登录失败，username：" + UserName + "，resCode:" + err.ErrorCode + ",resMsg:" + err.ErrorMsg);

                            if (woaErrorCallback != null)
                            {
                                woaErrorCallback(err.ErrorCode, err.ErrorMsg);
                            }
                        });
                    break;
                // SafeCard sends the whole CodesNeedVerify array through ECardVerify; its success
                // rule and callbacks match the other branches.
                case EKEY_LOGIN_TYPE.SafeCard:
                    PwdLoginService.ECardVerify(UserName, CodesNeedVerify,
                        delegate(string code, string msg, PwdLoginResponseEntity r)
                        {
                            if (code != "0" || r == null || r.RetValue != 0)
                            {
                                GlobalTrace.CommonLog.Error(@"ClientLoginVerifyEKey.cs:safecard登录失败，username：" + UserName + "，resCode:" + code + ",resMsg:" + msg);

                                if (woaCallback != null)
                                {
                                    woaCallback(code, msg, null);
                                }
                            }
                            else
                            {
                                GlobalTrace.CommonLog.Info(@"ClientLoginVerifyEKey.cs:safecard登录成功，username：" + UserName + "，resCode:" + code + ",resMsg:" + msg);

                                if (woaCallback != null)
                                {
                                    woaCallback(code, msg, r.SessionID);
                                }
                            }
                        },
                        delegate(ApiRequestError err)
                        {
                            GlobalTrace.CommonLog.Error("ClientLoginVerifyEKey.cs:safecard登录失败，username：" + UserName + "，resCode:" + err.ErrorCode + ",resMsg:" + err.ErrorMsg);

                            if (woaErrorCallback != null)
                            {
                                woaErrorCallback(err.ErrorCode, err.ErrorMsg);
                            }
                        });
                    break;
                // DEVICE makes the same EKeyVerify call as COMMENT, and only the log text differs.
                case EKEY_LOGIN_TYPE.DEVICE:
                    PwdLoginService.EKeyVerify(UserName, CodeNeedVerify,
                       delegate(string code, string msg, PwdLoginResponseEntity r)
                       {
                           if (code != "0" || r == null || r.RetValue != 0)
                           {
                               GlobalTrace.CommonLog.Error(@"ClientLoginVerifyEKey.cs:challengkey登录失败，username：" + UserName + "，resCode:" + code + ",resMsg:" + msg);

                               if (woaCallback != null)
                               {
                                   woaCallback(code, msg, null);
                               }
                           }
                           else
                           {
                               GlobalTrace.CommonLog.Error(@"ClientLoginVerifyEKey.cs:challengekey登录成功，username：" + UserName + "，resCode:" + code + ",resMsg:" + msg);

                               if (woaCallback != null)
                               {
                                   woaCallback(code, msg, r.SessionID);
                               }
                           }
                       },
                       delegate(ApiRequestError err)
                       {
                           GlobalTrace.CommonLog.Error("ClientLoginVerifyEKey.cs:challengekey登录失败，username：" + UserName + "，resCode:" + err.ErrorCode + ",resMsg:" + err.ErrorMsg);

                           if (woaErrorCallback != null)
                           {
                               woaErrorCallback(err.ErrorCode, err.ErrorMsg);
                           }
                       });
                    break;
            }
            
            
            return true;
        }

    }
}
