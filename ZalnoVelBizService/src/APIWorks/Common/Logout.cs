/*
 * Logs the given SDID out. When the network is up, it unbinds the device on the server, stores the
 * token the server returns and starts the push service. It then clears the current user id and
 * SDID in ApiPoolData, marks that user unbound in the database, turns auto-login off and empties
 * the sync work queue. PreExcute and PostExcute share a static flag, so only one logout runs at a
 * time, and none runs for the default user.
 */
using Qualarel.Api.Request;
using ZalnoVel.BizService.ThreadPool;
using Qualarel.Api;
using Qualarel.Api.Entity;
using ZalnoVel.Common.Datas;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.Push;

namespace ZalnoVel.BizService.APIWorks.Common
{
    /// <summary>
    /// 用户注销
    /// 因为切换账号或者删除账号时，会先登出账号，此时数据库中账号可能已经不存在了，导致取不到登出的sdid
    /// 为此，注销时不使用数据库的sdid，取而代之以传入的当前的sdid
    /// </summary>
    public class Logout : Work
    {
        public string SDID
        {
            get;
            set;
        }

        public Logout(string sdid)
        {
            SDID = sdid;
        }
        
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        /// <summary>
        /// Static, so it spans every Logout instance: PreExcute sets it and PostExcute clears it,
        /// and a second logout started in between is refused.
        /// </summary>
        static bool executing = false;
        public override bool PreExcute()
        {
            if (executing || ApiPoolData.Instance.IsDefaultUser)
                return false;
            executing = true;
            return base.PreExcute();
        }

        public override bool PostExcute()
        {
            executing = false;
            return base.PostExcute();
        }

        public override bool Execute()
        {
            if (GlobalData.NetworkConnected)
            {
                Device_Unbind req = new Device_Unbind();
                req.setSdid(SDID);
                long ret = Context.FillResponse(req);
                Api_LoginResponse token_resp = req.GetResponse();

                if (token_resp != null && !string.IsNullOrEmpty(token_resp.token))
                {
                    // The stored lifetime is the reply's expire minus the value FillResponse
                    // returned.
                    ApiPoolData.Instance.SetToken(token_resp.token, token_resp.expire - ret);

                    PushService.GetInstance().StartPushService();
                }
            }

            // The session is cleared whether or not the unbind happened, and before any database
            // step that could fail.
            ApiPoolData.Instance.UserID = "";
            ApiPoolData.Instance.SDID = "";

            // Looked up by the SDID passed in; if that user is already gone the work reports
            // FAILURE, though the session is already cleared.
            User user = DBService.FetchUserBySDID(SDID);
            if (user == null)
            {
                Args.Status = WorkStatus.FAILURE;
                return false;
            }
            user.IsBinded = false;
            if (!DBService.UpdateTable<User>(user))
            {
                Args.Status = WorkStatus.FAILURE;
                return false;
            }

            if (DBService.SetAutoLoginStatus(false) == false)
            {
                Args.Status = WorkStatus.FAILURE;
                return false;
            }

            // 账号改变后任务队列清空
            SyncWorkQueue.SyncWorksSingleton.Clear();

            Args.Status = WorkStatus.SUCCESS;
            return true;
        }
    }
}
