/*
 * A caption button that switches its window between maximized and normal through the shell's
 * SystemCommands. It exposes the current state in Tag as "Restore" or "Maximize", so the template
 * can show the matching glyph. Each Loaded event reattaches it to its current window and sets Tag
 * at once. OnClick looks the window up again, so clicking still works after
 * UnRegisterStateChangedEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SystemCommands = Microsoft.Windows.Shell.SystemCommands;

namespace ZalnoVel.UI
{
    /// <summary>
    /// The caption button that maximizes its window, or restores it when maximized; it follows
    /// the window's state until UnRegisterStateChangedEvent.
    /// </summary>
    public class MaximizeButton : Button
    {
        private Window window;

        public MaximizeButton()
        {
            Loaded += delegate
            {
                // Loaded can fire more than once. Dropping the previous subscription first
                // prevents duplicate handlers and releases a window the button no longer belongs
                // to.
                UnRegisterStateChangedEvent();
                window = Window.GetWindow(this);
                if (window != null)
                {
                    window.StateChanged += Window_StateChanged;
                    // Runs once straight away so that Tag is right before the first state change.
                    Window_StateChanged(window, EventArgs.Empty);
                }
            };
        }

        public void UnRegisterStateChangedEvent()
        {
            if (window != null)
            {
                window.StateChanged -= Window_StateChanged;
                window = null;
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // A minimized window also shows "Maximize".
            Tag = ((Window)sender).WindowState == WindowState.Maximized ? "Restore" : "Maximize";
        }

        protected override void OnClick()
        {
            base.OnClick();
            Window target = Window.GetWindow(this);
            if (target == null)
            {
                return;
            }
            if (target.WindowState == WindowState.Maximized)
            {
                SystemCommands.RestoreWindow(target);
            }
            else
            {
                SystemCommands.MaximizeWindow(target);
            }
        }
    }
}
