/*
 * Collects a second login factor: the user types one value per box into three boxes, each tied to
 * a position label set by SetPositions, and the values are verified together with the user name. A
 * click or Enter checks that no box is empty, then queues a ClientLoginVerifyEKey work item on a
 * shared thread pool. When it reports back, UI changes are marshalled through UIDispatcher. Code
 * "0" hands the session to the parent LoginWindow's common login control; any other code shows the
 * message, calls that control's DoClickLogin and clears the boxes. Key handlers let only digits
 * and editing keys through and move focus across the three boxes kept in textboxNums.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ICSharpCode.AvalonEdit;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.DataCollect;
using ZalnoVel.BizService;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.UI
{
    public partial class SafeCardLogin : LoginBase
    {
        /// <summary>
        /// Set only through SetUserName and sent unchanged in the verify request, so it must be set
        /// before the user logs in.
        /// </summary>
        string _userName;

        public void SetUserName(string userName)
        {
            _userName = userName;
        }

        /// <summary>
        /// Index order (0 first, 2 third) drives every focus move in the key handlers and the
        /// Switch methods.
        /// </summary>
        private TextBox[] textboxNums = new TextBox[3];

        public SafeCardLogin()
        {
            InitializeComponent();

            textboxNums[0] = PART_First_Num;
            textboxNums[1] = PART_Second_Num;
            textboxNums[2] = PART_Third_Num;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Runs on every render pass, so the first box takes focus again whenever the control
            // redraws.
            PART_First_Num.Focus();
        }


        public override void SwitchForward()
        {
            base.SwitchForward();

            // Empties the three boxes before the enter animation, so values from an earlier
            // attempt never reappear.
            Clear();
            LoginWindow parentWindow = UIUtil.TryFindParent<LoginWindow>(this);
            Storyboard sb = this.FindResource("EnterLoginsStoryboard") as Storyboard;
            if (sb != null && parentWindow != null)
            {
                sb.Begin(parentWindow);
            }


            // Finds the sibling control by its XAML name and plays its hide-tip animation, so two
            // error tips are not shown at once.
            LoginBase commonLogin =parentWindow.FindName("commonLogin") as LoginBase;
            Storyboard sb2 = commonLogin.FindResource("HideTipStoryboard") as Storyboard;
            if (sb2 != null)
            {
                sb2.Begin(commonLogin);
            }
        }

        public override void SwitchBack()
        {
            base.SwitchBack();


            LoginWindow parentWindow = UIUtil.TryFindParent<LoginWindow>(this);
            Storyboard sb = this.FindResource("ExitLoginsStoryboard") as Storyboard;
            if (sb != null && parentWindow != null)
            {
                sb.Begin(parentWindow);
            }
        }

        void Clear()
        {
            PART_First_Num.Text = "";
            PART_Second_Num.Text = "";
            PART_Third_Num.Text = "";
            
            PART_First_Num.Focus();
        }


        public override void SetLoginErrorNote(string errorString)
        {
            PART_ErrorTipText.Text = errorString;
            ShowTip(true);
        }

        /// <summary>
        /// Reads only this control's own Resources, unlike the FindResource lookups used for the
        /// enter and exit animations.
        /// </summary>
        public override void ShowTip(bool show)
        {
            if (show)
            {
                Storyboard sb = (this.Resources["ShowTipStoryboard"] as Storyboard);
                if (sb != null)
                {
                    sb.Begin(this);
                }
            }
            else
            { 
                Storyboard sb =(this.Resources["HideTipStoryboard"] as Storyboard);
                if (sb != null)
                {
                    sb.Begin(this);
                }
            }
        }

        public void SetPositions(string[] positions)
        {
            // With fewer than three entries the labels keep their previous text; entries past the
            // third are ignored.
            if (positions.Length < 3)
            {
                return;
            }
            PART_First_Position.Text = positions[0];
            PART_Second_Position.Text = positions[1];
            PART_Third_Position.Text = positions[2];
        }


        private void BtnLogin_Clicked(object sender, RoutedEventArgs e)
        {

            // Checks only for empty boxes; digits are enforced by On_KeyDown and box length by
            // On_KeyUp.
            if (PART_First_Num.Text.Length == 0 || PART_Second_Num.Text.Length == 0 || PART_Third_Num.Text.Length == 0)
            {
                SetLoginErrorNote(StringUtils.GetStringByID("SID_User_Content_Null"));
                return;
            }

            // With no LoginWindow parent the click shows nothing and sends nothing.
            if (_parent != null && _parent is LoginWindow)
            {
                string[] numbers = new string[3] { PART_First_Num.Text, PART_Second_Num.Text, PART_Third_Num.Text };
                ClientLoginVerifyEKey work = new ClientLoginVerifyEKey(_userName,numbers, ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.SafeCard);
                work.woaErrorCallback = WOAErrorCallback;
                LoginWindow loginWindow = _parent as LoginWindow;

                // resCode "0" counts as success; then the window switches to the common control
                // and passes it the session to finish the login.
                work.woaCallback = delegate(string resCode, string resMsg, string session)
                {
                    UIDispatcher.Invoke_Asyn(() =>
                    {
                        if (resCode == "0" )
                        {
                            loginWindow.SwitchLoginControl(LoginWindow.CONTROL_NAME.common);
                            loginWindow.commonLogin.DoDeviceLogin(resCode, resMsg, session);
                        }
                        else
                        {
                            SetLoginErrorNote(resMsg);
                            loginWindow.commonLogin.DoClickLogin();
                            Clear();
                        }
                    });
                    // Reports every result, success or failure, together with code and message,
                    // outside the dispatcher call.
                    DataCollectSDK.Instance.ReportUserlogin(ZalnoVel.Common.Datas.ApiPoolData.Instance.SDID, ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.SafeCard.ToString(), resCode.Equals("0"),
                         string.Format("code:{0};msg:{1}",resCode,resMsg));
                };
                // Returns at once; the result comes later through woaCallback or woaErrorCallback.
                ThreadPoolUtils.AddToCommon(work);
            }
        }

        void WOAErrorCallback(int code, string errMsg)
        {
            UIDispatcher.Invoke_Asyn(() =>
            {
                // Code -2 is shown as a localized no-network message; any other code shows errMsg
                // as received.
                if (code == -2)
                {
                    this.SetLoginErrorNote(StringUtils.GetStringByID("SID_NET_UNCONNECTED"));
                }
                else
                {
                    SetLoginErrorNote(errMsg);
                }
            });
        }


        private void BtnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            // Goes back to the common login control, passing false as the second argument, unlike
            // the success path.
            if (_parent != null && _parent is LoginWindow)
            {
                (_parent as LoginWindow).SwitchLoginControl(LoginWindow.CONTROL_NAME.common, false);
            }
        }
        
        private void Grid_GetFocus(object sender, RoutedEventArgs e)
        {
            Grid _grid = (sender as Grid);
            // Darker background while a box area has focus; Grid_LostFocus restores the lighter
            // one.
            _grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e0e0e0"));
        }

        private void Grid_LostFocus(object sender, RoutedEventArgs e)
        {
            Grid _grid = (sender as Grid);
            _grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f4f4f4"));
        }

        private void On_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox current =sender as TextBox;
            // Number-pad digits and top-row digits without Shift reach the TextBox; with Shift
            // held, top-row keys would type symbols.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift))
            {
                e.Handled = false;
            }
            else if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                // Caret at the start with nothing selected: Back or Delete moves focus to the
                // previous box; in the first box nothing matches and the key is not handled.
                if (current.SelectionLength == 0 && current.SelectionStart == 0)
                {
                    for (int i = 2; i > 0; i--)
                    {
                        if (textboxNums[i] == current)
                        {
                            textboxNums[i - 1].Focus();
                            e.Handled = false ;
                            break;
                        }
                    }
                }
                else
                {
                    e.Handled = false;
                }
            }
            else if (e.Key == Key.Return) //enter
            {
                // The click handler ignores its arguments, so passing null is enough.
                BtnLogin_Clicked(null, null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape) //esc
            {
                BtnCancel_Clicked(null, null);
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // Shift+Tab goes back and Tab goes forward, but only among the three boxes;
                // marking the key handled stops normal tab navigation.
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    SwitchPreTextBox(current);
                }
                else
                {
                    SwitchNextTextBox(current);
                }
                e.Handled = true;
            }
            else
            {
                // Every other key, letters included, is consumed and never reaches the TextBox.
                e.Handled = true;
            }
        }

        private void On_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox current = sender as TextBox;
            // Moves on once the unselected text is longer than one character. For example, typing
            // "2" after "1" gives length 2, and 2 - 0 > 1, so focus jumps to the next box with its
            // text selected. In the third box nothing follows.
            if ((current.Text.Length - current.SelectionLength) > 1)
            {
                SwitchNextTextBox(current);
            }
        }

        private void SwitchNextTextBox(TextBox current)
        {
            // Stops before index 2, so the third box has no next box and focus stays there.
            for (int i = 0; i < 2; i++)
            {
                if (textboxNums[i] == current)
                {
                    textboxNums[i + 1].Focus();
                    textboxNums[i + 1].SelectAll();
                    break;
                }
            }
        }

        private void SwitchPreTextBox(TextBox current)
        {
            // Stops above index 0, so Shift+Tab in the first box leaves focus where it is.
            for (int i = 2; i > 0; i--)
            {
                if (textboxNums[i] == current)
                {
                    textboxNums[i - 1].Focus();
                    textboxNums[i - 1].SelectAll();
                    break;
                }
            }
        }
    }
}
