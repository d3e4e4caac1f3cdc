/*
 * Second-step login screen where the user types four single digits for the code positions shown by
 * SetPositions. Key handling keeps one digit per box and moves focus along textboxNums. On login
 * the digits are joined and sent as a verification work item on the common thread pool, for the
 * user name given to SetUserName. The result is handled on the UI dispatcher: success hands over
 * to the common login view, and failure shows the error and clears the boxes. SwitchForward and
 * SwitchBack play the enter and exit storyboards on the owning LoginWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.DataCollect;

namespace ZalnoVel.UI
{
    public partial class RandomLogin : LoginBase
    {
        private string _userName;
        /// <summary>
        /// The four digit boxes in screen order; the focus-moving helpers depend on this order.
        /// </summary>
        private TextBox[] textboxNums = new TextBox[4];

        public RandomLogin()
        {
            InitializeComponent();

            textboxNums[0] = PART_First_Num;
            textboxNums[1] = PART_Second_Num;
            textboxNums[2] = PART_Third_Num;
            textboxNums[3] = PART_Fourth_Num;
        }

        /// <summary>
        /// Focus returns to the first box every time this control renders.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            PART_First_Num.Focus();
        }

        public override void SwitchForward()
        {
            base.SwitchForward();
            // Entering the view always starts with empty boxes and focus on the first one.
            Clear();

            LoginWindow parent = UIUtil.TryFindParent<LoginWindow>(this);
            Storyboard sb = this.FindResource("EnterLoginsStoryboard") as Storyboard;
            if (sb != null && parent != null)
                sb.Begin(parent);

            // Also hides the tip on the window's commonLogin view, then hides this view's own tip.
            LoginBase commonLogin = parent.FindName("commonLogin") as LoginBase;
            Storyboard sbTip = commonLogin.FindResource("HideTipStoryboard") as Storyboard;
            if (sbTip != null)
                sbTip.Begin(commonLogin);

            ShowTip(false);
        }

        public override void SwitchBack()
        {
            base.SwitchBack();

            LoginWindow parent = UIUtil.TryFindParent<LoginWindow>(this);
            Storyboard sb = this.FindResource("ExitLoginsStoryboard") as Storyboard;
            if (sb != null && parent != null)
                sb.Begin(parent);

            LoginBase commonLogin = parent.FindName("commonLogin") as LoginBase;
            Storyboard sbTip = commonLogin.FindResource("HideTipStoryboard") as Storyboard;
            if (sbTip != null)
                sbTip.Begin(commonLogin);
        }

        private void Clear()
        {
            PART_First_Num.Text = "";
            PART_Second_Num.Text = "";
            PART_Third_Num.Text = "";
            PART_Fourth_Num.Text = "";

            PART_First_Num.Focus();
        }

        public void SetPositions(string positions)
        {
            // With fewer than four characters the position labels keep their old text, and
            // characters beyond four are ignored; "1357" labels the boxes 1, 3, 5 and 7.
            if (positions.Length < 4)
                return;

            char[] chars = positions.ToCharArray();

            PART_First_Position.Text = chars[0].ToString();
            PART_Second_Position.Text = chars[1].ToString();
            PART_Third_Position.Text = chars[2].ToString();
            PART_Fourth_Position.Text = chars[3].ToString();
        }

        public void SetUserName(string userName)
        {
            _userName = userName;
        }

        private void BtnLogin_Clicked(object sender, RoutedEventArgs e)
        {
            // All four boxes must hold a digit before any request is made.
            if (!(PART_First_Num.Text.Length > 0 && PART_Second_Num.Text.Length > 0
                && PART_Third_Num.Text.Length > 0 && PART_Fourth_Num.Text.Length > 0))
            {
                SetLoginErrorNote(StringUtils.GetStringByID("SID_User_Content_Null"));
                return;
            }

            if (_parent != null && _parent is LoginWindow)
            {
                LoginWindow loginWindow = _parent as LoginWindow;

                // The code is the boxes joined in order, so 4, 0, 7, 2 gives "4072".
                string enteredCode = PART_First_Num.Text + PART_Second_Num.Text + PART_Third_Num.Text + PART_Fourth_Num.Text;

                ClientLoginVerifyEKey verifyWork = new ClientLoginVerifyEKey(_userName, enteredCode, ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.COMMENT);

                verifyWork.woaErrorCallback += WOAErrorCallback;

                // UI changes in the result callback are marshalled through UIDispatcher; response
                // code "0" means success.
                verifyWork.woaCallback = (resCode, resMsg, session) =>
                {
                    UIDispatcher.Invoke_Asyn(() =>
                    {
                        if (resCode == "0")
                        {
                            loginWindow.SwitchLoginControl(LoginWindow.CONTROL_NAME.common, true);
                            loginWindow.commonLogin.DoDeviceLogin(resCode, resMsg, session);
                        }
                        else
                        {
                            // On failure the message is shown, DoClickLogin runs on the common
                            // login view, and the boxes are cleared for another try.
                            this.SetLoginErrorNote(resMsg);

                            loginWindow.commonLogin.DoClickLogin();
                            this.Clear();
                        }
                    });

                    // The result is reported outside the dispatched block, on whichever thread
                    // invokes the callback, and counts as a success only for code "0".
                    DataCollectSDK.Instance.ReportUserlogin(ApiPoolData.Instance.SDID, ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.COMMENT.ToString(),
                        resCode.Equals("0"), string.Format("code:{0};msg:{1}", resCode, resMsg));
                };

                // The request is only queued; this handler returns without waiting for the result.
                ThreadPoolUtils.AddToCommon(verifyWork);
            }
        }

        private void WOAErrorCallback(int code, string errMsg)
        {
            UIDispatcher.Invoke_Asyn(() =>
            {
                // Code -2 shows the localized not-connected message in place of errMsg.
                if (code == -2)
                {
                    SetLoginErrorNote(StringUtils.GetStringByID("SID_NET_UNCONNECTED"));
                }
                else
                {
                    SetLoginErrorNote(errMsg);
                }
            });
        }

        public override void ShowTip(bool show)
        {
            if (show)
            {
                Storyboard sb = this.Resources["ShowTipStoryboard"] as Storyboard;
                if (sb != null)
                {
                    sb.Begin(this);
                }
            }
            else
            {
                Storyboard sb = this.Resources["HideTipStoryboard"] as Storyboard;
                if (sb != null)
                {
                    sb.Begin(this);
                }
            }
        }

        public override void SetLoginErrorNote(string errorString)
        {
            PART_ErrorTipText.Text = errorString;
            // Setting an error always plays the show-tip storyboard.
            ShowTip(true);
        }

        private void BtnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            if (_parent != null && _parent is LoginWindow)
            {
                (_parent as LoginWindow).SwitchLoginControl(LoginWindow.CONTROL_NAME.common, false);
            }
        }

        private void Grid_GetFocus(object sender, RoutedEventArgs e)
        {
            Grid grid = (Grid)sender;
            // The focused digit cell gets a darker grey background, and losing focus restores the
            // lighter grey.
            grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e0e0e0"));
        }

        private void Grid_LostFocus(object sender, RoutedEventArgs e)
        {
            Grid grid = (Grid)sender;
            grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f4f4f4"));
        }

        private void On_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox text = (TextBox)sender;
            // Because && binds tighter than ||, top-row digits count unless Shift alone is held,
            // and keypad digits always count.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) && e.KeyboardDevice.Modifiers != ModifierKeys.Shift
                || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                char num = InputUtils.GetCharFromKey(e.Key);
                // The typed digit replaces the box's content, so each box holds one character, and
                // focus then moves to the next box.
                text.Text = num.ToString();
                SwitchNextTextBox(text);

                e.Handled = true;
            }
            else if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                // Backspace or Delete with the caret at the start and nothing selected clears the
                // previous box and moves focus there; in the first box no earlier box matches and
                // the key is left unhandled.
                if (text.SelectionLength == 0 && text.SelectionStart == 0)
                {
                    for (int i = 3; i > 0; --i)
                    {
                        if (textboxNums[i] == text)
                        {
                            textboxNums[i - 1].Text = "";
                            textboxNums[i - 1].Focus();

                            e.Handled = true;
                            return;
                        }
                    }
                }
                else
                    e.Handled = false;
            }
            else if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // Enter and Escape reuse the button handlers, passing null arguments.
                BtnLogin_Clicked(null, null);

                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                BtnCancel_Clicked(null, null);

                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    SwitchPreTextBox(text);
                }
                else
                {
                    SwitchNextTextBox(text);
                }

                e.Handled = true;
            }
            else
            {
                // Every other key is swallowed, so letters and symbols never reach the boxes.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The loop only matches the first three boxes, so on the last box focus stays put with its
        /// text selected.
        /// </summary>
        private void SwitchNextTextBox(TextBox current)
        {
            for (int i = 0; i < 3; ++i)
            {
                if (textboxNums[i] == current)
                {
                    textboxNums[i + 1].Focus();
                    textboxNums[i + 1].SelectAll();

                    return;
                }
            }

            current.Focus();
            current.SelectAll();
        }

        /// <summary>
        /// Mirror of SwitchNextTextBox: on the first box focus stays put and its text is selected.
        /// </summary>
        private void SwitchPreTextBox(TextBox current)
        {
            for (int i = 3; i > 0; --i)
            {
                if (textboxNums[i] == current)
                {
                    textboxNums[i - 1].Focus();
                    textboxNums[i - 1].SelectAll();

                    return;
                }
            }

            current.Focus();
            current.SelectAll();
        }
    }
}
