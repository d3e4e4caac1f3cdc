using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Password panel of the login window (named commonLogin there): runs ClientLogin, hands a
    /// second step to the panel the server asks for, and ends every login with DeviceLogin.
    /// </summary>
    public partial class CommonLogin : LoginBase
    {
        public CommonLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The account typed in; the second step panels verify against it.
        /// </summary>
        public string UserName
        {
            get { return PART_UserName.Text.Trim(); }
        }

        /// <summary>
        /// While a login runs, the boxes and the login button are disabled.
        /// </summary>
        public void SetLogining(bool logining)
        {
            PART_UserName.IsEnabled = !logining;
            PART_Password.IsEnabled = !logining;
            PART_Button_Login.IsEnabled = !logining;
        }

        public override void SetLoginErrorNote(string errorString)
        {
            PART_ErrorTipText.Text = errorString;
            ShowTip(true);
        }

        public override void ShowTip(bool show)
        {
            Storyboard sb = this.Resources[show ? "ShowTipStoryboard" : "HideTipStoryboard"] as Storyboard;
            if (sb != null)
            {
                sb.Begin(this);
            }
        }

        /// <summary>
        /// Runs the password login with the typed account and password, as the login button does.
        /// A second step panel calls it again after a failed check, so the server sends a fresh
        /// challenge, random code or e-card positions.
        /// </summary>
        public void DoClickLogin()
        {
            LoginWindow loginWindow = _parent as LoginWindow;
            if (loginWindow == null)
            {
                return;
            }

            string userName = UserName;
            string password = PART_Password.Password;
            if (userName.Length == 0 || password.Length == 0)
            {
                SetLoginErrorNote(StringUtils.GetStringByID("SID_User_Content_Null"));
                return;
            }

            SetLogining(true);

            // The SDK answers inside Execute, so one of the callbacks below has run before Ended;
            // answered tells Ended whether the server named a step at all.
            bool answered = false;
            ClientLogin work = new ClientLogin(userName, password);
            work.woaErrorCallback = (code, errMsg) =>
            {
                answered = true;
                WOAErrorCallback(code, errMsg);
            };
            work.woaCallback = (resCode, resMsg, session) =>
            {
                answered = true;
                UIDispatcher.Invoke_Asyn(() =>
                {
                    // "0" here is AuthenState 0: the password alone was enough.
                    if (resCode == "0")
                    {
                        DoDeviceLogin(resCode, resMsg, session);
                    }
                    else
                    {
                        loginWindow.SetLoginErrorNote(resMsg);
                        SetLogining(false);
                    }
                });
            };
            work.ekeyChallengeCallback = (challenge) =>
            {
                answered = true;
                UIDispatcher.Invoke_Asyn(() =>
                {
                    loginWindow.SwitchLoginControl(LoginWindow.CONTROL_NAME.challenge, null, challenge);
                });
            };
            work.ekeyRandomCallback = (randomCode) =>
            {
                answered = true;
                UIDispatcher.Invoke_Asyn(() =>
                {
                    loginWindow.SwitchLoginControl(LoginWindow.CONTROL_NAME.random, null, randomCode);
                });
            };
            work.ecardCallback = (positions) =>
            {
                answered = true;
                UIDispatcher.Invoke_Asyn(() =>
                {
                    loginWindow.SwitchLoginControl(LoginWindow.CONTROL_NAME.safecard, null, positions);
                });
            };
            // An unknown AuthenState, or a throw, ends the work with no callback: the panel is
            // freed for another try.
            work.Ended += delegate(object sender, WorkEventArgs args)
            {
                if (!answered)
                {
                    UIDispatcher.Invoke_Asyn(() =>
                    {
                        loginWindow.SetLoginErrorNote(StringUtils.GetStringByID("SID_Login_Failed"));
                        SetLogining(false);
                    });
                }
            };
            ThreadPoolUtils.AddToCommon(work);
        }

        /// <summary>
        /// Ends a verified login: binds this device with the session (or logs it in when the user
        /// is already bound here) under the SDID ApiPoolData holds, keeps the user as the last
        /// login, fetches the user info and then closes the window as succeeded.
        /// </summary>
        public void DoDeviceLogin(string resCode, string resMsg, string session)
        {
            LoginWindow loginWindow = _parent as LoginWindow;
            if (loginWindow == null)
            {
                return;
            }

            SetLogining(true);
            bool autoLogin = PART_AutoLogin.IsChecked == true;
            GlobalTrace.CommonLog.Info("CommonLogin.cs:woa验证通过，开始设备登录，resCode:" + resCode + ",resMsg:" + resMsg);

            // After a second step ApiPoolData still holds the default user's SDID (or none, before
            // the default login): an empty SDID would log the device in without the account, so
            // the default SDID is passed and DeviceLogin binds with the session.
            string sdid = string.IsNullOrEmpty(ApiPoolData.Instance.SDID) ? Constants.DefaultUserSdid : ApiPoolData.Instance.SDID;
            DeviceLogin work = new DeviceLogin(session, sdid);
            work.Ended += delegate(object sender, WorkEventArgs args)
            {
                if (args.Status != WorkStatus.SUCCESS)
                {
                    UIDispatcher.Invoke_Asyn(() =>
                    {
                        loginWindow.SetLoginErrorNote(StringUtils.GetStringByID("SID_Login_Failed"));
                        SetLogining(false);
                        loginWindow.OnLoginFailed(args);
                    });
                    return;
                }

                // The same follow-up as the status bar's auto login: the user is remembered for
                // the next start and the connection is reported.
                DBService.SaveLastLoginUser(ApiPoolData.Instance.SDID);
                DBService.SetAutoLoginStatus(autoLogin);
                GlobalData.LoginMethed = LOGIN_METHED.CommonLogin;
                ThreadPoolUtils.AddToCommon(new ClientConnectRegister());

                // The nickname the succeeded handlers show comes from GetUserInfo; a failed fetch
                // does not undo the login.
                GetUserInfo getUserInfo = new GetUserInfo();
                getUserInfo.Ended += delegate(object s, WorkEventArgs e)
                {
                    UIDispatcher.Invoke_Asyn(() =>
                    {
                        loginWindow.OnLoginSucceeded(args);
                    });
                };
                ThreadPoolUtils.AddToCommon(getUserInfo);
            };
            ThreadPoolUtils.AddToCommon(work);
        }

        /// <summary>
        /// Errors before the server answered. The tip is set on the UI thread.
        /// </summary>
        private void WOAErrorCallback(int code, string errMsg)
        {
            UIDispatcher.Invoke_Asyn(() =>
            {
                LoginWindow loginWindow = _parent as LoginWindow;
                // Code -2 shows the localized no-network text instead of errMsg.
                string note = code == -2 ? StringUtils.GetStringByID("SID_NET_UNCONNECTED") : errMsg;
                if (loginWindow != null)
                {
                    loginWindow.SetLoginErrorNote(note);
                }
                else
                {
                    SetLoginErrorNote(note);
                }
                SetLogining(false);
            });
        }

        private void On_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Escape act as the login and cancel buttons.
            if (e.Key == Key.Return)
            {
                BtnLogin_Clicked(null, null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                BtnCancel_Clicked(null, null);
                e.Handled = true;
            }
        }

        private void BtnLogin_Clicked(object sender, RoutedEventArgs e)
        {
            if (!PART_Button_Login.IsEnabled)
            {
                return;
            }
            ShowTip(false);
            DoClickLogin();
        }

        private void BtnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            // The window closes without a login; LoginWindow raises LoginCanceled once it is closed.
            if (_parent != null)
            {
                _parent.IsOKButtonProperty = false;
                _parent.HideWindowAnimation();
            }
        }
    }
}
