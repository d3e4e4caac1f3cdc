/*
 * Sets up the application's main window and acts as the hub between native window messages, the
 * page framework and background work. The constructor registers the window's named parts with
 * UIMaster, starts BambookManager and installs MainWindowProc. MainWindowProc turns custom
 * messages into actions: full screen, update prompts, forced logout, conversion progress and
 * device connect or disconnect. When the window loads, it releases the launcher, shows the local
 * shelf page, and replays a device connection if the static flag is set. It then wires login,
 * network and key events and queues startup work on thread pools, some of it delayed by one-shot
 * timers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Resources;

using Microsoft.Windows.Shell;
using SystemCommands = Microsoft.Windows.Shell.SystemCommands;

using ZalnoVel.Common;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.DataCollect;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.UI;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.BaseClass;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.BizService.APIWorks;

namespace ZalnoVel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : CustomChromeWindow
    {
        #region 成员变量
        ///<summary>
        ///发送报表的定时器，3秒后启动，启动的时候检查缓存的报表
        ///</summary>
        private System.Timers.Timer sendReportTimer;
        #endregion
        #region 成员属性
        /// <summary>
        /// Read only in MainWindow_Loaded; when true there, the connected signal is sent to
        /// BambookManager again after the shelf page is shown.
        /// </summary>
        public static bool BBQConnected { get; set; }
        #endregion
        /// <summary>
        /// 构造器
        /// </summary>
        public MainWindow()
        {
            // Set before InitializeComponent so XAML bindings use the window itself as their
            // source from the start.
            DataContext = this;
            InitializeComponent();

            // The named parts only exist after InitializeComponent, so registration must follow
            // it; later code reaches them through UIMaster by these CONTROL keys, as the config
            // handler does with the status bar.
            UIMaster.GetUIMaster().RegisterControl(CONTROL.CONTROL_CAPTIONBAR, MW_CaptionBar);
            UIMaster.GetUIMaster().RegisterControl(CONTROL.CONTROL_STATUSBAR, MW_StatusBar);
            UIMaster.GetUIMaster().RegisterControl(CONTROL.CONTROL_FRAME_MAIN, MW_FrameMain);
            UIMaster.GetUIMaster().RegisterControl(CONTROL.CONTROL_MAINWINDOW, this);
            UIMaster.GetUIMaster().SetOverLayer(Part_MainBorderTop);
            //载入书橱对象实列并且开始读取书橱中的书籍
            BambookManager.Init();

            //载入主窗口事件
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);


            // 基于Dwm下处理界面行为
            WindowChromeWorker.MainWindowProc = MainWindowProc;
        }

        /// <summary>
        /// 自定义窗口消息。目前只处理自定义最大化和还原消息。
        /// 
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr MainWindowProc(int msg, IntPtr wParam, IntPtr lParam, out bool handled)
        {
            // Only the conversion messages can change handled, through the ref call; every path
            // returns IntPtr.Zero.
            handled = false;
            switch (msg)
            {
                case Constants.WM_USER_ENTERFULLSCREEN: // 自定义最大化消息
                    PART_WindowChrome.IsFullWindow = true;
                    SystemCommands.MaximizeWindow(this);
                    break;
                case Constants.WM_USER_EXITFULLSCREEN: // 自定义还原消息
                    PART_WindowChrome.IsFullWindow = false;
                    SystemCommands.RestoreWindow(this);
                    break;
                case App.WM_SECOND_INSTANCE:         // 第二个客户端启动过来的消息，如果能定位到这里说明已经有客户端出现，那么显示windows默认警告窗口
                    GlobalUtil.BringWindowToTop(Application.Current.MainWindow);
                    break;
                case Constants.WM_USER_NEEDUPDATE: // 升级窗口
                    // The open-window flag keeps a second update window from appearing. This path
                    // passes no version info, unlike CheckUpdate, and makes the main window the
                    // owner.
                    if (!UpdateWindow.isUpdateWindowsOpen)
                    {
                        UpdateWindow uw = new UpdateWindow(null);
                        uw.Owner = Application.Current.MainWindow;
                        uw.ShowWindowAnimation(true, false);
                    }
                    break;
                case Constants.WM_USER_FORCE_LOGOUT: //登出
                    UI.StatusBar.StatusBarManager.Instance.Logout(true);
                    break;
                //加载固件
                case Constants.WM_ALL_COMPLETE:
                // These four cases share one path: the conversion manager gets the raw message,
                // and handled is passed by reference so it can mark the message as consumed.
                case Constants.WM_BOOK_COMPLETE:
                case Constants.WM_BOOK_PROGRESS:
                case Constants.WM_BOOK_START:
                    BizService.Native.SnbConvertManager.Instance.HwndSourceHook(msg, wParam, lParam, ref handled);
                    break;
            }
            // These checks sit outside the switch, so they run for every message in addition to
            // any case above.
            if (msg == (int)Constants.WM_USER_BBQCONNTED)
            {
                BambookManager.Instance.SignalBBQConnected(true);
                GlobalTrace.CommonLog.Info("Received Bambook Connected Message");
            }

            if (msg == (int)Constants.WM_USER_BBQDISCONNTED)
            {
                BambookManager.Instance.SignalBBQConnected(false);
                GlobalTrace.CommonLog.Info("Received Bambook Disconnected Message");
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// 主窗口载入事件处理方法
        /// </summary>
        /// <param name="s"></param>
        /// <param name="loade"></param>
        void MainWindow_Loaded(object s, RoutedEventArgs loade)
        {
            //通知启动器
            App.PostMsgToStart((int)Constants.WM_USER_LAUNCHER_QUIT); // 已经启动成功可以退出启动页面
            //由于token失效导致认证错误, 设定token失效超时事件。
            ApiPoolData.OnTokenTimeout = Instance_OnTokenTimeout;

            // Registers the app id, version and channel as additional parameters on the Qualarel
            // API context.
            Qualarel.Api.QualarelContext.AddAddtionalParam("c_appid", "YOUR_APP_ID");
            Qualarel.Api.QualarelContext.AddAddtionalParam("c_ver", ApiPoolData.Version);
            Qualarel.Api.QualarelContext.AddAddtionalParam("c_chn", ApiPoolData.Channel);

            // The shelf page is shown before the device signal is replayed and before any network
            // work is queued, so a page is already current when messages arrive; it logs in.
            UIMaster.GetUIMaster().GotoPage(PAGE.PAGE_LOCAL_READ, null);
            // Replays the connection if BBQConnected is already true when the window loads, after
            // the shelf page is current.
            if (BBQConnected)
            {
                GlobalTrace.CommonLog.Info("MainWindow_Loaded BBQConnected in:" + BBQConnected);
                BambookManager.Instance.SignalBBQConnected(true);
            }
            // Every successful login reported by the status bar triggers ShelfPage.OnLoginSuccess.
            UI.StatusBar.StatusBarManager.Instance.LoginSucceed += delegate { ShelfPage.OnLoginSuccess(); };
            NetworkStatus.AvailabilityChanged += NetworkStatus_AvailabilityChanged;
            // The handler is attached before the current state is read, so GlobalData starts with
            // the present availability and later changes flow through
            // NetworkStatus_AvailabilityChanged.
            GlobalData.NetworkConnected = NetworkStatus.IsAvailable;

            //程序启动一段时间后检查更新
            System.Timers.Timer checkUpdateTimer = new System.Timers.Timer(10000);
            // Fires once, 10000 ms after load. Elapsed runs on a thread-pool thread, which is why
            // CheckUpdate opens its window through UIDispatcher.
            checkUpdateTimer.AutoReset = false;
            checkUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(CheckUpdate);
            checkUpdateTimer.Enabled = true;

            //截获tab按键
            this.PreviewKeyDown += new KeyEventHandler(OnKeyDownHandler);

            ThreadPoolUtils.AddToCommon(new ClientInfoUpload());

            // Puts keyboard focus in the main frame; keys still pass through the window's
            // PreviewKeyDown handler first.
            MW_FrameMain.Focus();
            //创建发送报表的定时器，3秒后启动，启动的时候检查缓存的报表
            this.sendReportTimer = new System.Timers.Timer(3000);
            // One-shot, 3000 ms after load. The handler runs on a timer thread and calls its four
            // steps in order: mail the crash report, queue crash stats, upload offline SDK data,
            // queue the service check.
            this.sendReportTimer.AutoReset = false;
            this.sendReportTimer.Elapsed += (sender, e) =>
            {
                //发送崩溃报表中的错误解析
                CrashReport.SendCrashReportViaSMTP();

                //发送崩溃统计报表
                SendCrashStat();

                //发送数据收集SDK中积累事件数据
                DataCollectSDK.Instance.UploadOfflineData();

                //serviceChecker
                ThreadPoolUtils.AddToCommon(new ServiceChecker());
            };
            this.sendReportTimer.Enabled = true;
            //初始化adapter库
            BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
            {
                // The adapter library is set up on BookShelfManager's own pool, not the common
                // pool used by the other startup work.
                BambookAdapterUtil.Init();
            }));

            //升级管理包
            ThreadPoolUtils.AddToCommon(new UpgradeBBMgrPkg());

            //获取配置
            GetConfig getConfig = new GetConfig();
            // The config is applied only if the work ends Done and the result is a Config.
            // SigninTipOn falls back to false when SignInTip is null, and the config is then sent
            // to the status bar to set up its pop-up windows.
            getConfig.Ended += delegate(object sender, WorkEventArgs e)
            {
                BizModel.Entity.Config config = e.Result as BizModel.Entity.Config;

                if (e.Status == WorkStatus.Done && config != null)
                {
                    ApiPoolData.Instance.CouponTipOn = config.BaiduCouponTipOn;
                    ApiPoolData.Instance.SigninTipOn = config.SignInTip != null ? config.SignInTip.On : false;

                    ControlMsg controlMsg = new ControlMsg();
                    controlMsg.MessageType = CONTROL_MESSAGE_TYPE.CM_INIT_POPWINDS;
                    controlMsg.MessageData = config;
                    UIMaster.GetUIMaster().SendMessageToControl(CONTROL.CONTROL_STATUSBAR, controlMsg);
                }
            };
            // Queued only after Ended is subscribed, so the completion cannot be missed.
            ThreadPoolUtils.AddToCommon(getConfig);

            GlobalUtil.BringWindowToTop(Application.Current.MainWindow);
        }

        /// <summary>
        /// 发送崩溃统计报表
        /// </summary>
        private static void SendCrashStat()
        {
            // Does nothing without a crash log. Otherwise the read, report and delete run on the
            // common pool. The file is deleted only if reporting returns without throwing, and any
            // exception is swallowed, so a failed report leaves the log for the next startup's
            // check.
            if (File.Exists(GlobalData.CrashLogPath))
            {
                DelegateWork work = new DelegateWork(new Action(() =>
                {
                    try
                    {
                        // Default users report an empty id instead of their SDID.
                        DataCollectSDK.Instance.ReportAppCrash(ApiPoolData.Instance.IsDefaultUser ? "" : ApiPoolData.Instance.SDID, File.ReadAllText(GlobalData.CrashLogPath));
                        File.Delete(GlobalData.CrashLogPath);
                    }
                    catch (Exception)
                    {
                    }
                }));
                ThreadPoolUtils.AddToCommon(work);
            }
        }

        /// <summary>
        /// 捕获键盘事件，转入当前显示页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            //截获的键盘事件
            if (e.Key == Key.BrowserBack
                || e.Key == Key.BrowserForward
                || e.Key == Key.BrowserHome
                || e.Key == Key.BrowserRefresh)
            {
                // Browser navigation keys are marked handled and stop here, so neither the frame
                // nor the current page acts on them.
                e.Handled = true;
                return;
            }
            // Every other key is forwarded to the current page as PM_HANDLE_KEY with a list
            // holding sender then e, in that order; the page can set e.Handled itself.
            PAGE curPageEnum = UIMaster.GetUIMaster().GetCurrentPageEnum();
            List<object> objParas = new List<object>();
            objParas.Add(sender);
            objParas.Add(e);

            PageMsg msg = new PageMsg(PAGE_MESSAGE_TYPE.PM_HANDLE_KEY, objParas);
            UIMaster.GetUIMaster().SendMessageToPage(curPageEnum, msg);
        }

        /// <summary>
        /// 检查版本升级
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void CheckUpdate(object source, System.Timers.ElapsedEventArgs e)
        {
            GetClientVersionInfo work = new GetClientVersionInfo();
            work.Ended += delegate(object o, WorkEventArgs arg)
            {
                if (arg.Result != null)
                {
                    GetClientVersionInfoResult versionInfo = arg.Result as GetClientVersionInfoResult;
                    // A prompt appears only when a result exists and reports a new version;
                    // Invoke_Syn runs the window code on the UI thread.
                    if (versionInfo.isHasNewVersion)
                    {
                        UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                        {
                            if (!UpdateWindow.isUpdateWindowsOpen)
                            {
                                // Unlike the message path, this window gets the fetched version
                                // info and no Owner.
                                UpdateWindow uw = new UpdateWindow(versionInfo);
                                uw.ShowWindowAnimation(true, false);
                            }
                        }));
                    }
                }
            };
            // Highest priority puts this check ahead of other queued common-pool work.
            work.Priority = Amib.Threading.WorkItemPriority.Highest;
            ThreadPoolUtils.AddToCommon(work);
        }

        /// <summary>
        /// Token失效，重新login
        /// </summary>
        private void Instance_OnTokenTimeout(object sender, EventArgs e)
        {
            // Both branches call Execute synchronously on the thread raising the timeout.
            // Default-login users get a DeviceLogin with empty credentials and everyone else an
            // AutoLogin. On failure the current token is passed back to SetToken with 600, so the
            // client keeps the old token rather than clearing it.
            if (GlobalData.LoginMethed == LOGIN_METHED.DEFAULT)
            {
                GlobalTrace.CommonLog.Info("默认用户Token过期，重新获取token。");
                DeviceLogin deviceLogin = new DeviceLogin("", "");
                if (deviceLogin.Execute() == false)
                {
                    ApiPoolData.Instance.SetToken(ApiPoolData.Instance.Token, 600L);
                }
            }
            else
            {
                GlobalTrace.CommonLog.Info(ApiPoolData.Instance.SDID + "token过期，重新获取token。");

                AutoLogin auto = new AutoLogin();
                if (auto.Execute() == false)
                {
                    ApiPoolData.Instance.SetToken(ApiPoolData.Instance.Token, 600L);
                }
            }
        }
        /// <summary>
        /// 在线状态切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkStatus_AvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
            GlobalData.NetworkConnected = e.IsAvailable;
            // Going online triggers an automatic login only when no login method is set. Going
            // offline only updates the flag and does not log out.
            if (GlobalData.LoginMethed == LOGIN_METHED.NO && GlobalData.NetworkConnected)
            {
                UI.StatusBar.StatusBarManager.Instance.AutoLogin();
            }
        }
    }
}
