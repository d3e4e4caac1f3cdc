/*
 * Callback signature that receives a work item's WorkEventArgs outcome.
 */
namespace ZalnoVel.BizService.ThreadPool
{
    public delegate void WorkEventHandler(object sender, WorkEventArgs args);
}
