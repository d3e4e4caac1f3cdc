/*
 * Logout confirmation window whose two buttons set IsOKButtonProperty to true or false and then
 * call HideWindowAnimation.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalnoVel.UI.Common
{
    public partial class LogoutConfirmDialog : AnimationWindow
    {
        public LogoutConfirmDialog()
            : base()
        {
            this.InitializeComponent();
        }

        public void SetContent(string msg)
        {
        }

        private void BtnConfirm_Clicked(object sender, RoutedEventArgs e)
        {
            // The result is recorded before the hide animation starts.
            this.IsOKButtonProperty = true;
            this.HideWindowAnimation();
        }

        private void BtnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = false;
            this.HideWindowAnimation();
        }
    }
}
