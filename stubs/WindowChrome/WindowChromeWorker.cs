// Stand-in for the WPF window chrome library (Microsoft.Windows.Shell), written for this project.
// It has only the members the project uses.

using System;
using System.Windows;
using System.Windows.Interop;

namespace Microsoft.Windows.Shell
{
    /// <summary>
    /// Handles one window message; set handled to true to stop the window's own handling, in
    /// which case the return value is the message result.
    /// </summary>
    public delegate IntPtr MainWindowProcHandler(int msg, IntPtr wParam, IntPtr lParam, out bool handled);

    /// <summary>
    /// Hooks the messages of a window that has a WindowChrome attached.
    /// </summary>
    public sealed class WindowChromeWorker
    {
        private readonly Window _window;
        // HwndSource keeps hooks only weakly, so the worker holds the delegate.
        private readonly HwndSourceHook _hook;
        private HwndSource _source;

        internal WindowChromeWorker(Window window)
        {
            _window = window;
            _hook = WndProc;
            if (new WindowInteropHelper(window).Handle != IntPtr.Zero)
            {
                AddHook();
            }
            else
            {
                window.SourceInitialized += OnSourceInitialized;
            }
        }

        /// <summary>
        /// Called with every message of each window that has a WindowChrome attached; null
        /// leaves all messages to the window.
        /// </summary>
        public static MainWindowProcHandler MainWindowProc { get; set; }

        internal void Detach()
        {
            _window.SourceInitialized -= OnSourceInitialized;
            if (_source != null)
            {
                _source.RemoveHook(_hook);
                _source = null;
            }
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            _window.SourceInitialized -= OnSourceInitialized;
            AddHook();
        }

        private void AddHook()
        {
            _source = HwndSource.FromHwnd(new WindowInteropHelper(_window).Handle);
            if (_source != null)
            {
                _source.AddHook(_hook);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            MainWindowProcHandler proc = MainWindowProc;
            if (proc == null)
            {
                return IntPtr.Zero;
            }
            bool procHandled;
            IntPtr result = proc(msg, wParam, lParam, out procHandled);
            if (procHandled)
            {
                handled = true;
                return result;
            }
            return IntPtr.Zero;
        }
    }
}
