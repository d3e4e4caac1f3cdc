/*
 * Code-behind for a shared window style that supplies title-bar handlers for dragging, closing and
 * minimising. Each handler climbs the visual tree from the clicked element to its window.
 * AnimationWindow instances can override closing and minimising through their delegates and are
 * closed with their hide animation, while plain windows are closed directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI
{
    /// <summary>
    /// DialogWithTitle.xaml 的交互逻辑
    /// </summary>
    public partial class DialogWithTitleStyle : ResourceDictionary
    {
        public DialogWithTitleStyle()
        {
        }

        /// <summary>
        /// The search starts at the parent, not at dObject itself, and returns null if no Window is
        /// found before the root.
        /// </summary>
        private Window GetParentWindow(DependencyObject dObject)
        {
            while (dObject != null)
            {
                dObject = VisualTreeHelper.GetParent(dObject);
                if (dObject is Window)
                {
                    return dObject as Window;
                }
            }
            return null;
        }

        protected void Title_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DependencyObject sdr = sender as DependencyObject;
            Window window = GetParentWindow(sdr);
            if (window != null)
            {
                // Dragging the title area moves the whole window.
                window.DragMove();
            }
        }

        protected void DWT_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject sdr = sender as DependencyObject;
            Window window = GetParentWindow(sdr);
            if (window != null)
            {
                if (window is AnimationWindow)
                {
                    // A close delegate that returns true cancels the close entirely. False or no
                    // delegate lets the dialog close as cancelled.
                    if ((window as AnimationWindow).m_dCloseButtonDelegate != null)
                    {
                        if ((window as AnimationWindow).m_dCloseButtonDelegate())
                        {
                            return;
                        }
                    }

                    (window as AnimationWindow).IsOKButtonProperty = false;
                    (window as AnimationWindow).HideWindowAnimation();
                }
                else
                {
                    try
                    {
                        // DialogResult is set only on windows that UIUtil.IsModel reports as
                        // modal. Any exception from this or from Close is swallowed, so the button
                        // then does nothing.
                        if (UIUtil.IsModel(window))
                        {
                            window.DialogResult = false;
                        }
                        window.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                
            }
        }

        protected void DWT_MinButton_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject sdr = sender as DependencyObject;
            Window window = GetParentWindow(sdr);
            // Minimising is handled only for AnimationWindow instances that have a minimise
            // delegate; otherwise the click has no effect.
            if (window != null && window is AnimationWindow)
            {
                if ((window as AnimationWindow).m_dMinButtonDelegate != null)
                {
                    (window as AnimationWindow).m_dMinButtonDelegate();
                }
            }
        }
    }
}
