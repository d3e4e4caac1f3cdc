using System;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Win32 and COM constants used by the device page's embedded browser.
    /// </summary>
    public static class NativeConstant
    {
        /// <summary>
        /// InternetSetOption option that ends the browser session and clears its session cache.
        /// </summary>
        public const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

        /// <summary>
        /// IID of IWebBrowser2, asked for through QueryService with SID_SWebBrowserApp.
        /// </summary>
        public static readonly Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E");
    }
}
