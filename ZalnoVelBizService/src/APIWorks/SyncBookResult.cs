/*
 * Holds the RpId and BookId of a book sync, plus a flag telling whether shelf sync submitted it.
 */
using System;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 指示书籍同步工作的内容
    /// </summary>
    public class SyncBookResult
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

        public Boolean SubmitBySyncShelf
        {
            get;
            set;
        }
    }
}
