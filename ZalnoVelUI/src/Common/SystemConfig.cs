/*
 * Exposes the SystemConfig.ini file under GlobalData.ConfigPath as one lazily created IniConfig;
 * the private constructor loads it through Init on the first access to Instance.
 */
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI.Common
{
    // 系统配置 ini 文件中的对象
    public class SystemConfig : IniConfig
    {
        private static SystemConfig _instance = null;
        private SystemConfig()
        {
            Init(GlobalData.ConfigPath + "\\SystemConfig.ini");
        }
        public static SystemConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SystemConfig();
                }
                return _instance;
            }
        }
    }
    
}
