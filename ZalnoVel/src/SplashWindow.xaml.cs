/*
 * A WPF window whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;

namespace ZalnoVel
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            // Builds the XAML-declared content; it must run before any named element is used.
            InitializeComponent();
        }
    }
}
