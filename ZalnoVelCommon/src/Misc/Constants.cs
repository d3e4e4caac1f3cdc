/*
 * Holds shared values: database ids, the default user's identity, file and folder names, response
 * JSON keys, the SMTP settings read by CrashReport, timer intervals in milliseconds, and custom
 * window-message ids with their names. Nothing here runs code, and most members are compile-time
 * constants.
 */
using System;

namespace ZalnoVel.Common.Misc
{
    public static class Constants
    {
        #region *****
        #region Const String

        public const string DB_BIZ_ID = "biz";
        public const string DB_SYS_ID = "sys";
        public const string DB_LOG_ID = "log";

        public const string DefaultNickName = "Default";
        /// <summary>
        /// ApiPoolData.IsDefaultUser compares SDID with the literal "000000", so this value must
        /// stay equal to it for the default user to be recognized.
        /// </summary>
        public const string DefaultUserSdid = "000000";
        public const string DefaultUserAccessToken = "Default-000000";

        public const string ExternFiles = "ExternFiles";
        public const string ReserveBookCoverFiles = "covers.zip";
        /// <summary>
        /// A single comma-separated string; splitting it on ',' gives three archive names.
        /// </summary>
        public const string ReserveBookSnbFiles
            = "10_1122201.zip,"			//1000 new book free
            + "20050_6116627.zip,"	    //20050书籍套装
            + "20050_6116628.zip";      //20050书籍套装

        public const string s_UsersString = "Users";
        public const string s_TempString = "temp";
        public const string s_CachesString = "Caches";
        public const string s_ThumbnailString = "thumbnail";
        public const string s_MediaString = "media";

        public const string LogSuffix = ".txt";

        public const string ConfigRelPath = "config";
        public const string SnbPubKeyRelPath = "cache";

        /// <summary>
        /// Both success codes are 0, so a check against either constant accepts the same value.
        /// </summary>
        public const int SERVER_OK = 0;
        public const int RETURN_OK = 0;
        public const string ESCAPE = "![escape]";

        /// <summary>
        /// Common Return INFO
        /// </summary>
        public const string KEY_CODE = "code";
        public const string KEY_RETURN_CODE = "return_code";
        public const string KEY_RETURN_MESSAGE = "return_message";
        public const string KEY_ERROR_CODE = "error_code";
        public const string KEY_ERROR_MESSAGE = "error_message";
        public const string KEY_DATA = "data";
        public const string KEY_DATA_ENTRY = "data.entry";
        public const string KEY_DATA_TOTALCOUNT = "data.totalcount";
        public const string KEY_ENTRY = "entry";

        public const string KEY_BOOK_DOWNLOADCHAPTERINFO = "downloadchapterinfo";
        public const string KEY_BOOK_VIPCHAPTERINFOLIST = "vipchapterinfolist";
        /// <summary>
        /// Has the same value as KEY_DATA_ENTRY, so either key reads the same field.
        /// </summary>
        public const string KEY_BOOK_LIST = "data.entry";

        public const string BAMBOOK_DESC = "Bambook";

        /// <summary>
        /// CrashReport.SendCrashReportViaSMTP reads these, sending from and to SMTP_USERNAME on
        /// SMTP_PORT with SSL turned on.
        /// </summary>
        public const string SMTP_SERVER = "smtp.163.com";
        public const int SMTP_PORT = 25;
        public const string SMTP_USERNAME = "crash-report@mail.example";
        public const string SMTP_PWD = "YOUR_SMTP_PASSWORD";

        #endregion //Const String
        #region Const Number
        /// <summary>
        /// 5 Seconds
        /// </summary>
        public const int AD_CHANGE_INTERVAL = 5 * 1000;
        /// <summary>
        /// 30 secs
        /// </summary>
        public const int NET_CHECKNET_INTERVAL = 30 * 1000;

        /// <summary>
        /// reload time interval
        /// </summary>
        public const int STATUS_PERIOD = 5 * 1000;

        /// <summary>
        /// Unlike the const ids that follow, these three are static fields and can be reassigned at
        /// run time. The custom ids run from 0x07E9 to 0x07F2 with no repeats, while LAUNCHER_QUIT
        /// sits apart at 0x0010.
        /// </summary>
        public static uint WM_USER_BBQCONNTED = 0x07E9;
        public static uint WM_USER_BBQDISCONNTED = 0x07EA;
        public static uint WM_USER_LAUNCHER_QUIT = 0x0010;
        public const int WM_USER_ENTERFULLSCREEN = 0x07EB;
        public const int WM_USER_EXITFULLSCREEN = 0x07EC;
        public const int WM_USER_NEEDUPDATE = 0x07ED;
        public const int WM_USER_FORCE_LOGOUT = 0x07EE;

        #endregion //Const Number
        #region Custom Message

        public const int WM_ALL_COMPLETE =	0x07EF;
		public const int WM_BOOK_COMPLETE =	0x07F0;
		public const int WM_BOOK_PROGRESS =	0x07F1;
		public const int WM_BOOK_START   =	0x07F2;

        #endregion //Custom Message

        /// <summary>
        /// A nested static class, so its values are read as Constants.DownloadItemType.Update and
        /// Constants.DownloadItemType.Sync.
        /// </summary>
        public static class DownloadItemType
        {
            public const string Update = "update";
            public const string Sync = "sync";
        }
        #region Application Window

        public const string S_LAUNCHER_QUIT_NAME = "LauncherQuit";
        public const string WM_USER_BBQCONNTED_NAME = "BambookConnected";
        public const string WM_USER_BBQDISCONNTED_NAME = "BambookDisconnected";

        #region Bambook Sniffer
        #region Constants
        public const string S_BAMBOOKCHECKER_NAME = "BambookChecker";
        public const string S_BAMBOOKCHECKER_CAPTION = "Bambook 网络检测工具";

        #endregion Constants
        #endregion Bambook Sniffer
        #endregion Application Window
        #endregion *****
    }
}
