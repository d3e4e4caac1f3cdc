/*
 * Fetches the user's base info from the server, stores its nickname and balance in the shared
 * ApiPoolData instance and the local User table, and reports the outcome through Args.Status and
 * the return value.
 */
using Qualarel.Api.Request;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using Qualarel.Api;
using Qualarel.Api.Entity;
using System;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks.Common
{
    /// <summary>
    /// 封装“查询用户昵称和余额”
    /// </summary>
    public class GetUserInfo : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            // Result stays null on every path, so callers read only Status and the return value.
            Args.Result = null;
        }

        /// <summary>
        /// Updates the shared nickname and balance first, then copies the response into the User
        /// table.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                User_GetUserInfo req = new User_GetUserInfo();
                Context.FillResponse(req);
                Api_UserbaseInfo resp = req.GetResponse();

                // A null response is a failure, with no ErrorEnum set.
                if (resp != null)
                {
                    ApiPoolData.Instance.NickName = resp.nickname;
                    ApiPoolData.Instance.Balance = resp.balance;
                    // If this copy throws, the catch reports failure, but the nickname and balance
                    // set above stay updated.
                    DBService.CopyMsgToTable<Api_UserbaseInfo>(resp, typeof(User), null, null);
                    Args.Status = WorkStatus.SUCCESS;
                    return true;
                }
                else
                {
                    Args.Status = WorkStatus.FAILURE;
                }

                return false;
            }
            catch (Exception)
            {
                // Any exception, from the request or the database copy, ends with FAILURE and
                // false.
                Args.Status = WorkStatus.FAILURE;
                return false;
            }
        }
    }
}
