/*
 * Lists the states a request's response can end in; None, as member zero, is the default value.
 */
namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 响应状态
    /// </summary>
    internal enum ResponseStatus
    {
        None,
        Completed,
        Error,
        TimedOut,
        Aborted
    }
}
