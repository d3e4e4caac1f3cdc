/*
 * Logs in without the network by loading the last logged-in user from the database into
 * ApiPoolData and setting the login method to OFFLINE. It needs such a user to exist, as each
 * field is read straight from it, and it always reports SUCCESS.
 */
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks.Common
{
    public class OffLineLogin : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        public override bool Execute()
        {
            var user = DBService.GetLastLoginUser();

            ApiPoolData.Instance.UserID = user.OAuserID;
            ApiPoolData.Instance.SDID = user.SDID;
            ApiPoolData.Instance.NickName = user.NickName;
            ApiPoolData.Instance.Balance = user.Balance;

            Args.Status = WorkStatus.SUCCESS;
            GlobalData.LoginMethed = LOGIN_METHED.OFFLINE;
            GlobalTrace.CommonLog.Info("OffLineLogin.cs:OffLineLogin成功");
            return true;
        }
    }
}
