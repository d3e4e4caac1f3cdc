/*
 * Looks up a fixed Windows service by name. When it is missing or not Running, the work logs this
 * and starts a helper executable from this assembly's folder with the -servicerepair argument. A
 * failed start is only logged, and the work returns true whether or not a repair was launched.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 检查外部服务，如果服务不存在或没有启动，则运行修复功能
    /// </summary>
    public class ServiceChecker : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        public override bool Execute()
        {
            var services = ServiceController.GetServices();

            var service = services.FirstOrDefault(s => s.ServiceName == "BambookNetServer3");
            // Any state other than Running, such as Stopped, StartPending or Paused, triggers the
            // repair.
            if (service == null || (service != null && service.Status != ServiceControllerStatus.Running))
            {
                GlobalTrace.CommonLog.Info("BambookNetServer3 does not running.");

                var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ZalnoVelHelper.exe");
                try
                {
                    // Process.Start does not wait for the helper, so the outcome of the repair is
                    // not known here.
                    System.Diagnostics.Process.Start(path, "-servicerepair");
                }
                catch (Exception ex)
                {
                    GlobalTrace.CommonLog.Error("Error occurred in repair BambookNetServer3", ex);
                }
            }
            
            return true;
        }
    }
}
