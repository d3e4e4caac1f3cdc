/*
 * Provides each user's reading settings. GetConfig looks up the Configure record for an id through
 * DBService. The first time an id has no record, it builds defaults and inserts them. SaveConfig
 * writes a changed record back. The lookup and the first-time insert run under one static lock, so
 * that sequence is not interleaved between callers.
 */
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;

namespace ZalnoVel.UI.Common
{
    public class ReadConfig
    {
        private static ReadConfig _instance = null;
        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public static ReadConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ReadConfig();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Public and static, so every GetConfig call on any instance shares this one lock.
        /// </summary>
        public static object LockObject = new object();
        public Configure GetConfig(string sdid)
        {
            lock (LockObject)
            {
                Configure config = DBService.UserConfig(sdid);
                // No stored record: defaults come from ReadPageTheme constants and fixed values,
                // and inserting them lets later calls find the record.
                if (config == null)
                {
                    config = new Configure();
                    config.UserId = sdid;
                    config.PageWidth = ReadPageTheme.DEFAULT_PAGE_WIDTH;
                    config.FontSize = ReadPageTheme.DEFAULT_FONTSIZE;
                    config.FontFamily = "方正兰亭黑体";
                    config.IsScrollScreenOpened = (true);
                    config.PageBackGround = "default";
                    config.PageForeGround = "#5e4f39";
                    config.TitleColor = "#c6bba5";
                    config.FlipStyle = (TurnPageStyleEnum.NoStyle).ToString();
                    config.LineSpace = ReadPageTheme.DEFAULT_LINESIZE;
                    config.AutoScrollSpeed = ReadPageTheme.DEFAULT_SCROLLSCREENSPEE;
                    DBService.AddUserConfig(config);
                }
                // An existing record with a null or empty font family gets the default only in the
                // returned object; it is not written back here.
                if (string.IsNullOrEmpty(config.FontFamily))
                {
                    config.FontFamily = "方正兰亭黑体";
                }
                return config;
            }
        }


        /// <summary>
        /// Returns DBService's result and runs outside LockObject.
        /// </summary>
        public bool SaveConfig(Configure config)
        {
            return DBService.UpdateUserConfig(config);
        }


    }
}
