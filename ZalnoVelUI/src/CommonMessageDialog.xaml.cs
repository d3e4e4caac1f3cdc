/*
 * Message dialog with a single OK button that hides the window with animation. When it loads, it
 * grows by the height of any lines beyond the first and centres a message that fits on one line.
 */
using System.Windows;

namespace ZalnoVel.UI
{
    /// <summary>
    /// CommonMessageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CommonMessageDialog : AnimationWindow
    {
        public CommonMessageDialog()
        {
            InitializeComponent();

            Loaded += (s, e) =>
            {
                // Grows the existing height by the measured text height minus one line, so a
                // one-line message leaves the height unchanged.
                Height = Height + (PART_MessageContent.DesiredSize.Height - PART_MessageContent.LineHeight);
                // The measured height equals one line only when the text fits on a single line.
                if (PART_MessageContent.DesiredSize.Height == PART_MessageContent.LineHeight)
                {
                    PART_MessageContent.HorizontalAlignment = HorizontalAlignment.Center;
                }
                BtnOk.Focus();
            };
        }

        /// <summary>
        /// 设置要显示的消息内容
        /// </summary>
        /// <param name="msg">消息</param>
        public void SetMessageContent(string msg, string title = "")
        {
            PART_MessageContent.Text = msg;
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }
        }

        /// <summary>
        /// Unlike the confirm dialog, this handler does not set IsOKButtonProperty.
        /// </summary>
        private void BtnOk_Clicked(object sender, RoutedEventArgs e)
        {
            HideWindowAnimation();
        }
    }
}
