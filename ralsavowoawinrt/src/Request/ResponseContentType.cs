using System.ComponentModel;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 响应内容类型; the Description is the key a deserializer is registered under.
    /// </summary>
    internal enum ResponseContentType
    {
        [Description("text/json")]
        TEXT_JSON
    }
}
