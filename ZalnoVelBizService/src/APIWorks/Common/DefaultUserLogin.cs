/*
 * Signs in the locally stored default user without contacting the server. Execute sets UserID and
 * SDID in ApiPoolData from the database record, adds the user's reserved books on first login,
 * marks success and records the DEBUG login method.
 */
using Qualarel.Api;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Datas;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks.Common
{
    /// <summary>
    /// 默认用户登陆
    /// </summary>
    public class DefaultUserLogin : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();

        }
        public override bool Execute()
        {
            if (Args == null)
            {
                ConstructArgs();
            }

            User defaultUser = DBService.GetDefaultUser();

            ApiPoolData.Instance.UserID = defaultUser.OAuserID;
            ApiPoolData.Instance.SDID = defaultUser.SDID;
            //非默认用户在AutoLogin的OK后进行
            if (defaultUser.IsFirstLogin)
            {
                DBService.AddReservedBooksForUser(defaultUser.SDID);
                defaultUser.IsFirstLogin = false;
                DBService.UpdateCurrentUser(defaultUser);
            }

            if (Args != null)
            {
                Args.Status = WorkStatus.SUCCESS;
            }
            GlobalData.LoginMethed = LOGIN_METHED.DEBUG;
            GlobalTrace.CommonLog.Info("DefaultLogin.cs:DefaultLogin成功");

            return true;
        }
    }
}
