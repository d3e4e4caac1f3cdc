/*
 * Signs the last bound user back in with the device certificate and a stored SDID, without a
 * password. Execute first makes sure a device certificate exists, running DeviceRegist when the
 * database has none, and then loads the last logged-in user from the database. It asks the server
 * for a challenge code through the shared BaseRequest.Context and sends that code, the channel and
 * the SDID in a login request. On a matching reply it stores the token, SDID and user ID in
 * ApiPoolData, writes the reply to the User table, counts new coupons and starts the push service;
 * every other path sets FAILURE and returns false.
 */
using System;
using System.Collections.Generic;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using Qualarel.Api.Request;
using ZalnoVel.BizService.Push;
using Qualarel.Api.Entity;

namespace ZalnoVel.BizService.APIWorks.Common
{
    /// <summary>
    /// 使用已经存在SDID 和 证书登陆换取token的接口
    /// </summary>
    public class AutoLogin : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        public AutoLogin()
        {
        }
        
        public override bool Execute()
        {
            if (Args == null)
            {
                ConstructArgs();
            }

            var cert = DBService.GetDeviceCert();
            // Registration runs only when no certificate is stored, and a failed registration ends
            // the login with FAILURE.
            if (string.IsNullOrEmpty(cert))
            {
                DeviceRegist request = new DeviceRegist();
                bool ret = request.Execute();
                if (ret == false)
                {
                    Args.Status = WorkStatus.FAILURE;
                    return false;
                }
            }

            var lastUser = DBService.GetLastLoginUser();

            if (lastUser == null)
            {
                Args.Status = WorkStatus.FAILURE;
                return false;
            }

            // A user that exists but is not bound cannot sign in by SDID, so it fails the same way
            // as a missing user.
            if (lastUser.IsBinded == false)
            {
                Args.Status = WorkStatus.FAILURE;
                return false;
            }
            
            //验证一次
            var challenge_request = new Device_GetChallenge();
            var context = Qualarel.Api.BaseRequest.Context;
            // The login request below carries the code from this reply, so the two requests must
            // run in this order on the same context.
            context.FillResponse(challenge_request);
            Qualarel.Api.Entity.Api_Challenge challengeResponse = challenge_request == null ? null : challenge_request.GetResponse();
            if (challengeResponse != null)
            {

                Device_LoginWithSdid request = new Device_LoginWithSdid(challengeResponse.code);
                request.setChannelid(ApiPoolData.Channel);
                request.setSdid(lastUser.SDID);
                long returnServerStamp = context.FillResponse(request);

                Qualarel.Api.Entity.Api_LoginResponse response = request.GetResponse();

                if (response != null)
                {
                    // A reply for a different SDID than the stored one is refused before any
                    // shared state in ApiPoolData is touched.
                    if (response.sdid != lastUser.SDID)
                    {
                        Args.Status = WorkStatus.FAILURE;
                        return false;
                    }

                    // The lifetime passed is expire minus the server stamp returned by
                    // FillResponse, so it is measured against the server's clock; for example,
                    // expire 9000 and stamp 6000 give 3000.
                    ApiPoolData.Instance.SetToken(response.token, response.expire - returnServerStamp);
                    ApiPoolData.Instance.SDID = response.sdid;
                    ApiPoolData.Instance.UserID = response.oauserid;

                    DBService.CopyMsgToTable(response, typeof(BizModel.Entity.User));

                    CheckCoupon(response.extension);

                    Args.Status = WorkStatus.SUCCESS;
                    GlobalData.LoginMethed = LOGIN_METHED.AUTO_LOGIN;
                    PushService.GetInstance().StartPushService();
                    GlobalTrace.CommonLog.Info("AutoLogin.cs:自动登录成功。");
                    return true;
                }
                else
                {
                    GlobalTrace.CommonLog.Error("AutoLogin.cs:Device_LoginWithSdid失败。原因：" + request.GetReturnCode() + "|" + request.GetReturnMessage());
                }
            }
            else
            {
                GlobalTrace.CommonLog.Error("AutoLogin.cs:Device_GetChallenge失败。原因：" + challenge_request.GetReturnCode() + "|" + challenge_request.GetReturnMessage());
            }

            Args.Status = WorkStatus.FAILURE;
            return false;
        }

        /// <summary>
        /// Sets NewCouponCount to the number of extension items named couponFlag with value "1";
        /// for items couponFlag=1, couponFlag=0 and couponFlag=1 the count ends at 2. A null
        /// collection keeps the previous count, while an empty one resets it to 0.
        /// </summary>
        private void CheckCoupon(ICollection<Api_ExtensionItem> couponItems)
        {
            if (couponItems != null)
            {
                ApiPoolData.Instance.NewCouponCount = 0;
                foreach (var item in couponItems)
                {
                    if (item.name == "couponFlag" && item.value == "1")
                    {
                        ApiPoolData.Instance.NewCouponCount += 1;
                        GlobalTrace.CommonLog.Info("DeviceLogin.cs:有新礼券消息，数目:" + ApiPoolData.Instance.NewCouponCount);
                    }
                }
            }
        }
    }
}
