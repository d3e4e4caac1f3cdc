using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.Tests
{
    /// <summary>
    /// The program's folders (the machine-wide one too) under a fresh temporary folder, and its
    /// three databases opened through DBUtils.InitAsync as the start opens them; once per run.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "zalnovel-tests-" + Path.GetRandomFileName());

        static TestEnvironment()
        {
            // The machine-wide data folder (the device manager package's) is /usr/share on Mono.
            typeof(GlobalUtil).GetField("s_PublicAppDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Folder);
            GlobalData.BBMgrPath = Path.Combine(Folder, "bb_local");
            GlobalData.CoverPath = Path.Combine(Folder, "Cover");
            GlobalData.SnbPath = Path.Combine(Folder, "Snb");
            GlobalData.CachePath = Path.Combine(Folder, "Cache");
            GlobalData.ConfigPath = Path.Combine(Folder, "Config");
            GlobalData.BizDBFilePath = Path.Combine(Folder, "biz.db");
            Directory.CreateDirectory(Folder);
            DBUtils.InitAsync(new Dictionary<string, string>
            {
                { Constants.DB_BIZ_ID, GlobalData.BizDBFilePath },
                { Constants.DB_SYS_ID, Path.Combine(Folder, "sys.db") },
                { Constants.DB_LOG_ID, Path.Combine(Folder, "log.db") },
            });
        }

        public static void Init()
        {
        }
    }
}
