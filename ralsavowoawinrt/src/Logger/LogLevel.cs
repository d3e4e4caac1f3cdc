namespace ralsavo.woa.Logger
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevel
    {
        NEVER
    }
}
