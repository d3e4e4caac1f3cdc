/*
 * Confirmation dialog that shows a message from the caller and records which button closed it (pay
 * sets IsOKButtonProperty true, cancel sets it false) before playing the hide animation.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalnoVel.UI.Common
{
    /// <summary>
    /// BuyConfirmDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BuyConfirmDialog : AnimationWindow
    {
        public BuyConfirmDialog()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(BuyConfirmDialog_Loaded);
        }

        private void BuyConfirmDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives the pay button keyboard focus once the window has loaded.
            BntPay.Focus();
        }

        public void SetContent(string msg)
        {
            PART_MsgContent.Text = msg;
        }

        private void BtnPay_Clicked(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        private void BtnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }
    }
}
