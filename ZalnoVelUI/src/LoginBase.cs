using System.Windows;
using System.Windows.Controls;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Base of the panels shown in the login window (password, second factor) and in the coupon
    /// window; _parent is the window the panel stands in.
    /// </summary>
    public class LoginBase : UserControl
    {
        protected AnimationWindow _parent;

        public LoginBase()
        {
            Loaded += delegate { _parent = Window.GetWindow(this) as AnimationWindow; };
        }

        /// <summary>
        /// Sets the window this panel stands in before it is loaded (the coupon window does so).
        /// </summary>
        public void RegistParent(AnimationWindow parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Shows this panel in place of the one before it.
        /// </summary>
        public virtual void SwitchForward()
        {
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Leaves this panel for the one before it.
        /// </summary>
        public virtual void SwitchBack()
        {
            Visibility = Visibility.Collapsed;
        }

        public virtual void SetLoginErrorNote(string note)
        {
        }

        public virtual void ShowTip(bool show)
        {
        }
    }
}
