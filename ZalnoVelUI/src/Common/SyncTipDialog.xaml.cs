/*
 * Shows a sync tip message with OK and Cancel buttons. Each button records its choice in
 * IsOKButtonProperty before the hide animation starts, and the checkbox writes a "syncTip" setting
 * keyed by the current SDID.
 */
using System.Windows;
using ZalnoVel.Common;

namespace ZalnoVel.UI.Common
{
    public partial class SyncTipDialog
    {
        public SyncTipDialog()
        {
            InitializeComponent();
        }

        public void SetContent(string msg, string title = "")
        {
            PART_MsgContent.Text = msg;

            // A null or empty title leaves the window's existing Title unchanged.
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }
        }

        private void BtnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }

        private void BntOk_Clicked(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        private void TipAgainCheckChanged(object sender, RoutedEventArgs e)
        {
            // The stored value is the inverse of the checkbox: checked stores "false", while
            // unchecked or indeterminate (null) stores "true".
            UserConfig.Instance.SetItem(ZalnoVel.Common.Datas.ApiPoolData.Instance.SDID, "syncTip", 
                PART_TipAgagin.IsChecked == null || !PART_TipAgagin.IsChecked.Value ? "true" : "false");
        }
    }
}
