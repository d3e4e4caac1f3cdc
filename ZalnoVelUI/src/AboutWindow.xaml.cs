/*
 * Code-behind for the about dialog: the close button hides it with an animation, the home label
 * opens a site in the default browser, and the update button closes this dialog before showing an
 * update window.
 */
using System.Windows;
using System.Windows.Input;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI
{
	/// <summary>
	/// AboutWindow.xaml 的交互逻辑
	/// </summary>
    public partial class AboutWindow : AnimationWindow
	{

        public AboutWindow()
        {
			this.InitializeComponent();
        }

        private void PART_QButton_Click(object sender, RoutedEventArgs e)
        {
            this.HideWindowAnimation();
        }

        private void PART_GoHomeLabel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GlobalUtil.OpenURLbyDefaultBrowser("www.zalnovel.com");
        }

        private void PART_UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            UpdateWindow updateWindow = new UpdateWindow(null);
            // The main window owns the update window because this dialog has already been closed.
            updateWindow.Owner = Application.Current.MainWindow;
            updateWindow.ShowWindowAnimation(true, false);
        }
    }
}
