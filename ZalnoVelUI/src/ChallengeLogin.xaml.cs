/*
 * Implements the login step in which the user answers a shown challenge with a numeric code. The
 * owning LoginWindow is expected to call SetChallenge and SetUserName before the user submits.
 * Submitting builds a ClientLoginVerifyEKey request for the stored user name and typed code, then
 * queues it on the common thread pool. Its callbacks marshal back to the UI through UIDispatcher.
 * On success, control passes to the window's common login control; on failure, an error tip is
 * shown and the box is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.DataCollect;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI
{
    /// <summary>
    /// ChallengeLogin.xaml 的交互逻辑
    /// </summary>
    public partial class ChallengeLogin : LoginBase
    {
        /// <summary>
        /// Set only by SetUserName and sent with every verification request; it stays null if
        /// SetUserName was never called.
        /// </summary>
        private string _userName;

        public ChallengeLogin()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Focus is requested on every render so the caret lands in the answer box as soon as the
        /// control is drawn.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            this.PART_Result.Focus();
        }

        /// <summary>
        /// Clears the previous answer before the enter animation plays. The storyboard is started
        /// on the parent LoginWindow and is skipped if either the resource or the window is
        /// missing.
        /// </summary>
        public override void SwitchForward()
        {
            base.SwitchForward();
            Clear();
            LoginWindow loginWindow = UIUtil.TryFindParent<LoginWindow>(this);
            Storyboard storyboard = this.FindResource("EnterLoginsStoryboard") as Storyboard;
            if (storyboard != null && loginWindow != null)
            {
                storyboard.Begin(loginWindow);
            }
        }

        /// <summary>
        /// Plays the exit animation on the window, then starts the common login control's own
        /// HideTipStoryboard so that its error tip is hidden.
        /// </summary>
        public override void SwitchBack()
        {
            base.SwitchBack();
            LoginWindow loginWindow = UIUtil.TryFindParent<LoginWindow>(this);
            Storyboard storyboard = this.FindResource("ExitLoginsStoryboard") as Storyboard;
            if (storyboard != null && loginWindow != null)
            {
                storyboard.Begin(loginWindow);
            }

            var comLogin = loginWindow.FindName("commonLogin") as LoginBase;
            var storyboard1 = comLogin.FindResource("HideTipStoryboard") as Storyboard;
            if (storyboard1 != null)
            {
                storyboard1.Begin(comLogin);
            }
        }

        private void Clear()
        {
            PART_Result.Text = "";
            PART_Result.Focus();
        }

        public override void SetLoginErrorNote(string errorString)
        {
            PART_ErrorTipText.Text = errorString;
            ShowTip(true);
        }

        /// <summary>
        /// Reads storyboards from this control's own Resources rather than through FindResource, so
        /// both tips must be defined on this control. A missing storyboard is simply skipped.
        /// </summary>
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

        public void SetChallenge(string challenge)
        {
            this.PART_Challeng.Text = challenge;
        }

        public void SetUserName(string userName)
        {
            this._userName = userName;
        }

        /// <summary>
        /// Lets numpad digits, top-row digits without Shift, Back, Delete and the arrow keys
        /// through to the text box. Return submits and Escape cancels.
        /// </summary>
        private void On_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                ((e.Key >= Key.D0 && e.Key <= Key.D9) && e.KeyboardDevice.Modifiers != ModifierKeys.Shift) ||
                e.Key == Key.Back || e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = false;
                return;
            }
            else
            {
                if (e.Key == Key.Return)
                {
                    this.BtnLogin_Clicked(null, null);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    this.BtnCancel_Clicked(null, null);
                    e.Handled = true;
                }
            }
            // Every other key is marked handled, so only digits and editing keys ever reach the text box.
            e.Handled = true;
        }

        /// <summary>
        /// An empty answer stops here with a localized error, and no request is sent. The request
        /// is sent only when the parent is a LoginWindow. Its callback arrives off the UI thread,
        /// so UI work is dispatched, while the usage report runs directly on the callback thread. A
        /// resCode of "0" counts as success both for the UI and in the report.
        /// </summary>
        private void BtnLogin_Clicked(object sender, RoutedEventArgs e)
        {
            if (this.PART_Result.Text.Length == 0)
            {
                SetLoginErrorNote(StringUtils.GetStringByID("SID_User_Content_Null"));
                return;
            }

            if (_parent != null && _parent is LoginWindow)
            {
                LoginWindow loginWindow = _parent as LoginWindow;
                string verifyCode = this.PART_Result.Text;
                var r = new ClientLoginVerifyEKey(_userName, verifyCode,
                       ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.DEVICE);
                r.woaErrorCallback = WOAErrorCallback;
                r.woaCallback = (string resCode, string resMsg, string session) =>
                    {
                        UIDispatcher.Invoke_Asyn(() =>
                        {
                            // On success, the common control is shown first and then completes the
                            // login with the returned session. On failure, the message is shown,
                            // the common control's DoClickLogin is invoked and the box is cleared
                            // for a new code.
                            if (resCode == "0")
                            {
                                loginWindow.SwitchLoginControl(LoginWindow.CONTROL_NAME.common, null, null);
                                loginWindow.commonLogin.DoDeviceLogin(resCode, resMsg, session);
                            }
                            else
                            {
                                SetLoginErrorNote(resMsg);
                                loginWindow.commonLogin.DoClickLogin();
                                Clear();
                            }

                        });

                        //QOS 上报User_login
                        DataCollectSDK.Instance.ReportUserlogin(ApiPoolData.Instance.SDID, ClientLoginVerifyEKey.EKEY_LOGIN_TYPE.DEVICE.ToString(), resCode.Equals("0"), string.Format("code:{0};msg:{1}", resCode, resMsg));
                    };
                ThreadPoolUtils.AddToCommon(r);
            }

        }

        /// <summary>
        /// Transport errors are dispatched to the UI thread. Code -2 shows the localized
        /// network-unconnected text, and any other code shows errMsg as given.
        /// </summary>
        private void WOAErrorCallback(int code, string errMsg)
        {
            UIDispatcher.Invoke_Asyn(() =>
            {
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

        /// <summary>
        /// Does nothing unless the parent is a LoginWindow; otherwise it switches back to the
        /// common login control.
        /// </summary>
        private void BtnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            if (_parent != null && _parent is LoginWindow)
            {
                LoginWindow loginWindow = _parent as LoginWindow;
                loginWindow.SwitchLoginControl(LoginWindow.CONTROL_NAME.common, false, null);
            }
        }

    }
}
