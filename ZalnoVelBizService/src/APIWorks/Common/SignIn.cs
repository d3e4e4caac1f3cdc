/*
 * Sends the sign-in request and copies the server's answer into a SignInResult in Args.Result,
 * carrying state, start and end dates, amount and message over one to one. Execute returns true on
 * every path, so callers must read Args.Status. That status is SUCCESS with a result, FAILURE with
 * an error kind when the reply is null, or FAILURE alone after an exception.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;
using System;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks.Common
{
    public class SignIn : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        public override bool Execute()
        {
            try
            {
                User_SignIn req = new User_SignIn();
                var ret = Context.FillResponse(req);
                Api_SignInResult resp = req.GetResponse();

                if (resp != null)
                {
                    Args.Status = WorkStatus.SUCCESS;
                    // The dates are kept as the server's strings; no parsing happens here.
                    Args.Result = new SignInResult
                    {
                        State = resp.state,
                        StartDate = resp.startDate,
                        EndData = resp.endDate,
                        Amount = resp.amount,
                        Msg = resp.msg
                    };
                    return true;
                }
                else
                {
                    Args.Status = WorkStatus.FAILURE;
                    // A positive FillResponse result gives ServerError, zero or less gives
                    // NetworkError.
                    Args.ErrorEnum = (ret > 0) ? ErrorDef.ServerError : ErrorDef.NetworkError;
                }

                return true;
            }
            catch (Exception)
            {
                Args.Status = WorkStatus.FAILURE;
                return true;
            }


        }
    }

    /// <summary>
    /// 签到的结果数据
    /// </summary>
    public class SignInResult
    {
        /// <summary>
        /// 签到状态
        /// </summary>
        public int State
        {
            get;
            set;
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate
        {
            get;
            set;
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndData
        {
            get;
            set;
        }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public int Amount
        {
            get;
            set;
        }

        /// <summary>
        /// 签到后续周期返回信息
        /// </summary>
        public string Msg
        {
            get;
            set;
        }
    }
}
