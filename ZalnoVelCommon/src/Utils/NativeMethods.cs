/*
 * Declares the Win32 user32, shell32 and kernel32 functions and the structures they exchange, for
 * finding and activating windows, sending messages, shell file operations and process memory. The
 * structures are laid out sequentially to match their native counterparts field by field. None of
 * the imports sets SetLastError, so Marshal.GetLastWin32Error does not report their errors.
 * Callers check the return values themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// The user32, shell32 and kernel32 functions that the utilities and the UI call.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Right and Bottom are exclusive edges. From GetClientRect, Left and Top are 0, so Right
        /// and Bottom give the client width and height.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// The coordinates are screen or client coordinates depending on the call. GetCursorPos
        /// fills in screen coordinates, and ScreenToClient converts them in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Win32Point
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// pFrom and pTo are lists of paths ending with an extra null character. Because they are
        /// marshaled as strings, the caller appends "\0" to each value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            /// <summary>
            /// The operation flags form a 16-bit word, matching the native field size.
            /// </summary>
            public ushort fFlags;
            /// <summary>
            /// Set to a non-zero value when the user cancels part of the operation.
            /// </summary>
            public int fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// This overload takes IntPtr.Zero when only the returned thread id is needed. The next
        /// overload also returns the process id.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// A non-zero fAttach joins the two threads' input queues and zero separates them, so each
        /// attach needs a matching detach.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, int fAttach);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// True when the window is minimized.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// SendMessage waits until the target window has processed the message, while PostMessage
        /// only queues it. Both take wParam and lParam as 32-bit ints here.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(ref Win32Point pt);

        /// <summary>
        /// Registering the same string returns the same message id everywhere in the session, which
        /// lets separate processes agree on a message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        public static extern bool ScreenToClient(IntPtr hWnd, ref Win32Point pt);

        /// <summary>
        /// Returns 0 on success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(int wEventId, int uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Passing -1 for both sizes asks Windows to trim the process's working set.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize(IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);
    }
}
