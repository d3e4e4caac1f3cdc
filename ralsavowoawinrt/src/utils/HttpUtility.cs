/*
 * Percent-encodes a string through Uri.EscapeDataString; a null string throws
 * ArgumentNullException.
 */
using System;

namespace ralsavo.woa.winrt.utils
{
    static class HttpUtility
    {
        public static string UrlEncode(string str)
        {
            return Uri.EscapeDataString(str);
        }
    }
}
