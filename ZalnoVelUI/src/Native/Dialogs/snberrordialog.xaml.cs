/*
 * Error dialog with confirm and cancel buttons. A click sets IsOKButtonProperty (true for confirm,
 * false for cancel) before the hide animation starts, so the result is already set once hiding
 * begins.
 */
using System.Windows;

namespace ZalnoVel.UI.Native.Dialogs
{
    /// <summary>
    /// Interaction logic for SnbErrorDialog.xaml
    /// </summary>
    public partial class SnbErrorDialog : AnimationWindow
    {
        public SnbErrorDialog()
        {
            InitializeComponent();
        }

        private void PART_sureButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        private void PART_cancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }
    }
}
