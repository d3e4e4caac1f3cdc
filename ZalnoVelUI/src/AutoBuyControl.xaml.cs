/*
 * Starts hidden and switches between visible and hidden, running the animated image only while the
 * control is shown and stopping it when hidden.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalnoVel.UI
{
    /// <summary>
    /// AutoBuyControl.xaml 的交互逻辑
    /// </summary>
    public partial class AutoBuyControl : UserControl
    {
        public AutoBuyControl()
        {
            InitializeComponent();
            // Starting hidden keeps the animation stopped until Show is called.
            Hide();
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
            this.Part_GifImage.IsPlayAnimation = true;
        }

        public void Hide()
        {
            this.Visibility = Visibility.Hidden;
            this.Part_GifImage.IsPlayAnimation = false;
        }

        public void SetContent(string msg)
        {
          
        }
    }
}
