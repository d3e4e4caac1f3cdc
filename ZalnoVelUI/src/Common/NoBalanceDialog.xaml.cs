/*
 * Shows a dialog for when the balance does not cover a cost, with a buy button and a recharge
 * button. SetContent turns the needed amount and the balance into three display strings, held in
 * dependency properties that the XAML can bind to. The buy button sets the inherited
 * IsOKButtonProperty flag and hides the window. The recharge button swaps which tip is visible and
 * opens the recharge page in the default browser, leaving the dialog open.
 */
using System;
using System.Windows;

using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI.Common
{
    /// <summary>
    /// 余额不足对话框
    /// </summary>
    public partial class NoBalanceDialog : AnimationWindow
    {
        /// <summary>
        /// Each of the three properties starts as an empty string until SetContent fills it, so
        /// nothing shows before that call.
        /// </summary>
        public static readonly DependencyProperty BalanceMsgProperty = DependencyProperty.Register("BalanceMsg", typeof(string), typeof(NoBalanceDialog), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty TotalProperty = DependencyProperty.Register("Total", typeof(string), typeof(NoBalanceDialog), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty BalanceProperty = DependencyProperty.Register("Balance", typeof(string), typeof(NoBalanceDialog), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// 初始化
        /// </summary>
        public NoBalanceDialog()
        {
            InitializeComponent();
        }

        public void SetContent(double total,double blance)
        {
            // For total 30 and blance 12.5 this gives Total "需要30点", Balance "您的余额12.5点" and
            // BalanceMsg "需要30点 ,  您的余额12.5点"; numbers are formatted with the current culture.
            Total = String.Format("需要{0}点", total);
            Balance = String.Format("您的余额{0}点", blance);
            BalanceMsg = String.Format("需要{0}点 ,  您的余额{1}点", total, blance);
        }
        /// <summary>
        /// 余额提示
        /// </summary>
        public string BalanceMsg
        {
            get { return (string)this.GetValue(BalanceMsgProperty); }
            set { this.SetValue(BalanceMsgProperty, value); }
        }


        public string Total
        {
            get { return (string)this.GetValue(TotalProperty); }
            set { this.SetValue(TotalProperty, value); }
        }

        public string Balance
        {
            get { return (string)this.GetValue(BalanceProperty); }
            set { this.SetValue(BalanceProperty, value); }
        }



        /// <summary>
        /// 购买按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnBuy_Clicked(object sender, RoutedEventArgs e)
        {
            // The flag is set before the hide animation starts, so it already reads true once the
            // window is hidden.
            IsOKButtonProperty = true;
            this.HideWindowAnimation();            
        }

        /// <summary>
        /// 充值按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnReCharge_Clicked(object sender, RoutedEventArgs e)
        {
            // Swapping the tips before the browser opens means the dialog shows the second tip
            // while the user is away recharging.
            this.PART_Tip1.Visibility = Visibility.Collapsed;
            this.PART_Tip2.Visibility = Visibility.Visible;
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.URL_RECHARGE_TYPES, string.Empty));
        }
    }
}
