using System;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 封面下载结果
    /// CoverLocalPath is the cover's file name under GlobalData.CoverPath, e.g. "3_1024.jpg"; it
    /// stays null when the download failed.
    /// </summary>
    public class CoverDownloadResult
    {
        public Int32 RpId
        {
            get;
            set;
        }

        public Int32 BookId
        {
            get;
            set;
        }

        public String CoverLocalPath
        {
            get;
            set;
        }
    }
}
