using ZalnoVel.BizModel.Sync;

namespace ZalnoVel.BizService.ThreadPool
{
    /// <summary>
    /// 同步事件处理
    /// sender:当前触发事件的类
    /// e:同步状态参数
    /// </summary>
    public delegate void SyncStateChangedHandler(object sender, SyncStateChangedArgs e);
}
