using log4net;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// The program's two logs: CommonLog for everything, PushLog for the push connection.
    /// </summary>
    public static class GlobalTrace
    {
        public static readonly ILog CommonLog = LogManager.GetLogger("CommonLog");
        public static readonly ILog PushLog = LogManager.GetLogger("PushLog");
    }
}
