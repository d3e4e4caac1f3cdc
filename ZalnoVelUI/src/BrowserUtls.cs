using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Native calls and COM event hook-up for the embedded web browser.
    /// </summary>
    public static class BrowserUtls
    {
        /// <summary>
        /// Turns a feature of the embedded web browser on or off (urlmon); returns an HRESULT.
        /// </summary>
        [DllImport("urlmon.dll")]
        [PreserveSig]
        public static extern int CoInternetSetFeatureEnabled(int featureEntry, [MarshalAs(UnmanagedType.U4)] int dwFlags, bool fEnable);

        /// <summary>
        /// Sets a WinINet option; a zero handle applies it to the whole process.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// Advises sink on the connection point iid of the COM object source. Returns the point to
        /// unadvise later, or null when source has no such point.
        /// </summary>
        public static IConnectionPoint Advise(object source, Guid iid, object sink, out int cookie)
        {
            cookie = 0;
            IConnectionPointContainer container = source as IConnectionPointContainer;
            if (container == null)
            {
                return null;
            }
            IConnectionPoint point;
            container.FindConnectionPoint(ref iid, out point);
            if (point != null)
            {
                point.Advise(sink, out cookie);
            }
            return point;
        }
    }

    /// <summary>
    /// The DWebBrowserEvents2 members the device page handles, by their DISPIDs.
    /// </summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(251)]
        void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool Cancel);

        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL, [In] ref object Frame, [In] ref object StatusCode, [In, Out] ref bool Cancel);
    }

    /// <summary>
    /// The DWebBrowserEvents (IE 3 style) member the device page handles, by its DISPID.
    /// </summary>
    [ComImport, Guid("EAB22AC2-30C1-11CF-A7EB-0000C05BAE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents
    {
        [DispId(107)]
        void NewWindow([In, MarshalAs(UnmanagedType.BStr)] string URL, [In] int Flags, [In, MarshalAs(UnmanagedType.BStr)] string TargetFrameName, [In] ref object PostData, [In, MarshalAs(UnmanagedType.BStr)] string Headers, [In, Out] ref bool Processed);
    }

    public delegate void NavigateErrorHandler(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel);
    public delegate void NewWindow2Handler(ref object ppDisp, ref bool Cancel);
    public delegate void NewWindowHandler(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed);

    /// <summary>
    /// Sink advised on DWebBrowserEvents2; passes the events on to its handlers.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class WebBrowserEvents2Sink : DWebBrowserEvents2
    {
        public event NewWindow2Handler NewWindow2Event;
        public event NavigateErrorHandler NavigateErrorEvent;

        public void NewWindow2(ref object ppDisp, ref bool Cancel)
        {
            if (NewWindow2Event != null)
            {
                NewWindow2Event(ref ppDisp, ref Cancel);
            }
        }

        public void NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
        {
            if (NavigateErrorEvent != null)
            {
                NavigateErrorEvent(pDisp, ref URL, ref Frame, ref StatusCode, ref Cancel);
            }
        }
    }

    /// <summary>
    /// Sink advised on DWebBrowserEvents; passes the event on to its handler.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class WebBrowserEventsSink : DWebBrowserEvents
    {
        public event NewWindowHandler NewWindowEvent;

        public void NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
        {
            if (NewWindowEvent != null)
            {
                NewWindowEvent(URL, Flags, TargetFrameName, ref PostData, Headers, ref Processed);
            }
        }
    }
}
