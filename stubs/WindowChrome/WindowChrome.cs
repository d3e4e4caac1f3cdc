// Stand-in for the WPF window chrome library (Microsoft.Windows.Shell), written for this project.
// It has only the members the project uses. No custom frame is drawn; attaching a WindowChrome to
// a window routes the window's messages to WindowChromeWorker.MainWindowProc, and IsFullWindow
// lets a maximized window cover the whole screen.

using System.Windows;

namespace Microsoft.Windows.Shell
{
    /// <summary>
    /// Window chrome settings, attached to a window with the WindowChrome attached property.
    /// </summary>
    public class WindowChrome : Freezable
    {
        /// <summary>
        /// The chrome attached to a window.
        /// </summary>
        public static readonly DependencyProperty WindowChromeProperty = DependencyProperty.RegisterAttached(
            "WindowChrome", typeof(WindowChrome), typeof(WindowChrome),
            new PropertyMetadata(null, OnWindowChromeChanged));

        /// <summary>
        /// Whether the window, when maximized, covers the whole screen rather than the work area.
        /// </summary>
        public static readonly DependencyProperty IsFullWindowProperty = DependencyProperty.Register(
            "IsFullWindow", typeof(bool), typeof(WindowChrome),
            new PropertyMetadata(false, OnIsFullWindowChanged));

        private Window _window;
        private WindowChromeWorker _worker;
        private WindowStyle _savedWindowStyle;
        private bool _styleSaved;

        /// <summary>
        /// Gets the chrome attached to a window.
        /// </summary>
        public static WindowChrome GetWindowChrome(Window window)
        {
            return (WindowChrome)window.GetValue(WindowChromeProperty);
        }

        /// <summary>
        /// Attaches a chrome to a window.
        /// </summary>
        public static void SetWindowChrome(Window window, WindowChrome chrome)
        {
            window.SetValue(WindowChromeProperty, chrome);
        }

        /// <summary>
        /// Whether the window, when maximized, covers the whole screen rather than the work area.
        /// Set it before maximizing: true removes the window's frame (WindowStyle None), false
        /// puts the frame back.
        /// </summary>
        public bool IsFullWindow
        {
            get { return (bool)GetValue(IsFullWindowProperty); }
            set { SetValue(IsFullWindowProperty, value); }
        }

        /// <inheritdoc />
        protected override Freezable CreateInstanceCore()
        {
            return new WindowChrome();
        }

        private static void OnWindowChromeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window == null)
            {
                return;
            }
            var oldChrome = e.OldValue as WindowChrome;
            if (oldChrome != null)
            {
                oldChrome.Detach();
            }
            var newChrome = e.NewValue as WindowChrome;
            if (newChrome != null)
            {
                newChrome.Attach(window);
            }
        }

        private static void OnIsFullWindowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WindowChrome)d).ApplyFullWindow();
        }

        private void Attach(Window window)
        {
            Detach();
            _window = window;
            _worker = new WindowChromeWorker(window);
            ApplyFullWindow();
        }

        private void Detach()
        {
            if (_window == null)
            {
                return;
            }
            if (_styleSaved)
            {
                _window.WindowStyle = _savedWindowStyle;
                _styleSaved = false;
            }
            _worker.Detach();
            _worker = null;
            _window = null;
        }

        /// <summary>
        /// A frameless window maximizes over the whole screen, so full-window mode drops the
        /// frame and remembers it to put back.
        /// </summary>
        private void ApplyFullWindow()
        {
            if (_window == null)
            {
                return;
            }
            if (IsFullWindow && !_styleSaved)
            {
                _savedWindowStyle = _window.WindowStyle;
                _styleSaved = true;
                _window.WindowStyle = WindowStyle.None;
            }
            else if (!IsFullWindow && _styleSaved)
            {
                _window.WindowStyle = _savedWindowStyle;
                _styleSaved = false;
            }
        }
    }
}
