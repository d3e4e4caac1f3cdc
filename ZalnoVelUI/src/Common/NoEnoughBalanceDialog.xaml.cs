/*
 * Tells the user the balance is not enough, showing an amount paid and a quantity bought.
 * SetContent writes both numbers straight into named text elements instead of going through
 * bindings. The OK button only hides the window. The recharge link and the recharge button both
 * open the same recharge page in the default browser and leave the dialog open.
 */
using System.Windows;

using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI.Common
{
    /// <summary>
    /// 余额不足提示界面
    /// </summary>
    public partial class NoEnoughBalanceDialog : AnimationWindow
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public NoEnoughBalanceDialog()
        {
            InitializeComponent();
        }

        public void SetContent(double paid, int boughtQuantity)
        {
            // ToString uses the current culture, so 12.5 shows as "12,5" under a comma-decimal
            // culture.
            this.PART_Paid.Text = paid.ToString();
            this.PART_BoughtQuantity.Text = boughtQuantity.ToString();
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOk_Clicked(object sender, RoutedEventArgs e)
        {
            this.HideWindowAnimation();
        }
        
        private void LinkRechargeClicked(object sender, RoutedEventArgs e)
        {

            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.URL_RECHARGE_TYPES, 
                string.Empty));
        }

        private void BtnReCharge_Clicked(object sender, RoutedEventArgs e)
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.URL_RECHARGE_TYPES,""));
        }
    }
}
