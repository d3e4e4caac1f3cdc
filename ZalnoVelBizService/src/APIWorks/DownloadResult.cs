/*
 * Carries a download outcome: a success flag and failure or success details.
 */
using System;


namespace ZalnoVel.BizService.APIWorks
{
    public class DownloadResult
    {
        public bool Succeed { get; set; }
        public String FailedInfo { get; set; }
        public Object SucceedInfo { get; set; }

    }
}
