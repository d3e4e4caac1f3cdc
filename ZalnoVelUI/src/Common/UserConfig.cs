/*
 * Exposes UserConfig.ini under GlobalData.ConfigPath as one lazily created IniConfig;
 * UserGuideManager reads and writes its per-version guide flags through Instance.
 */
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI.Common
{
    public class UserConfig : IniConfig
    {
        private static UserConfig _instance = null;
        private UserConfig()
        {
            Init(GlobalData.ConfigPath + "\\UserConfig.ini");
        }
        public static UserConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserConfig();
                }
                return _instance;
            }
        }
    }
}
