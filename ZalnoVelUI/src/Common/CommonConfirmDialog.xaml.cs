/*
 * Confirmation dialog that shows a message with OK and Cancel buttons and records the choice in
 * IsOKButtonProperty before hiding with animation. Its height grows to fit the message text once
 * the window has loaded.
 */
using System.Windows;

namespace ZalnoVel.UI.Common
{
    /// <summary>
    /// CommonConfirmDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CommonConfirmDialog : AnimationWindow
    {
        public CommonConfirmDialog()
        {
            InitializeComponent();

            Loaded += CommonConfirmDialog_Loaded;
        }

        void CommonConfirmDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces a layout pass so that DesiredSize reflects the text set through SetContent.
            PART_MsgContent.UpdateLayout();

            // The base height of 190 fits one line, and each extra line adds its height. Three
            // lines of 20 give 190 + 60 - 20 = 230.
            this.Height = 190 + PART_MsgContent.DesiredSize.Height - PART_MsgContent.LineHeight;
        }

        /// <summary>
        /// 设置要显示的消息内容
        /// </summary>
        /// <param name="msg">消息</param>
        public void SetContent(string msg, string title = "")
        {
            PART_MsgContent.Text = msg;
            // An empty or null title keeps the window's existing Title.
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
    }
}
