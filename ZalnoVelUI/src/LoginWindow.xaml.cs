using System;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Account login window: the password panel commonLogin and one panel for each second step the
    /// server may ask for. One panel shows at a time.
    /// </summary>
    public partial class LoginWindow : AnimationWindow
    {
        /// <summary>
        /// The panels: common is the password panel; challenge (e-key challenge code), random (e-key
        /// random positions) and safecard (e-card positions) are the second steps.
        /// </summary>
        public enum CONTROL_NAME
        {
            common,
            challenge,
            random,
            safecard
        }

        /// <summary>
        /// Raised on the UI thread once the window has closed after the device login succeeded.
        /// </summary>
        public event WorkEventHandler LoginSucceeded;

        /// <summary>
        /// Raised on the UI thread when the device login after a verified password fails; the
        /// window stays open for another try.
        /// </summary>
        public event WorkEventHandler LoginFailed;

        /// <summary>
        /// Raised once the window has closed without a login (cancel button, Escape, close box).
        /// </summary>
        public event WorkEventHandler LoginCanceled;

        /// <summary>
        /// The panel shown; error notes and tips go to it.
        /// </summary>
        private LoginBase _current;

        /// <summary>
        /// Set by OnLoginSucceeded; null when the window closes without a login.
        /// </summary>
        private WorkEventArgs _succeededArgs;

        public LoginWindow()
        {
            InitializeComponent();

            _current = commonLogin;
            IsOKButtonProperty = false;
        }

        public void SetLoginErrorNote(string note)
        {
            _current.SetLoginErrorNote(note);
        }

        public void ShowTip(bool show)
        {
            _current.ShowTip(show);
        }

        /// <summary>
        /// Shows the named panel. verified is false when a second step was cancelled, which frees
        /// the password panel again; true or null leave it waiting, as DoDeviceLogin follows. data
        /// is what a second step shows: the challenge, the random positions, or the e-card
        /// positions (string[]). A panel already shown only gets the new data.
        /// </summary>
        public void SwitchLoginControl(CONTROL_NAME name, bool? verified = null, object data = null)
        {
            switch (name)
            {
                case CONTROL_NAME.challenge:
                    challengeLogin.SetUserName(commonLogin.UserName);
                    challengeLogin.SetChallenge(data as string);
                    break;
                case CONTROL_NAME.random:
                    randomLogin.SetUserName(commonLogin.UserName);
                    randomLogin.SetPositions(data as string ?? string.Empty);
                    break;
                case CONTROL_NAME.safecard:
                    safeCardLogin.SetUserName(commonLogin.UserName);
                    safeCardLogin.SetPositions(data as string[] ?? new string[0]);
                    break;
                default:
                    if (verified == false)
                    {
                        commonLogin.SetLogining(false);
                    }
                    break;
            }

            LoginBase target = GetLoginControl(name);
            if (target == _current)
            {
                return;
            }
            LoginBase last = _current;
            _current = target;
            last.SwitchBack();
            target.SwitchForward();
        }

        /// <summary>
        /// Called by commonLogin when the device login and the user info are done: the window
        /// closes and LoginSucceeded follows.
        /// </summary>
        public void OnLoginSucceeded(WorkEventArgs args)
        {
            _succeededArgs = args ?? new WorkEventArgs();
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        /// <summary>
        /// Called by commonLogin when the device login failed.
        /// </summary>
        public void OnLoginFailed(WorkEventArgs args)
        {
            if (LoginFailed != null)
            {
                LoginFailed(this, args);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (_succeededArgs != null)
            {
                if (LoginSucceeded != null)
                {
                    LoginSucceeded(this, _succeededArgs);
                }
                // New coupons counted by DeviceLogin are shown once the window is gone, as after
                // the auto login.
                StatusBar.StatusBarManager.Instance.CheckCouponAfterLogin();
            }
            else if (LoginCanceled != null)
            {
                LoginCanceled(this, new WorkEventArgs());
            }
        }

        private LoginBase GetLoginControl(CONTROL_NAME name)
        {
            switch (name)
            {
                case CONTROL_NAME.challenge:
                    return challengeLogin;
                case CONTROL_NAME.random:
                    return randomLogin;
                case CONTROL_NAME.safecard:
                    return safeCardLogin;
                default:
                    return commonLogin;
            }
        }
    }
}
