/*
 * Keeps a popup placed next to its target while the target's window moves or resizes. Opening the
 * popup subscribes two handlers to the window found from RePlacementTarget, and closing removes
 * them. Both handlers call Popup's non-public UpdatePosition through reflection, so the popup
 * recomputes its placement. RePlacementTarget has to be set before the popup opens, because the
 * window is looked up from it.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Reflection;

namespace ZalnoVel.UI
{
    /// <summary>
    /// 自动跟随指定元素的
    /// </summary>
    public class AutoReplacementPopup : Popup
    {
        /// <summary>
        /// Held in a field so that the same delegate instance added on open can be removed on
        /// close.
        /// </summary>
        private EventHandler locationChanged;
        private SizeChangedEventHandler sizeChanged;
        /// <summary>
        /// Looked up once for the type and shared by every instance.
        /// </summary>
        static MethodInfo updatePositionInfo = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);

        public static readonly DependencyProperty RePlacementTargetProperty = DependencyProperty.Register(
            "RePlacementTarget",
            typeof(DependencyObject),
            typeof(AutoReplacementPopup),
            new UIPropertyMetadata(null));

        public DependencyObject RePlacementTarget
        {
            get { return (DependencyObject)GetValue(RePlacementTargetProperty); }
            set { SetValue(RePlacementTargetProperty, value); }
        }

        public AutoReplacementPopup()
        {
            this.Opened += new EventHandler(AutoReplacementPopup_Opened);
            this.Closed += new EventHandler(AutoReplacementPopup_Closed);
            locationChanged = new EventHandler(locationChangedHandler);
            sizeChanged = new SizeChangedEventHandler(sizeChangedHandler);
        }

        void AutoReplacementPopup_Opened(object sender, EventArgs e)
        {
            Window targetWindow = Window.GetWindow(this.RePlacementTarget);
            if (targetWindow != null)
            {
                targetWindow.LocationChanged += locationChanged;
                // Besides moves, window resizes also trigger a reposition, since a resize can
                // change where the target sits on screen.
                targetWindow.SizeChanged += sizeChanged;
            }
        }

        private void sizeChangedHandler(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Any exception from the reflected call is swallowed, so a failed reposition just
                // leaves the popup where it was.
                updatePositionInfo.Invoke(this, null);
            }
            catch (Exception) { }
        }

        void AutoReplacementPopup_Closed(object sender, EventArgs e)
        {
            Window targetWindow = Window.GetWindow(this.RePlacementTarget);
            if (targetWindow != null)
            {
                targetWindow.LocationChanged -= locationChanged;
                targetWindow.SizeChanged -= sizeChanged;
            }
        }

        private void locationChangedHandler(object sender, EventArgs e)
        {
            try
            {
                updatePositionInfo.Invoke(this, null);
            }
            catch (Exception) { }
        }

    }
}
