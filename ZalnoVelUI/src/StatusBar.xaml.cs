/*
 * Drives the status bar: login, logout, daily sign-in, coupon pop-ups, sync status text, the
 * nickname and account popup, the book-update counter and the device connection label. Each
 * StatusBar registers itself with the StatusBarManager singleton when it is constructed. The
 * manager then sets its shared StatusBarModel as the bar's DataContext and keeps that bar as the
 * one it updates later, so the bar must exist before any manager method that touches m_currentBar
 * is called. Network work (login, logout, config, coupons, sign-in) is queued on the common thread
 * pool, and each Ended handler sends its UI changes back through UIDispatcher. The gift tip is
 * recomputed in one place, ResetSignInTip, from ApiPoolData flags and the per-user last sign-in
 * date in UserConfig. Messages from UIMaster arrive in OnReveiveMessage, which hides or shows the
 * bar, posts timed status text or passes config on to the manager.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.Common.Utils;
using System.Threading;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.UI.Common;
using ZalnoVel.BizService.Push;
using System.Globalization;
using System.Linq;
using Amib.Threading;
using CouponEntity = ZalnoVel.BizModel.Entity.Coupon;

namespace ZalnoVel.UI
{
    /// <summary>
    /// StatusBar.xaml 的交互逻辑
    /// </summary>
    public partial class StatusBar : UserControl, UIManagement.Interface.IControlReceiveMessage
    {
        //个性化活动
        private CouponWindow couponWindow = null;

        /// <summary>
        /// The same StatusBarModel instance the manager holds, received through RegisterBar's out
        /// parameter; writing to it here (for example NeedJump in LiquanGif_MouseLeftButtonUp)
        /// changes the manager's state too.
        /// </summary>
        private StatusBarModel model;

        #region 管理类
        // 引用管理类
        public class StatusBarManager
        {
            /// <summary>
            /// Holds the most recently registered bar. A second RegisterBar replaces it, so later
            /// manager updates reach only the newest bar. It stays null until the first
            /// registration, and every method that uses it depends on that having happened.
            /// </summary>
            private StatusBar m_currentBar = null;

            private static StatusBarManager _instance;
            /// <summary>
            /// Created on first access, which normally happens in the StatusBar constructor. The
            /// private constructor subscribes to the coupon push, so that subscription is made once
            /// for the lifetime of the instance.
            /// </summary>
            public static StatusBarManager Instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = new StatusBarManager();
                    }
                    return _instance;
                }
            }

            /// <summary>
            /// One model for the whole process. Every registered bar is bound to this same object
            /// through DataContext.
            /// </summary>
            private StatusBarModel _model = new StatusBarModel();
            private StatusBarManager()
            {
                // CouponCallback runs whenever the push service delivers a coupon-received
                // message, even when no login flow is active.
                PushService.GetInstance().AddCallback(PushMessage.PushType.type_receive_coupom_end, CouponCallback);
            }

            /// <summary>
            /// The bar is stored and bound before ResetSignInTip runs, because ResetSignInTip reads
            /// m_currentBar's PART_LiquanGif and would fail on a null bar.
            /// </summary>
            public void RegisterBar(StatusBar bar, out StatusBarModel model)
            {
                m_currentBar = bar;
                m_currentBar.DataContext = _model;
                model = _model;

                ResetSignInTip();
            }

            /// <summary>
            /// Hides the gift tip while the login window is shown, then recomputes it once
            /// ShowWindowAnimation returns. Success updates the nickname and the labels and raises
            /// LoginSucceed. Failure queues DefaultUserLogin, so the app falls back to the default
            /// account.
            /// </summary>
            public void Login()
            {
                HideSignTip();

                LoginWindow loginWindow = new LoginWindow();
                loginWindow.Owner = Application.Current.MainWindow;
                loginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Nickname, labels and the event are set in this order. SetCurrentUserNick and
                // SetLoginLabelContent only post to the dispatcher, so listeners of LoginSucceed
                // may run before those UI changes appear.
                loginWindow.LoginSucceeded += delegate(object send, WorkEventArgs args)
                {
                    StatusBarManager.Instance.SetCurrentUserNick(ApiPoolData.Instance.NickName);
                    StatusBarManager.Instance.SetLoginLabelContent();
                    StatusBarManager.Instance.RaiseLoginSucceed();
                };
                loginWindow.LoginFailed += delegate(object send, WorkEventArgs args)
                {
                    DefaultUserLogin login = new DefaultUserLogin();
                    ThreadPoolUtils.AddToCommon(login);
                };
                loginWindow.ShowWindowAnimation(true, false);

                ResetSignInTip();
            }

            /// <summary>
            /// Unless forceLogout is set, the user must confirm; a false result from the dialog
            /// cancels with no side effects. The Logout work runs at Highest priority so it is not
            /// queued behind other common work.
            /// </summary>
            public void Logout(bool forceLogout = false)
            {
                #region 弹出窗口，询问是否要退出登录
                if (!forceLogout)
                {
                    if (!LogoutConfirm())
                    {
                        return;
                    }
                }
                #endregion

                Logout logoutWork = new Logout(ApiPoolData.Instance.SDID);
                logoutWork.Priority = WorkItemPriority.Highest;
                // This handler runs on every ending of the logout work and does not check the
                // status, so the UI is reset to the logged-out state even when the server call did
                // not finish with Done.
                logoutWork.Ended += delegate(Object sd, WorkEventArgs args)
                {
                    ZalnoVel.Common.Utils.UIDispatcher.Invoke_Asyn(delegate()
                    {
                        StatusBarManager.Instance.ResetSignInTip();
                        StatusBarManager.Instance.SetCurrentUserNick("");
                        StatusBarManager.Instance.m_currentBar.PART_SdidLabel.Visibility = Visibility.Hidden;
                        StatusBarManager.Instance.m_currentBar.PART_HelloLabel.Text = "";
                        StatusBarManager.Instance.m_currentBar.PART_LogLabel.Text = "登录";
                        DefaultUserLogin login = new DefaultUserLogin();
                        // Because the default login runs synchronously inside this dispatcher
                        // callback, default-user state is in place before RaiseLogOut lets
                        // listeners react to the logout.
                        login.Execute();        // 这里不能用Start(), 因为DB操作need invoke
                        RaiseLogOut();

                        #region 强制注销后弹出登录窗口
                        // A forced logout returns the read page to the shelf and then reopens the
                        // login window with an explanatory note. Unlike Login, this window has no
                        // LoginFailed handler, so a failed login here queues no DefaultUserLogin.
                        if (forceLogout)
                        {
                            // 跳转到书架
                            UIMaster.GetUIMaster().SendMessageToPage(PAGE.READ_PAGE, new PageMsg(PAGE_MESSAGE_TYPE.GO_BACK_SHELF, null));

                            LoginWindow loginWindow = new LoginWindow();
                            loginWindow.Owner = Application.Current.MainWindow;
                            loginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            loginWindow.LoginSucceeded += delegate(object send, WorkEventArgs e)
                            {
                                StatusBarManager.Instance.SetCurrentUserNick(ApiPoolData.Instance.NickName);
                                StatusBarManager.Instance.SetLoginLabelContent();
                                StatusBarManager.Instance.RaiseLoginSucceed();
                            };
                            loginWindow.SetLoginErrorNote("您已经被强制注销，请重新登录！");
                            loginWindow.Height = 344;
                            loginWindow.ShowTip(true);
                            loginWindow.ShowWindowAnimation(true, false);
                        }
                        #endregion

                        // 重新获取config
                        ZalnoVel.BizService.APIWorks.Common.GetConfig getCfg = new GetConfig();            // 退出登录后
                        // The config is applied only when the status is Done and the result really
                        // is a Config. SignInTip may be null, which turns the sign-in tip off
                        // rather than throwing.
                        getCfg.Ended += delegate(object sender, WorkEventArgs e)
                        {
                            ZalnoVel.BizModel.Entity.Config cfg = e.Result as ZalnoVel.BizModel.Entity.Config;
                            if (e.Status == ZalnoVel.BizService.ThreadPool.WorkStatus.Done && cfg != null)
                            {
                                ApiPoolData.Instance.CouponTipOn = cfg.BaiduCouponTipOn;
                                ApiPoolData.Instance.SigninTipOn = (cfg.SignInTip != null) ? cfg.SignInTip.On : false;

                                // This sends the config to this status bar's own OnReveiveMessage,
                                // which forwards it to SetConfig. That refreshes the tip text and
                                // runs ResetSignInTip with the flags set just above.
                                ZalnoVel.UI.UIManagement.UIMaster.GetUIMaster().SendMessageToControl(
                                    CONTROL.STATUSBAR,
                                    new ZalnoVel.UI.UIManagement.DataStruct.ControlMsg()
                                    {
                                        MessageType = CONTROL_MESSAGE_TYPE.STATUSBAR_CONFIGINFO,
                                        MessageData = cfg,
                                    });
                            }
                        };

                        ThreadPoolUtils.AddToCommon(getCfg);
                    });
                };
                ThreadPoolUtils.AddToCommon(logoutWork);
            }

            /// <summary>
            /// The sign-in date is read on the calling thread, and the controls are then changed
            /// synchronously on the UI thread. The tip applies when sign-in tips are on and the
            /// user has not signed in today, or when coupon tips are on for the default user. For
            /// example, SigninTipOn true with the last sign-in yesterday gives true; with NeedJump
            /// false the static gift (GiftGifVisible) shows and the animated PART_LiquanGif is
            /// hidden. With NeedJump true the two swap. Both are hidden when the condition is
            /// false.
            /// </summary>
            public void ResetSignInTip()
            {
                bool signedInToday = GetSignInedToday();
                ZalnoVel.Common.Utils.UIDispatcher.Invoke_Syn(delegate()
                {
                    if ((ApiPoolData.Instance.SigninTipOn && !signedInToday) ||
                       (ApiPoolData.Instance.CouponTipOn && ApiPoolData.Instance.IsDefaultUser))
                    {
                        if (_model.NeedJump)
                        {
                            m_currentBar.PART_LiquanGif.Visibility = Visibility.Visible;
                            m_currentBar.PART_LiquanGif.IsEnabled = true;
                            m_currentBar.PART_LiquanGif.IsPlayAnimation = true;

                            _model.GiftGifVisible = false;
                        }
                        else
                        {
                            _model.GiftGifVisible = true;

                            m_currentBar.PART_LiquanGif.Visibility = Visibility.Hidden;
                            m_currentBar.PART_LiquanGif.IsEnabled = false;
                            m_currentBar.PART_LiquanGif.IsPlayAnimation = false;
                        }
                    }
                    else
                    {
                        m_currentBar.PART_LiquanGif.Visibility = Visibility.Hidden;
                        m_currentBar.PART_LiquanGif.IsEnabled = false;
                        m_currentBar.PART_LiquanGif.IsPlayAnimation = false;

                        _model.GiftGifVisible = false;
                    }
                });
            }

            /// <summary>
            /// Reads the per-SDID "LastSignInTime" entry. The result is true only if the entry is
            /// non-empty, parses as a date and falls on today. A missing, empty or unparseable
            /// value counts as not signed in, which makes the sign-in tip eligible.
            /// </summary>
            private bool GetSignInedToday()
            {
                string lastSignInTime = UserConfig.Instance.GetItem(ApiPoolData.Instance.SDID, "LastSignInTime");
                DateTime dt;
                return !string.IsNullOrEmpty(lastSignInTime) && DateTime.TryParse(lastSignInTime, out dt) && dt.Date == DateTime.Today;
            }

            /// <summary>
            /// Stores only the date part, written with DateTime.ToString in the current culture.
            /// GetSignInedToday reads it back with DateTime.TryParse in the same culture, so the
            /// two must run under matching culture settings to round-trip.
            /// </summary>
            private void SetLastSignInDate(DateTime lastSignInDate)
            {
                UserConfig.Instance.SetItem(ApiPoolData.Instance.SDID, "LastSignInTime", lastSignInDate.Date.ToString());
            }

            /// <summary>
            /// Sets the controls directly without the dispatcher, so callers must already be on the
            /// UI thread. AutoLogin and OfflineLogin wrap it in Invoke_Syn for that reason.
            /// </summary>
            private void HideSignTip()
            {
                m_currentBar.PART_LiquanGif.Visibility = Visibility.Hidden;
                m_currentBar.PART_LiquanGif.IsEnabled = false;
                m_currentBar.PART_LiquanGif.IsPlayAnimation = false;

                _model.GiftGifVisible = false;
            }

            /// <summary>
            /// The dialog is created and shown synchronously on the UI thread, and its result is
            /// captured in the closure so it can be returned from any thread. False means the user
            /// cancelled.
            /// </summary>
            private bool LogoutConfirm()
            {
                bool result = false;
                ZalnoVel.Common.Utils.UIDispatcher.Invoke_Syn(delegate()
                {
                    LogoutConfirmDialog dialog = new LogoutConfirmDialog();
                    dialog.Owner = Application.Current.MainWindow;
                    result = dialog.ShowWindowAnimation(true, false);
                });

                return result;
            }

            /// <summary>
            /// On a Done result: registers the client connection, fetches user info (the nickname
            /// updates when that finishes), turns off the coupon tip, recomputes the gift tip,
            /// checks for new coupons and raises LoginSucceed. Any other status opens the login
            /// window on the UI thread with an auto-login failure note. The success path does not
            /// call SetLoginLabelContent.
            /// </summary>
            public void AutoLogin()
            {
                ZalnoVel.Common.Utils.UIDispatcher.Invoke_Syn(delegate()
                {
                    HideSignTip();
                });

                AutoLogin login = new AutoLogin();
                login.Ended += delegate(Object sender, WorkEventArgs args)
                {
                    if (args.Status == WorkStatus.Done)
                    {
                        ClientConnectRegister conn = new ClientConnectRegister();
                        ThreadPoolUtils.AddToCommon(conn);

                        GetUserInfo getUserInfo = new GetUserInfo();
                        getUserInfo.Ended += delegate(Object s, WorkEventArgs e)
                        {
                            if (e.Status == WorkStatus.Done)
                            {
                                StatusBarManager.Instance.SetCurrentUserNick(ApiPoolData.Instance.NickName);
                            }
                        };
                        ThreadPoolUtils.AddToCommon(getUserInfo);

                        // The coupon flag is cleared before ResetSignInTip, so after auto-login
                        // the tip can only be triggered by the sign-in condition.
                        ApiPoolData.Instance.CouponTipOn = false;
                        SetNeedJump(false);
                        ResetSignInTip();
                        // This returns at once unless ApiPoolData reports a non-zero
                        // NewCouponCount.
                        CheckCouponAfterLogin();

                        // Raised without waiting for GetUserInfo. Listeners see the login before
                        // the nickname is refreshed.
                        RaiseLoginSucceed();
                    }
                    else
                    {
                        ZalnoVel.Common.Utils.UIDispatcher.Invoke_Asyn(delegate()
                        {
                            LoginWindow loginWindow = new LoginWindow();
                            loginWindow.Owner = Application.Current.MainWindow;
                            loginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            loginWindow.LoginSucceeded += delegate(object send, WorkEventArgs e)
                                {
                                    StatusBarManager.Instance.SetCurrentUserNick(ApiPoolData.Instance.NickName);
                                    StatusBarManager.Instance.SetLoginLabelContent();
                                    StatusBarManager.Instance.RaiseLoginSucceed();
                                };
                            loginWindow.SetLoginErrorNote("自动登录失败！");
                            loginWindow.Height = 344;
                            loginWindow.ShowTip(true);
                            loginWindow.ShowWindowAnimation(true, false);

                            ResetSignInTip();
                        });
                    }
                };

                ThreadPoolUtils.AddToCommon(login);
            }

            /// <summary>
            /// Only a Done result updates the nickname and labels and raises LoginSucceed. Any
            /// other status changes nothing, so the gift tip hidden at the start stays hidden.
            /// </summary>
            public void OfflineLogin()
            {
                ZalnoVel.Common.Utils.UIDispatcher.Invoke_Syn(delegate()
                {
                    HideSignTip();
                });

                OffLineLogin login = new OffLineLogin();
                login.Ended += delegate(Object sender, WorkEventArgs args)
                {
                    if (args.Status == WorkStatus.Done)
                    {
                        StatusBarManager.Instance.SetCurrentUserNick(ApiPoolData.Instance.NickName);
                        StatusBarManager.Instance.SetLoginLabelContent();
                        RaiseLoginSucceed();
                    }
                };
                ThreadPoolUtils.AddToCommon(login);
            }

            /// <summary>
            /// Both events are raised with null sender and null args, on whichever thread calls
            /// RaiseLoginSucceed or RaiseLogOut.
            /// </summary>
            public event EventHandler LoginSucceed;
            public event EventHandler OnLogout;

            /// <summary>
            /// Writes the model on the caller's thread, unlike SetCurrentUserNick, which posts the
            /// change to the dispatcher.
            /// </summary>
            public void SetSyncing(SyncState state)
            {
                _model.SyncState = state;
            }

            /// <summary>
            /// Posted asynchronously, so pool-thread callbacks can call this without blocking on
            /// the UI thread.
            /// </summary>
            public void SetCurrentUserNick(string nickname)
            {
                ZalnoVel.Common.Utils.UIDispatcher.Invoke_Asyn(delegate()
                {
                    _model.NickName = nickname;
                });
            }

            /// <summary>
            /// Acts only when the SDID is not "000000". It then shows the SDID label and switches
            /// the hello and login/logout labels. For "000000" the labels are left as they are.
            /// </summary>
            public void SetLoginLabelContent()
            {
                ZalnoVel.Common.Utils.UIDispatcher.Invoke_Asyn(delegate()
                {
                    if (ApiPoolData.Instance.SDID != "000000")
                    {
                        m_currentBar.PART_SdidLabel.Visibility = Visibility.Visible;
                        object lab1 = m_currentBar.FindName("PART_HelloLabel");
                        (lab1 as TextBlock).Text = "你好";
                        object lab2 = m_currentBar.FindName("PART_LogLabel");
                        (lab2 as TextBlock).Text = "退出";
                    }
                });

            }

            /// <summary>
            /// The container is collapsed for a count of 0 and shown for any other value. UpdateNum
            /// is set on the calling thread, so it may change before the posted visibility change
            /// runs.
            /// </summary>
            public void SetBookUpdateCount(int count)
            {
                ZalnoVel.Common.Utils.UIDispatcher.Invoke_Asyn(delegate()
                {
                    StackPanel container = (StackPanel)m_currentBar.FindName("PART_UpdateContainer");
                    container.Visibility = (count == 0) ? Visibility.Collapsed : Visibility.Visible;
                });

                _model.UpdateNum = count;
            }

            /// <summary>
            /// Invoked on the caller's thread. In AutoLogin and OfflineLogin that is the pool
            /// thread running the Ended handler, so handlers that touch UI must dispatch
            /// themselves.
            /// </summary>
            public void RaiseLoginSucceed()
            {
                if (LoginSucceed != null)
                {
                    LoginSucceed(null, null);
                }
            }
            /// <summary>
            /// In Logout this is called inside the dispatcher callback, so OnLogout handlers run on
            /// the UI thread there.
            /// </summary>
            public void RaiseLogOut()
            {
                if (OnLogout != null)
                {
                    OnLogout(null, null);
                }
            }

            /// <summary>
            /// 设置bb连接状态
            /// </summary>
            /// <param name="connected">true: 已连接 false：已断开</param>
            /// <param name="reset">是否隐藏</param>
            public void SetBBConnectedStatus(bool connected, bool reset = false)
            {
                // The HideBBStatus storyboard is stopped first so an animation left over from an
                // earlier disconnect cannot act on the new state. It restarts only when
                // disconnected. reset collapses the label either way. Example: connected=false,
                // reset=false shows the label with the disconnected text and begins the storyboard
                // again.
                UIDispatcher.Invoke_Syn(delegate()
                {
                    (m_currentBar.Resources["HideBBStatus"] as Storyboard).Stop();

                    m_currentBar.PART_ConnectBB.Visibility = reset ? Visibility.Collapsed : Visibility.Visible;
                    m_currentBar.PART_ConnectBB.Content = connected ? StringUtils.GetStringByID("SID_Bambook_Connected") : StringUtils.GetStringByID("SID_Bambook_Disconnected");

                    if (!connected)
                    {
                        (m_currentBar.Resources["HideBBStatus"] as Storyboard).Begin();
                    }

                });
            }

            #region 个性化活动
            /// <summary>
            /// The push type is checked again before fetching, so other message types that reach
            /// this callback are ignored.
            /// </summary>
            private void CouponCallback(PushMessage msg)
            {
                if (msg.type == (int)PushMessage.PushType.type_receive_coupom_end)
                {
                    DoGetCoupon("");
                }
            }

            /// <summary>
            /// Queues GetCoupon with no flag. Only a result that is a coupon collection opens a
            /// CouponWindow and resets NewCouponCount to 0. A null or different result shows
            /// nothing and leaves the count unchanged.
            /// </summary>
            private void DoGetCoupon(string eventName = "")
            {
                GetCoupon work = new GetCoupon(ApiPoolData.Instance.SDID);
                work.Ended += delegate(object sd, WorkEventArgs arg)
                {
                    UIDispatcher.Invoke_Asyn(delegate()
                    {
                        if (arg.Result != null &&
                            (arg.Result is ICollection<CouponEntity>))
                        {
                            CouponWindow couponWindow = new CouponWindow();
                            couponWindow.Owner = System.Windows.Application.Current.MainWindow;
                            couponWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            couponWindow.SetCoupons(arg.Result as ICollection<CouponEntity>);
                            couponWindow.SetTitle(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_GetCoupon_Title"));
                            couponWindow.ShowWindowAnimation(true, false);

                            ApiPoolData.Instance.NewCouponCount = 0;
                        }
                    });
                };

                ThreadPoolUtils.AddToCommon(work);
            }

            /// <summary>
            /// A null config is ignored. Otherwise the tip text is updated and the tip visibility
            /// recomputed with the current ApiPoolData flags.
            /// </summary>
            public void SetConfig(Config cfg)
            {
                if (cfg == null) return;

                _model.CouponTipDesc = cfg.CouponTipString;

                ResetSignInTip();
            }

            /// <summary>
            /// Allows only one sign-in request at a time. signin stays non-null from queuing until
            /// signin_Ended clears it, so repeated clicks in between are ignored.
            /// </summary>
            public void CheckIn()
            {
                if (signin == null)
                {
                    signin = new SignIn();
                    signin.Ended += new WorkEventHandler(signin_Ended);
                    ThreadPoolUtils.AddToCommon(signin);
                }
            }

            /// <summary>
            /// Runs only when NewCouponCount is non-zero, with the afterLogin flag. A coupon stays
            /// New only if it was New and its Validstartdate parses exactly as yyyyMMdd on today or
            /// later. The window opens only if at least one coupon is still New.
            /// </summary>
            public void CheckCouponAfterLogin()
            {
                if (ApiPoolData.Instance.NewCouponCount == 0) return;

                GetCoupon work = new GetCoupon(ApiPoolData.Instance.SDID);
                work.SetFlag((int)GetCoupon.Flag.afterLogin);
                work.Ended += delegate(object sender, WorkEventArgs args)
                {
                    UIDispatcher.Invoke_Asyn(delegate()
                    {
                        if (args.Result != null &&
                           (args.Result is ICollection<CouponEntity>))
                        {
                            ICollection<CouponEntity> coupons = args.Result as ICollection<CouponEntity>;
                            foreach (CouponEntity cp in coupons)
                            {
                                bool isValid;
                                DateTime time;
                                isValid = DateTime.TryParseExact(cp.Validstartdate,
                                                                "yyyyMMdd",
                                                                CultureInfo.InvariantCulture,
                                                                DateTimeStyles.AllowWhiteSpaces,
                                                                out time)
                                          && time.Date >= DateTime.Today;
                                // Equivalent to New && isValid. Example: New true with today's
                                // start date stays true, New true with yesterday's start date
                                // becomes false, and New false stays false whatever the date.
                                cp.New = cp.New == true ? isValid : false;
                            }

                            if (coupons.Any(c => c.New))
                            {
                                CouponWindowWithTip couponWindow = new CouponWindowWithTip();
                                couponWindow.Owner = System.Windows.Application.Current.MainWindow;
                                couponWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                // The whole collection is passed, including coupons just marked as
                                // not new.
                                couponWindow.SetCoupons(args.Result as ICollection<CouponEntity>);
                                couponWindow.SetTitle(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_ViewCoupon_Title"));
                                couponWindow.ShowWindowAnimation(true, false);
                            }
                        }
                    });
                };
                ThreadPoolUtils.AddToCommon(work);
            }
            #endregion

            #region 签到
            /// <summary>
            /// Non-null only while a sign-in request is queued or running; CheckIn relies on this
            /// to reject duplicates.
            /// </summary>
            SignIn signin = null;
            /// <summary>
            /// The last sign-in date is recorded and the sign-in tip turned off before the result
            /// is checked, so even a failed or network-error sign-in hides the tip for the rest of
            /// today. The handler is detached before the field is nulled, so the finished work item
            /// no longer references this manager.
            /// </summary>
            void signin_Ended(object sender, WorkEventArgs args)
            {
                SetLastSignInDate(DateTime.Today.Date);

                signin.Ended -= new WorkEventHandler(signin_Ended);
                signin = null;

                ApiPoolData.Instance.SigninTipOn = false;
                ResetSignInTip();

                UIDispatcher.Invoke_Syn(delegate()
                {
                    CommonMessageDialog dialog = new CommonMessageDialog();
                    dialog.Owner = Application.Current.MainWindow;
                    if (args.Status == WorkStatus.Done)
                    {
                        SignInResult signinRet = args.Result as SignInResult;
                        // State 0 shows the server's Msg formatted into the no-coupon text. State
                        // 2 shows the already-signed-in text. State 1 fetches coupons with the
                        // openView flag. Any other value leaves the dialog unshown.
                        switch (signinRet.State)
                        {
                            case 0:
                                // 已签到，不给劵
                                dialog.SetMessageContent(string.Format(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_NoCoupon"), signinRet.Msg),
                                    ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_Title"));
                                dialog.ShowWindowAnimation(true, false);
                                break;
                            case 2:
                                dialog.SetMessageContent(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_AlreadySignIn"), ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_Title"));
                                dialog.ShowWindowAnimation(true, false);
                                break;
                            case 1:
                                #region 签到正常
                                GetCoupon getCoupon = new GetCoupon(ApiPoolData.Instance.SDID);
                                getCoupon.SetFlag((int)GetCoupon.Flag.openView);
                                getCoupon.Ended += delegate(object s, WorkEventArgs e)
                                {
                                    UIDispatcher.Invoke_Asyn(delegate()
                                    {
                                        // Uses the same New-flag rule as CheckCouponAfterLogin,
                                        // and also passes the sign-in event name to the window. A
                                        // result that is not a coupon collection shows a
                                        // network-error or no-content dialog depending on
                                        // ErrorEnum.
                                        if (e.Result != null && (e.Result is ICollection<CouponEntity>))
                                        {
                                            ICollection<CouponEntity> coupons = e.Result as ICollection<CouponEntity>;
                                            foreach (CouponEntity cp in coupons)
                                            {
                                                bool isValid;
                                                DateTime time;
                                                isValid = DateTime.TryParseExact(cp.Validstartdate,
                                                                                "yyyyMMdd",
                                                                                CultureInfo.InvariantCulture,
                                                                                DateTimeStyles.AllowWhiteSpaces,
                                                                                out time)
                                                          && time.Date >= DateTime.Today;
                                                cp.New = cp.New == true ? isValid : false;
                                            }

                                            if (coupons.Any(c => c.New))
                                            {
                                                CouponWindowWithTip couponWindow = new CouponWindowWithTip();
                                                couponWindow.Owner = System.Windows.Application.Current.MainWindow;
                                                couponWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                                couponWindow.SetCoupons(e.Result as ICollection<CouponEntity>);
                                                couponWindow.SetTitle(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_ViewCoupon_Title"));
                                                couponWindow.SetEvent(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_EventName"));
                                                couponWindow.ShowWindowAnimation(true, false);
                                            }
                                        }
                                        else
                                        {
                                            CommonMessageDialog couponDialog = new CommonMessageDialog();
                                            couponDialog.Owner = Application.Current.MainWindow;
                                            if (e.ErrorEnum == ZalnoVel.Common.Misc.ErrorDef.ERROR_CONNECT_FAILED)
                                            {
                                                couponDialog.SetMessageContent(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_NetError"),
                                                    ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_Title"));
                                            }
                                            else
                                            {
                                                couponDialog.SetMessageContent(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_NoContent"),
                                                    ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_Title"));
                                            }
                                            couponDialog.ShowWindowAnimation(true, false);
                                            couponDialog = null;
                                        }
                                    });
                                };
                                ThreadPoolUtils.AddToCommon(getCoupon);
                                #endregion
                                break;
                        }
                    }
                    else
                    {
                        // A sign-in that did not end with Done shows the network text only for
                        // ERROR_CONNECT_FAILED; every other error shows the generic no-content
                        // text.
                        if (args.ErrorEnum == ZalnoVel.Common.Misc.ErrorDef.ERROR_CONNECT_FAILED)
                        {
                            dialog.SetMessageContent(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_NetError"),
                                ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_Title"));
                        }
                        else
                        {
                            dialog.SetMessageContent(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_NoContent"),
                                ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_SignIn_Title"));
                        }
                        dialog.ShowWindowAnimation(true, false);
                    }
                    dialog = null;
                });
            }

            // 在分享推送签到的时候调用
            public void SetNeedJump(bool needJump)
            {
                _model.NeedJump = false;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// InitializeComponent must come first because RegisterBar calls ResetSignInTip, which uses
        /// PART_LiquanGif created by the XAML.
        /// </summary>
        public StatusBar()
        {
            // 初始化控件
            InitializeComponent();

            // 注册
            StatusBarManager.Instance.RegisterBar(this, out model);
        }

        /// <summary>
        /// STATUSBAR_SET_BB_CONNECTED_STATUS and STATUSBAR_SET_COUNT are accepted but do nothing
        /// here, and any other type is ignored. For config, a MessageData that is not a Config
        /// reaches SetConfig as null and is dropped.
        /// </summary>
        public void OnReveiveMessage(ControlMsg message)
        {
            switch (message.MessageType)
            {
                case CONTROL_MESSAGE_TYPE.STATUSBAR_HIDE:
                    this.Visibility = Visibility.Hidden;
                    break;
                case CONTROL_MESSAGE_TYPE.STATUSBAR_SHOW:
                    this.Visibility = Visibility.Visible;
                    break;
                case CONTROL_MESSAGE_TYPE.STATUSBAR_SET_STATUS:
                    SetStatusMsg(message.MessageData as StatusMessage);
                    break;
                case CONTROL_MESSAGE_TYPE.STATUSBAR_CONFIGINFO:
                    StatusBarManager.Instance.SetConfig(message.MessageData as ZalnoVel.BizModel.Entity.Config);
                    break;
                case CONTROL_MESSAGE_TYPE.STATUSBAR_SET_BB_CONNECTED_STATUS:
                case CONTROL_MESSAGE_TYPE.STATUSBAR_SET_COUNT:
                    break;
            }
        }


        #region 状态栏少许处理逻辑
        /// <summary>
        /// Created on the first status message and reused afterwards. It is one-shot, and each new
        /// message restarts it.
        /// </summary>
        private System.Timers.Timer statusTimer;
        /// <summary>
        /// The latest message marked IsStay; it is shown again whenever the timer elapses.
        /// </summary>
        private StatusMessage lastStayMsg;

        /// <summary>
        /// Each message is shown immediately and the 5-second one-shot timer is restarted. When the
        /// timer elapses, the last stay message is shown again. Example: stay message A, then
        /// transient B 3 seconds later; B shows, and A returns 5 seconds after B, not after A. If
        /// no stay message has ever arrived, transient text stays until the next message.
        /// </summary>
        private void SetStatusMsg(StatusMessage msg)
        {
            if (statusTimer == null)
            {
                statusTimer = new System.Timers.Timer(5 * 1000);
                statusTimer.AutoReset = false;
                statusTimer.Elapsed += (sender, e) =>
                    {
                        if (lastStayMsg != null)
                        {
                            SetStatusMsgImp(lastStayMsg);
                        }

                        statusTimer.Enabled = false;
                    };
            }

            SetStatusMsgImp(msg);

            if (msg.IsStay)
            {
                lastStayMsg = msg;
            }

            // Stop followed by Start restarts the full 5-second countdown instead of letting a
            // running one finish early.
            statusTimer.Stop();
            statusTimer.Start();
        }


        /// <summary>
        /// Posts through the dispatcher because the timer's Elapsed event runs on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        private void SetStatusMsgImp(StatusMessage msg)
        {
            ZalnoVel.Common.Utils.UIDispatcher.Invoke_Asyn(delegate()
            {
                this.PART_SyncTip.Content = msg.Message;
            });
        }

        #endregion

        #region 进程控制
        private void NickName_Request(object sender, RequestNavigateEventArgs e)
        {
        }
        #endregion

        #region 显示vip信息浮层
        /// <summary>
        /// Ignored for the default user. The popup first opens with values cached in the database,
        /// then the loading spinners start while GetUserInfo refreshes the data in the background.
        /// </summary>
        private void Nickname_Clicked(object sender, MouseButtonEventArgs e)
        {
            if (ZalnoVel.Common.Datas.ApiPoolData.Instance.IsDefaultUser)
            {
                return;
            }

            User user = DBService.CurrentUser();
            if (user != null)
            {
                PART_VipLevel.Content = user.LevelDesc;
                PART_MoneyNumber.Content = string.Format("{0}点 （1点=￥0.01）", user.Balance);
                PART_CouponNumber.Content = string.Format("{0}点", user.CouponAmount);
            }
            PART_AccountInfo.IsOpen = true;

            ShowGif(PART_LoadingBaLanceGif, true);
            ShowGif(PART_LoadingCouponGif, true);

            GetUserInfo work = new GetUserInfo();
            work.Ended += new WorkEventHandler(getUserInfo_Ended);
            ThreadPoolUtils.AddToCommon(work);
        }

        /// <summary>
        /// Runs synchronously on the UI thread. The fields are reloaded from the database only on
        /// Done, but the spinners stop in every case.
        /// </summary>
        void getUserInfo_Ended(object sender, WorkEventArgs args)
        {
            ZalnoVel.Common.Utils.UIDispatcher.Invoke_Syn(delegate()
            {

                if (args.Status == WorkStatus.Done)
                {
                    User user = DBService.CurrentUser();
                    PART_VipLevel.Content = user.LevelDesc;
                    PART_MoneyNumber.Content = string.Format("{0}点 （1点=￥0.01）", user.Balance);
                    PART_CouponNumber.Content = string.Format("{0}点", user.CouponAmount);
                }

                ShowGif(PART_LoadingBaLanceGif, false);
                ShowGif(PART_LoadingCouponGif, false);
            });
        }

        /// <summary>
        /// IsEnabled and IsPlayAnimation always follow show. Hiding uses Collapsed, so the gif
        /// takes no layout space, unlike PART_LiquanGif, which uses Hidden.
        /// </summary>
        private void ShowGif(AnimateGifImage gif, bool show)
        {
            gif.IsPlayAnimation = gif.IsEnabled = show;
            gif.Visibility = (show) ? Visibility.Visible : Visibility.Collapsed;
        }

        #region 菜单逻辑
        /// <summary>
        /// If the shelf is already showing, it is told to display its updates. Otherwise the app
        /// navigates to the shelf with the "Update" argument.
        /// </summary>
        void UpdateBooks_Clicked(object sender, MouseButtonEventArgs e)
        {
            if (UIMaster.GetUIMaster().GetCurrentPageEnum() == PAGE.SHELF_PAGE)
            {
                PageMsg pageMsg = new PageMsg(PAGE_MESSAGE_TYPE.SHELF_PAGE_SHOW_UPDATE, null);
                UIMaster.GetUIMaster().SendMessageToPage(PAGE.SHELF_PAGE, pageMsg);
            }
            else
            {

                UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, "Update");
            }
        }

        private void PART_closeButton_Click(object sender, RoutedEventArgs e)
        {
            PART_AccountInfo.IsOpen = false;
        }

        /// <summary>
        /// One label serves as both login and logout. An empty SDID or "000000" opens Login; any
        /// other SDID asks for confirmation and logs out.
        /// </summary>
        private void Quit_Clicked(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(ApiPoolData.Instance.SDID) || ApiPoolData.Instance.SDID == "000000")
            {
                StatusBarManager.Instance.Login();
                return;
            }

            StatusBarManager.Instance.Logout();
        }
        #endregion

        // 显示会员等级说明
        private void PART_VipInfo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GlobalUtil.OpenURLbyDefaultBrowser("http://www.bookstore.example/help/help1-5.html");
        }

        // 充值
        private void PART_ChongZhi_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.PAY_URL));
        }

        // 账户中心
        private void PART_AccountCenter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.ACCOUNT_CENTER));
        }

        /// <summary>
        /// The account popup is closed first. A coupon collection result opens a CouponWindow kept
        /// in this control's couponWindow field. Any other result shows a network-error dialog for
        /// ERROR_CONNECT_FAILED, and a no-content dialog otherwise.
        /// </summary>
        private void PART_ViewCoupon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PART_AccountInfo.IsOpen = false;
            GetCoupon work = new GetCoupon(ApiPoolData.Instance.SDID);
            work.SetFlag((int)GetCoupon.Flag.openView);
            work.Ended += delegate(object sd, WorkEventArgs arg)
            {
                UIDispatcher.Invoke_Asyn(delegate()
                {
                    if (arg.Result != null &&
                        (arg.Result is ICollection<CouponEntity>))
                    {
                        couponWindow = new CouponWindow();
                        couponWindow.Owner = System.Windows.Application.Current.MainWindow;
                        couponWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        couponWindow.SetCoupons(arg.Result as ICollection<CouponEntity>);
                        couponWindow.SetTitle(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_ViewCoupon_Title"));
                        couponWindow.ShowWindowAnimation(true, false);
                    }
                    else
                    {
                        CommonMessageDialog _dialog = new CommonMessageDialog();
                        _dialog.Owner = Application.Current.MainWindow;
                        if (arg.ErrorEnum == ZalnoVel.Common.Misc.ErrorDef.ERROR_CONNECT_FAILED)
                        {
                            _dialog.SetMessageContent(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_NetError"),
                                ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_Title"));
                        }
                        else
                        {
                            _dialog.SetMessageContent(ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_NoContent"),
                                ZalnoVel.Common.Utils.StringUtils.GetStringByID("SID_Coupon_Title"));
                        }
                        _dialog.ShowWindowAnimation(true, false);
                    }
                });
            };
            ThreadPoolUtils.AddToCommon(work);
        }

        #region 签到
        /// <summary>
        /// Clearing NeedJump here changes the manager's shared model. The default user is sent to
        /// Login first; other users go straight to CheckIn, which ignores clicks while a sign-in is
        /// pending.
        /// </summary>
        private void LiquanGif_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            model.NeedJump = false;

            if (ZalnoVel.Common.Datas.ApiPoolData.Instance.IsDefaultUser)
            {
                StatusBarManager.Instance.Login();
                return;
            }

            StatusBarManager.Instance.CheckIn();
        }

        #endregion
        #endregion

    }
}
