namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// State shared by every part: the network and login flags, and the program's folders and
    /// files, under the application data folder unless the start points them elsewhere.
    /// </summary>
    public static class GlobalData
    {
        public static bool NetworkConnected;
        public static LOGIN_METHED LoginMethed = LOGIN_METHED.NO;

        private static readonly string DataPath = GlobalUtil.GetAppDataPath();
        public static string CoverPath = DataPath + "\\Cover";
        public static string SnbPath = DataPath + "\\Snb";
        public static string CachePath = DataPath + "\\Cache";
        public static string ConfigPath = DataPath + "\\Config";
        /// <summary>
        /// The device manager package, unpacked by UpgradeBBMgrPkg into the machine-wide data folder.
        /// </summary>
        public static string BBMgrPath = GlobalUtil.GetPublicAppDataPath() + "\\bb_local";
        public static string CrashPath = DataPath + "\\Crash";
        public static string CrashLogPath = CrashPath + "\\Crash.log";
        public static string AppLogFilePath = DataPath + "\\Log\\AppTrace.log";
        public static string BizDBFilePath = DataPath + "\\biz.db";
    }
}
