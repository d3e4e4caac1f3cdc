// Stand-in for the WPF window chrome library (Microsoft.Windows.Shell), written for this project.
// It has only the members the project uses.

using System;
using System.Windows;

namespace Microsoft.Windows.Shell
{
    /// <summary>
    /// The window commands of the system menu.
    /// </summary>
    public static class SystemCommands
    {
        /// <summary>
        /// Minimizes a window.
        /// </summary>
        public static void MinimizeWindow(Window window)
        {
            Verify(window).WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Maximizes a window.
        /// </summary>
        public static void MaximizeWindow(Window window)
        {
            Verify(window).WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Restores a minimized or maximized window to its normal size.
        /// </summary>
        public static void RestoreWindow(Window window)
        {
            Verify(window).WindowState = WindowState.Normal;
        }

        private static Window Verify(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }
            return window;
        }
    }
}
