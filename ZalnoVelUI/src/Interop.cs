/*
 * Holds status-icon states, a COM service-provider interface and two page-navigation enums. The
 * interface is declared for COM interop rather than implemented in managed code. CurrentWebPage
 * starts at None with value zero, which is also its default.
 */
using System;
using System.Windows;

namespace ZalnoVel.UI
{
    /// <summary>
    /// 状态栏图标状态
    /// </summary>
    public enum StatusIcon
    {
        None,
        Syncning,
        SyncDone
    }

    /// <summary>
    /// ComImport with an IUnknown-based layout tells the runtime this is an existing COM interface,
    /// identified by the given GUID. QueryService's result is marshalled back as an IUnknown
    /// object.
    /// </summary>
    [System.Runtime.InteropServices.Guid("6d5140c1-7436-11ce-8034-00aa006009fa"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown), System.Runtime.InteropServices.ComImport]
    interface IServiceProvider
    {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        object QueryService(ref System.Guid guidService, ref System.Guid riid);
    }

    #region 页面导航相关

    /// <summary>
    /// BambookPage包含的组件(枚举值与TabPanel项的顺序、值对应)
    /// </summary>
    public enum BambookPageComponent
    {
        PAGE = 1,
        BROWSER = 2
    }

    /// <summary>
    /// Bambook浏览器当前显示的网页
    /// </summary>
    public enum CurrentWebPage
    {
        None = 0, //空白的可执行命令的地方
        WebMgr = 1,
        LocalMgr = 2,
        Upgrading = 3,
        NetworkError = 4, //连不上服务器
        UpgradeFailed = 5,
    }

    #endregion
}
