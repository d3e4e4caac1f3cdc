/*
 * Generates a key pair in the native engine and uploads the returned key to the server. If no key
 * comes back, nothing is sent and the work returns true. A missing reply or a return code other
 * than SUCCESS is logged as fatal and returns false.
 */
using Qualarel.Api.Request;
using ZalnoVel.BizService.Native;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks.Common
{
    public class UpdateRsaPublicKey : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        public override bool Execute()
        {
            var key = SnbEngine.Instance.GenerateKeyPair();
            if (!string.IsNullOrEmpty(key))
            {
                Device_UpdateRsaPublicKey req = new Device_UpdateRsaPublicKey(key);
                Context.FillResponse(req);
                // A reply alone is not enough; its return code must also be SUCCESS.
                if (req.GetResponse() == null || req.GetReturnCode() != ApiCode.SUCCESS)
                {
                    GlobalTrace.CommonLog.Fatal("UpdateRsaPublicKey.cs: 上传公钥失败！");
                    return false;
                }
                else
                {
                    GlobalTrace.CommonLog.Info("UpdateRsaPublicKey.cs: 上传公钥成功！");
                }
            }

            return true;
        }
    }
}
