using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.DataStruct;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Tracks the USB e-reader: probes it through BambookAdapterUtil, keeps the connected state,
    /// updates the caption and status bars, and drives the BambookPage's browser.
    /// </summary>
    public class BambookManager
    {
        /// <summary>
        /// Time between two probes of the device, in milliseconds.
        /// </summary>
        private const int PollInterval = Constants.STATUS_PERIOD;

        /// <summary>
        /// A probe of a device shown as connected that has not come back after this long is
        /// stopped, so a silent device counts as gone.
        /// </summary>
        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(10);

        private static readonly BambookManager instance = new BambookManager();

        private readonly Dictionary<BambookPageComponent, object> components = new Dictionary<BambookPageComponent, object>();
        private readonly object pollSync = new object();
        private System.Timers.Timer pollTimer;

        /// <summary>
        /// True while a probe runs. It starts true for the probe BambookAdapterUtil.Init starts.
        /// </summary>
        private volatile bool checking = true;
        private DateTime checkStarted = DateTime.Now;

        public static BambookManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Whether the device answers; changed only by SignalBBQConnected.
        /// </summary>
        public static bool IsConnnected { get; private set; }

        /// <summary>
        /// Whether the page shows the device manager for the connected device.
        /// </summary>
        public bool DeviceMgrConnected { get; set; }

        /// <summary>
        /// Set when the last probe found the device's adapter but the device did not answer; the
        /// page clears it when it shows or hides its timeout panel.
        /// </summary>
        public bool IsTimeout { get; set; }

        /// <summary>
        /// The page the BambookPage's browser shows.
        /// </summary>
        public CurrentWebPage CurrentWebPage { get; private set; }

        private BambookManager()
        {
            CurrentWebPage = CurrentWebPage.None;
        }

        /// <summary>
        /// Listens for probe results and starts polling; the first probe is started by
        /// BambookAdapterUtil.Init.
        /// </summary>
        public static void Init()
        {
            lock (instance.pollSync)
            {
                if (instance.pollTimer != null)
                {
                    return;
                }
                BambookAdapterUtil.OnCheckEnded += instance.BambookAdapterUtil_OnCheckEnded;
                instance.checkStarted = DateTime.Now;
                instance.pollTimer = new System.Timers.Timer(PollInterval);
                instance.pollTimer.Elapsed += instance.PollTimer_Elapsed;
                instance.pollTimer.Start();
            }
        }

        public void RegisterComponent(BambookPageComponent key, object component)
        {
            components[key] = component;
        }

        public void UnRegisterComponent(BambookPageComponent key)
        {
            components.Remove(key);
        }

        private object GetComponent(BambookPageComponent key)
        {
            object component;
            components.TryGetValue(key, out component);
            return component;
        }

        /// <summary>
        /// Applies a connect or disconnect of the device (the main window calls it on
        /// WM_USER_BBQCONNTED / WM_USER_BBQDISCONNTED, which the polling posts).
        /// </summary>
        public void SignalBBQConnected(bool connected)
        {
            UIDispatcher.Invoke_Asyn(() =>
            {
                if (IsConnnected == connected)
                {
                    return;
                }
                IsConnnected = connected;
                StatusBar.StatusBarManager.Instance.SetBBConnectedStatus(connected);

                BambookPage page = GetComponent(BambookPageComponent.PAGE) as BambookPage;
                bool pageShown = page != null && UIMaster.GetUIMaster().GetCurrentPageEnum() == PAGE.BAMBOOK_PAGE;
                if (connected)
                {
                    SendVisibilityMessageToControl(CONTROL.CAPTIONBAR, true, "Button_Bambook");
                    if (pageShown && !DeviceMgrConnected)
                    {
                        page.ShowBambookWebPage();
                    }
                }
                else
                {
                    // The manager page talks to the device, so it is unloaded once the device is gone.
                    DeviceMgrConnected = false;
                    NavigateToPage(CurrentWebPage.None);
                    if (pageShown)
                    {
                        // Shows the connecting indicator and restarts the page's timeout.
                        page.OnNavigateToOverride(this, null);
                    }
                }
            });
        }

        /// <summary>
        /// Shows (CAPTIONBAR_SHOW_CONTROL) or hides (CAPTIONBAR_HIDE_CONTROL) the named part of a
        /// control.
        /// </summary>
        public void SendVisibilityMessageToControl(CONTROL control, bool visible, string controlName)
        {
            CONTROL_MESSAGE_TYPE type = visible ? CONTROL_MESSAGE_TYPE.CAPTIONBAR_SHOW_CONTROL : CONTROL_MESSAGE_TYPE.CAPTIONBAR_HIDE_CONTROL;
            UIMaster.GetUIMaster().SendMessageToControl(control, new ControlMsg(type, controlName));
        }

        /// <summary>
        /// Shows the device manager: the web copy when the network is up, else the local package.
        /// </summary>
        public void NavigateToBB()
        {
            NavigateToPage(GlobalData.NetworkConnected ? CurrentWebPage.WebMgr : CurrentWebPage.LocalMgr);
        }

        /// <summary>
        /// Navigates the registered browser to page; the status pages show a blank document.
        /// Runs on the UI thread and returns when the navigation has started.
        /// </summary>
        public void NavigateToPage(CurrentWebPage page)
        {
            UIDispatcher.Invoke_Syn(() =>
            {
                WebBrowser browser = GetComponent(BambookPageComponent.BROWSER) as WebBrowser;
                if (browser == null)
                {
                    return;
                }
                CurrentWebPage = page;
                try
                {
                    switch (page)
                    {
                        case CurrentWebPage.WebMgr:
                            browser.Navigate(new Uri(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.URL_BUILD_BB_MGR)));
                            break;
                        case CurrentWebPage.LocalMgr:
                            browser.Navigate(new Uri(Path.Combine(GlobalData.BBMgrPath, "index.html")));
                            break;
                        default:
                            browser.Navigate(new Uri("about:blank"));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    GlobalTrace.CommonLog.Error("BambookManager.NavigateToPage " + page, ex);
                }
            });
        }

        /// <summary>
        /// Records the manager page the browser loaded, including the local copy the page falls
        /// back to by itself.
        /// </summary>
        public void OnWebPageLoaded(Uri uri)
        {
            if (uri == null)
            {
                return;
            }
            if (uri.IsFile)
            {
                CurrentWebPage = CurrentWebPage.LocalMgr;
            }
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                CurrentWebPage = CurrentWebPage.WebMgr;
            }
        }

        /// <summary>
        /// Starts a probe when none runs; stops one that hangs while the device is shown as
        /// connected.
        /// </summary>
        private void PollTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick that comes while an earlier one still waits is skipped.
            if (!Monitor.TryEnter(pollSync))
            {
                return;
            }
            try
            {
                if (!checking)
                {
                    checking = true;
                    checkStarted = DateTime.Now;
                    BambookAdapterUtil.CheckNetworkAdapterAsync();
                }
                else if (IsConnnected && DateTime.Now - checkStarted > ProbeTimeout)
                {
                    // Blocks until the probe ends; it then reports the device as not reached.
                    BambookAdapterUtil.Stop();
                }
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Error("BambookManager poll failed", ex);
            }
            finally
            {
                Monitor.Exit(pollSync);
            }
        }

        /// <summary>
        /// Runs on the probe thread. A change of state is posted to the main window as
        /// WM_USER_BBQCONNTED / WM_USER_BBQDISCONNTED.
        /// </summary>
        private void BambookAdapterUtil_OnCheckEnded(object sender, EventArgs e)
        {
            CheckBB3Result result = e as CheckBB3Result;
            bool reached = result != null && result.Success && result.IsConnected && result.IsBB3;
            IsTimeout = result != null && result.IsConnected && !result.IsBB3;
            checking = false;
            if (reached != IsConnnected)
            {
                int msg = (int)(reached ? Constants.WM_USER_BBQCONNTED : Constants.WM_USER_BBQDISCONNTED);
                // Asynchronous: the UI thread may be waiting for this probe thread to end.
                UIDispatcher.Invoke_Asyn(() => UIUtil.PostMsgToMainWindow(msg, 0, 0));
            }
        }
    }
}
