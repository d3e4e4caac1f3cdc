/*
 * Hosts the Bambook device-manager web page in a WebBrowser and shows either a connecting popup, a
 * 20-second timeout popup or the page itself. The constructor registers the page and browser with
 * BambookManager and wires browser navigation, package upgrade and timer events; OnDestroy unwires
 * them and detaches the COM sinks. After each load the page silences script errors and, once,
 * advises COM sinks for navigation errors and new windows. Error pages and NavigateError fall back
 * to the local copy of the package's index.html. Links that would open a new window are handed to
 * the system only when they are http or https.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using ZalnoVel.Common.Datas;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.UI.Common;

namespace ZalnoVel.UI
{
    //Bambook UI
    public partial class BambookPage : CommonLayoutPage
    {
        System.Guid SID_SWebBrowserApp = new System.Guid("0002DF05-0000-0000-C000-000000000046"); //用于获取IWebBrowser2类型

        /// <summary>
        /// Arguments for CoInternetSetFeatureEnabled in the constructor: passing false turns the
        /// local-machine lockdown feature off for the whole process, which covers the local package
        /// page loaded by NavigateToLocalPkg.
        /// </summary>
        private const int FEATURE_LOCALMACHINE_LOCKDOWN = 8;
        private const int SET_FEATURE_ON_PROCESS = 2;

        #region init

        //联网显示
        System.Timers.Timer connectingTimeoutTimer;

        public BambookPage()
            : base(PAGE.BAMBOOK_PAGE, false)
        {
            InitializeComponent();

            BambookManager.Instance.RegisterComponent(BambookPageComponent.PAGE, this);
            BambookManager.Instance.RegisterComponent(BambookPageComponent.BROWSER, BrowBBMgr);
            BrowserUtls.CoInternetSetFeatureEnabled(FEATURE_LOCALMACHINE_LOCKDOWN, SET_FEATURE_ON_PROCESS, false);

            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why its handler
            // switches to the UI dispatcher; the timer is only ever started as a one-shot
            // countdown of 20 * 1000 ms = 20 s.
            connectingTimeoutTimer = new System.Timers.Timer(20 * 1000);
            connectingTimeoutTimer.Elapsed += connectingTimeoutTimer_Elapsed;

            BrowBBMgr.Navigating += BrowBBMgr_Navigating;
            BrowBBMgr.Navigated += BrowBBMgr_Navigated;
            BrowBBMgr.LoadCompleted += BrowBBMgr_LoadCompleted;


            //监听BB管理包更新事件:ActiveX KO时，先卸载wbBBMgr，加载旧包，再解压缩新包，在加载新包
            UpgradeBBMgrPkg.BeforeZip += UpgradeBBMgrPkg_BeforeZip;
            UpgradeBBMgrPkg.OnZipEnd += UpgradeBBMgrPkg_OnZipEnd;

            // Paired with HttpStreamingDelegate.UnInit in OnDestroy.
            HttpStreamingDelegate.Init(BrowBBMgr);
        }

        /// <summary>
        /// Event sinks advised on the browser's connection points, with their cookies; null while
        /// not attached.
        /// </summary>
        private WebBrowserEvents2Sink wbEvents2;
        private WebBrowserEventsSink wbEvents;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint wbEvents2Point;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint wbEventsPoint;
        /// <summary>
        /// Cookies from Advise; Unadvise on the matching connection point needs the same cookie.
        /// </summary>
        private int wbEvents2Cookie;
        private int wbEventsCookie;

        /// <summary>
        /// Fires on every load; AttachComEvent runs each time but advises only while no connection
        /// point is held.
        /// </summary>
        void BrowBBMgr_LoadCompleted(object sender, NavigationEventArgs e)
        {
            BambookManager.Instance.OnWebPageLoaded(e.Uri);
            SuppressScriptErrors(BrowBBMgr, true);
            AttachComEvent();
        }

        /// <summary>
        /// Hooks the browser's NavigateError and NewWindow events once a document exists; the
        /// IWebBrowser2 is reached through the document's IServiceProvider.
        /// </summary>
        private void AttachComEvent()
        {
            // An existing connection point means the sinks are already advised, so later loads do
            // not add duplicates.
            if (wbEvents2Point != null || wbEventsPoint != null)
            {
                return;
            }
            // Before a document exists the cast gives null and the method returns; the next
            // LoadCompleted tries again.
            IServiceProvider provider = BrowBBMgr.Document as IServiceProvider;
            if (provider == null)
            {
                return;
            }
            try
            {
                Guid iid = NativeConstant.IID_IWebBrowser2;
                object webBrowser2 = provider.QueryService(ref SID_SWebBrowserApp, ref iid);

                wbEvents2 = new WebBrowserEvents2Sink();
                wbEvents2.NavigateErrorEvent += wbEvents2_NavigateError;
                wbEvents2.NewWindow2Event += wbEvents2_NewWindow2;
                // Advise returns the connection point and fills the cookie that DeAttachComEvent
                // passes back to Unadvise.
                wbEvents2Point = BrowserUtls.Advise(webBrowser2, typeof(DWebBrowserEvents2).GUID, wbEvents2, out wbEvents2Cookie);

                wbEvents = new WebBrowserEventsSink();
                wbEvents.NewWindowEvent += wbEvents_NewWindow;
                wbEventsPoint = BrowserUtls.Advise(webBrowser2, typeof(DWebBrowserEvents).GUID, wbEvents, out wbEventsCookie);
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Info("error occurred in BambookPage.AttachComEvent", ex);
            }
        }

        /// <summary>
        /// Unadvises the sinks AttachComEvent set up.
        /// </summary>
        private void DeAttachComEvent()
        {
            try
            {
                if (wbEvents2Point != null)
                {
                    wbEvents2Point.Unadvise(wbEvents2Cookie);
                }
                if (wbEventsPoint != null)
                {
                    wbEventsPoint.Unadvise(wbEventsCookie);
                }
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Info("error occurred in BambookPage.DeAttachComEvent", ex);
            }
            // The fields are cleared even when Unadvise throws, so a later AttachComEvent starts
            // from scratch.
            wbEvents2Point = null;
            wbEventsPoint = null;
            wbEvents2 = null;
            wbEvents = null;
        }

        /// <summary>
        /// Any navigation error sends the browser to the local package, whatever the URL, frame or
        /// status code; Cancel is left unchanged.
        /// </summary>
        void wbEvents2_NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
        {
            GlobalTrace.CommonLog.Info("NavigateError,Turn to local backup");
            NavigateToLocalPkg();
        }

        void wbEvents2_NewWindow2(ref object ppDisp, ref bool Cancel)
        {
        }

        void wbEvents_NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
        {
            // Set before any check, so the browser opens no window of its own even when the URL is
            // rejected or Process.Start throws.
            Processed = true;
            try
            {
                Uri target;
                // Only absolute http or https URLs pass; a relative URL, or one with another
                // scheme such as file or mailto, is logged and dropped.
                if (!Uri.TryCreate(URL, UriKind.Absolute, out target)
                    || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
                {
                    GlobalTrace.CommonLog.Info("BambookPage.wbEvents_NewWindow ignored non-web url: " + URL);
                    return;
                }
                // Hands the URL to the shell, which opens it in the default browser.
                System.Diagnostics.Process.Start(target.AbsoluteUri);
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Info("error occurred in BambookPage.wbEvents_NewWindow", ex);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public override void OnDestroy()
        {
            // Undoes the constructor's registrations and hooks; the status bar hidden in
            // OnNavigateToOverride is shown again at the end.
            base.OnDestroy();
            BambookManager.Instance.UnRegisterComponent(BambookPageComponent.PAGE);
            BambookManager.Instance.UnRegisterComponent(BambookPageComponent.BROWSER);
            // Cleared so that the next visit to the page goes through the connecting flow again.
            BambookManager.Instance.DeviceMgrConnected = false;

            HttpStreamingDelegate.UnInit();

            // Unregister for juicy win events.
            DeAttachComEvent();

            BrowBBMgr.Navigating -= BrowBBMgr_Navigating;
            BrowBBMgr.Navigated -= BrowBBMgr_Navigated;
            BrowBBMgr.LoadCompleted -= BrowBBMgr_LoadCompleted;
            // The browser is disposed before RemoveSinkRefrence runs; that method only compares
            // references and makes no calls on the browser.
            BrowBBMgr.Dispose();
            RemoveSinkRefrence(Application.Current.MainWindow, BrowBBMgr);

            connectingTimeoutTimer.Enabled = false;
            connectingTimeoutTimer.Elapsed -= connectingTimeoutTimer_Elapsed;

            UpgradeBBMgrPkg.BeforeZip -= UpgradeBBMgrPkg_BeforeZip;
            UpgradeBBMgrPkg.OnZipEnd -= UpgradeBBMgrPkg_OnZipEnd;

            var msg = new ControlMsg(CONTROL_MESSAGE_TYPE.STATUSBAR_SHOW, null);
            UIMaster.GetUIMaster().SendMessageToControl(CONTROL.STATUSBAR, msg);
        }

        /// <summary>
        /// Reaches into private WPF fields of the window (_swh, then _sourceWindow, then
        /// _keyboardInputSinkChildren) and removes each keyboard-input-sink entry whose _sink is
        /// this browser, dropping the window's reference to it. A missing field leads to a call on
        /// null that throws. Every exception is swallowed, and the list is left as it stands.
        /// </summary>
        private void RemoveSinkRefrence(Window window, WebBrowser browser)
        {
            if (window == null || browser == null)
            {
                return;
            }

            try
            {
                //clear the reference to browser object for window object
                FieldInfo wndInfo = typeof(Window).GetField("_swh", BindingFlags.NonPublic | BindingFlags.Instance);
                var wndService = wndInfo.GetValue(window);
                var sourceInfo = wndService.GetType().GetField("_sourceWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wndService);
                var sinkInfo = sourceInfo.GetType().GetField("_keyboardInputSinkChildren", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sourceInfo);
                var list = sinkInfo as IList;
                lock (list)
                {
                    // Iterates backwards so that removing an item does not shift an index not yet
                    // visited.
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        var item = list[i];
                        var browSink = item.GetType().GetField("_sink", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (object.ReferenceEquals(browSink.GetValue(item), browser))
                        {
                            list.Remove(item);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region 网页和客户端通讯
        //接收消息（来自PageManager）
        public override void OnReceiveMessage(PageMsg message)
        {
            // Only ON_PRE_KEY_DOWN_HANDLER is handled. Its data must be a List<Object> holding the
            // sender at index 0 and the KeyEventArgs at index 1, which are forwarded to
            // OnPreviewKeyDown. Other message types are ignored.
            switch (message.MessageType)
            {
                case PAGE_MESSAGE_TYPE.ON_PRE_KEY_DOWN_HANDLER:
                    List<Object> par = message.MessageData as List<Object>;
                    object sender = par[0];
                    KeyEventArgs e = par[1] as KeyEventArgs;
                    OnPreviewKeyDown(sender, e);
                    break;
            }
        }

        //navigated 效果比 navigate 好，因为有些情况下不引发navigated事件
        void BrowBBMgr_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            WebBrowser web = sender as WebBrowser;
            if (web != null)
            {
                mshtml.HTMLDocumentClass doc = web.Document as mshtml.HTMLDocumentClass;
                if (doc != null)
                {
                    // A document URL containing ieframe.dll is the browser's built-in error page,
                    // so the page is replaced with the local package.
                    if (doc.url.Contains("ieframe.dll"))
                    {
                        NavigateToLocalPkg();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the Upgrading page while the new package is unpacked, but only when this page is
        /// the current one.
        /// </summary>
        void UpgradeBBMgrPkg_BeforeZip(object sender, EventArgs e)
        {
            if (UIMaster.GetUIMaster().GetCurrentPageEnum() == PAGE.BAMBOOK_PAGE)
            {
                BambookManager.Instance.NavigateToPage(CurrentWebPage.Upgrading);
            }
        }

        void UpgradeBBMgrPkg_OnZipEnd(object sender, BoolEventArgs e)
        {
            GlobalTrace.CommonLog.Info("Bambook管理包解压缩完毕," + "CurrentWebPage:" + BambookManager.Instance.CurrentWebPage);

            // After unpacking, any web page other than LocalMgr or WebMgr is replaced by WebMgr;
            // for example, Upgrading becomes WebMgr. A manager page that is already showing is
            // left as it is.
            if (BambookManager.Instance.CurrentWebPage != CurrentWebPage.LocalMgr && BambookManager.Instance.CurrentWebPage != CurrentWebPage.WebMgr)
            {
                BambookManager.Instance.NavigateToPage(CurrentWebPage.WebMgr);
            }
        }
        #endregion

        #region 联网交互

        void BrowBBMgr_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            GlobalTrace.CommonLog.Debug("BrowBBMgr_Navigating");

            // Checked before navigation as well as in BrowBBMgr_Navigated, so an error page is
            // caught by whichever of the two events fires.
            if (e.Uri.AbsoluteUri.Contains("ieframe.dll"))
            {
                NavigateToLocalPkg();
            }
        }

        private void NavigateToLocalPkg()
        {
            //关闭缓存
            BrowserUtls.InternetSetOption(IntPtr.Zero, NativeConstant.INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
            // Path.Combine adds the separator, and new Uri turns the absolute path into a file
            // URI.
            Uri uri = new Uri(Path.Combine(GlobalData.BBMgrPath,
                "index.html"));
            BrowBBMgr.Navigate(uri);
        }

        /// <summary>
        /// 接收页面传来的参数（服务器地址和wifi的名称）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="parameters"></param>
        public override void OnNavigateToOverride(object sender, object parameters)
        {
            // The status bar is hidden even when the early return below is taken.
            var msg = new ControlMsg(CONTROL_MESSAGE_TYPE.STATUSBAR_HIDE, null);
            UIMaster.GetUIMaster().SendMessageToControl(CONTROL.STATUSBAR, msg);

            if (BambookManager.Instance.DeviceMgrConnected)
            {
                //已经成功连接，不用显示连网界面
                return;
            }
            ShowConnectingPop(true);

            if (BambookManager.IsConnnected)
            {
                if (!BambookManager.Instance.DeviceMgrConnected)
                {
                    ShowBambookWebPage();
                } 
            }
            else
            {
                // Stop followed by Start restarts the one-shot 20 s countdown from zero, so a
                // repeated visit does not inherit time that has already elapsed.
                connectingTimeoutTimer.Stop();
                connectingTimeoutTimer.Enabled = true;
                connectingTimeoutTimer.AutoReset = false;
                connectingTimeoutTimer.Start();

                BambookManager.Instance.DeviceMgrConnected = false;

                ShowConnectingPop(true);
            }
        }

        public void ShowBambookWebPage()
        {
            // Set before the caption bar is notified, so the Button_Bambook visibility message
            // carries true; the method then navigates and reveals the browser.
            BambookManager.Instance.DeviceMgrConnected = true;
            BambookManager.Instance.SendVisibilityMessageToControl(CONTROL.CAPTIONBAR, BambookManager.Instance.DeviceMgrConnected, "Button_Bambook");

            //跳转至主页面
            BambookManager.Instance.NavigateToBB();
            ShowConnectingPop(false);
        }

        #endregion

        #region 显示UI

        /// <summary>
        /// 超时提示
        /// </summary>
        void connectingTimeoutTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // By the time the timer fires, the user may have left the page or the connection may
            // have come in; in either case nothing changes.
            if ((UIMaster.GetUIMaster().GetCurrentPageEnum() == PAGE.BAMBOOK_PAGE) && (!BambookManager.Instance.DeviceMgrConnected))
            {
                UIDispatcher.Invoke_Syn(new System.Threading.ThreadStart(delegate
                {
                    ShowConnectingPop(false);
                    // ShowConnectingPop(false) makes the browser visible, so it is collapsed again
                    // before the timeout popup appears.
                    BrowBBMgr.Visibility = System.Windows.Visibility.Collapsed;
                    ShowTimeoutPop(true);
                })); 
            }
        }

        private void ShowMessage(string msg, string title = "")
        {
            // Queued asynchronously on this page's dispatcher, so the caller returns before the
            // dialog shows; the dialog is modal once it appears.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                CommonMessageDialog w = new CommonMessageDialog();
                w.Owner = Application.Current.MainWindow;
                w.SetMessageContent(msg, title);
                w.ShowWindowAnimation(true, false);
            });
        }

        /// <summary>
        ///  隐藏联网的页面
        /// </summary>
        /// <param name="show"></param>
        public void ShowConnectingPop(bool show)
        {
            // The browser and the connecting popup are never visible together, and the GIF plays
            // only while the popup is visible. Each call also hides the timeout popup.
            BrowBBMgr.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            PART_ConnectingPop.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            PART_AnimateGifImage.IsEnabled = PART_AnimateGifImage.IsPlayAnimation = show;
            ShowTimeoutPop(false);
        }

        public void ShowTimeoutPop(bool show)
        {
            PART_TimeoutPop.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            // IsTimeout is reset to false whether the popup is shown or hidden.
            BambookManager.Instance.IsTimeout = false;
        }

        //取消连接，返回主页面
        private void BtnCancelConnect_Clicked(object sender, RoutedEventArgs e)
        {
            UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, null);
        }

        private void BuyLinkClicked(object sender, RoutedEventArgs e)
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.GET_BAMBOOK, null));
        }

        private void BtnRetry_Clicked(object sender, RoutedEventArgs e)
        {
            // Stops any running countdown before checking again; if still not connected, the
            // one-shot 20 s countdown restarts and the connecting popup returns.
            connectingTimeoutTimer.Stop();
            BambookAdapterUtil.CheckNetworkAdapterAsync();
            if (BambookManager.IsConnnected)
            {
                ShowBambookWebPage();
            }
            else
            {
                BambookManager.Instance.DeviceMgrConnected = false;

                connectingTimeoutTimer.Enabled = true;
                connectingTimeoutTimer.AutoReset = false;
                connectingTimeoutTimer.Start();

                ShowConnectingPop(true);
            }
        }

        #endregion

        /// <summary>
        /// 屏蔽低版本浏览器的脚本错误
        /// </summary>
        /// <param name="brow"></param>
        /// <param name="hide"></param>
        private void SuppressScriptErrors(WebBrowser brow, bool hide)
        {
            // Reads the WebBrowser's private ActiveX field by reflection; if the field does not
            // exist, nothing happens.
            FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi == null)
            {
                return;
            }
            object obj = fi.GetValue(brow);
            // Null means the ActiveX control has not been created yet, so the same call is
            // repeated from the browser's Loaded event.
            if (obj == null)
            {
                brow.Loaded += delegate
                {
                    SuppressScriptErrors(brow, hide);
                };
                return;
            }
            // Sets the IWebBrowser2 Silent property by late binding; true suppresses the browser's
            // dialog boxes, script error prompts included.
            obj.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, obj, new object[] { hide });
        }
    }
}
