/*
 * Enums for sync state, book status and upload status, plus a small interface that exposes a URI.
 * Several enums add alias members that reuse the numbers of earlier members, so either name gives
 * the same value.
 */
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizModel.ViewModel;
using ZalnoVel.Common;

namespace ZalnoVel.BizModel.DataModel
{
    public enum SyncState
    {
        IsSyncing = 1,
        CancelSync,
        SyncFinished,
        IsDownloading,
        /// <summary>
        /// NONE is 0, the value of a SyncState field that was never set. The other names reuse 1 to
        /// 4; for example, IDLE equals SyncFinished, which is 3.
        /// </summary>
        NONE = 0, SYNCING = IsSyncing, Syncing = IsSyncing, CANCELING = CancelSync,
        IDLE = SyncFinished, DOWNLOADING = IsDownloading,
    }

    public enum BookStatus
    {
        Normal,                     //正常状态
        SyncChapter,                //后台同步中
        Downloading,                //正在下载
        Suspend,                    //暂停
        /// <summary>
        /// These names reuse earlier values. NormalWithChapter equals Normal (0), and
        /// NormalWithoutChapter equals SyncChapter and InQueue (1), so comparing values cannot tell
        /// them apart.
        /// </summary>
        NormalWithChapter = 0,      //本地正常且已经同步章节列表
        NormalWithoutChapter = 1,   //本地正常且没有同步章节列表
        Success = Normal, InQueue = SyncChapter, ClickToDownload = Suspend
    }

    internal interface IBook
    {
        string URI { get; }
    }

    /// <summary>
    /// 图书的上传的状态
    /// 8 用户取消操作
    /// </summary>
    public enum UploadStatus
    {
        None,
        Converting,
        ConvertFailed,
        ConvertCompleted,
        Uploading,
        UploadFailed,
        Completed,
        DiskSpaceNotEnough,
        UserCanceled,
        正在转换 = Converting, 转换失败 = ConvertFailed, 转换完成 = ConvertCompleted, 正在上传 = Uploading,
        公有书籍失败 = UploadFailed, 公有书籍完成 = Completed, 已终止出现磁盘空间不足 = DiskSpaceNotEnough,
        已终止所有书籍的添加 = UserCanceled
    }
}
