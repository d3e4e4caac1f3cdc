namespace ralsavo.woa.winrt
{
    /// <summary>
    /// SDK入口
    /// </summary>
    public static class OpenAPI
    {
        /// <summary>
        /// 应用ID, set by Init
        /// </summary>
        public static string AppId { get; private set; }

        /// <summary>
        /// Keeps the app id and points the SDK at the production server, or at PassportUrl when
        /// that is set. Channel, product and log level are accepted but not used.
        /// </summary>
        public static void Init(string appId, string channelId, string productId, Logger.LogLevel logLevel)
        {
            AppId = appId;
            SDKConfig.SetServer(0);
        }
    }
}
