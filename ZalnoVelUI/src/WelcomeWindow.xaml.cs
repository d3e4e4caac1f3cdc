using System.Windows;

namespace ZalnoVel.UI
{
    /// <summary>
    /// The welcome shown once per version when the shelf first opens.
    /// </summary>
    public partial class WelcomeWindow : Window
    {
        public WelcomeWindow()
        {
            InitializeComponent();
        }

        private void PART_Start_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
