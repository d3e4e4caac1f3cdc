/*
 * The window's caption bar, holding navigation buttons, window buttons, a settings menu and a
 * mobile-app drop-down. Its DataContext is a CaptionBarViewModel. Other parts of the UI drive it
 * by sending ControlMsg values to OnReveiveMessage, which shows, hides or checks buttons by name,
 * or hides the whole bar. Shelf and Bambook navigation goes through UIMaster, while the Zalnovel
 * and app buttons open URLs built by ApiPoolData in the default browser. After Zalnovel is opened
 * or the app drop-down closes, the checked button is reset to match the page that UIMaster reports
 * as current.
 */
using System;
using System.Windows;
using ZalnoVel.UI.UIManagement.Interface;
using static ZalnoVel.Common.Utils.GlobalTrace;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.Common.Datas;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.DataCollect;
using ZalnoVel.UI.Common;
using System.Windows.Controls;
using ZalnoVel.BizModel.DataModel;
using System.Collections.Generic;
using ZalnoVel.BizService.APIWorks.Common;

namespace ZalnoVel.UI
{
    public partial class CaptionBar : UserControl, IControlReceiveMessage
    {
        /// <summary>
        /// Created once per control and assigned as DataContext in the constructor; assigning a new
        /// object to this field later would not change the DataContext.
        /// </summary>
        public CaptionBarViewModel ViewModel = new CaptionBarViewModel();

        public CaptionBar()
        {
            InitializeComponent();
            DataContext = ViewModel;
        }

        public void OnReveiveMessage(ControlMsg message)
        {
            // Message types not listed here are ignored, and so is CAPTIONBAR_GOTO_ZALNOVEL.
            switch (message.MessageType)
            {
                case CONTROL_MESSAGE_TYPE.CAPTIONBAR_SHOW_CONTROL:
                    ShowControl(message.MessageData as string);
                    break;
                case CONTROL_MESSAGE_TYPE.CAPTIONBAR_HIDE_CONTROL:
                    HideControl(message.MessageData as string);
                    break;
                case CONTROL_MESSAGE_TYPE.CAPTIONBAE_HIDE:
                    this.Visibility = Visibility.Collapsed;
                    break;
                case CONTROL_MESSAGE_TYPE.CAPTIONBAR_SHOW:
                    this.Visibility = Visibility.Visible;
                    break;
                case CONTROL_MESSAGE_TYPE.CAPTIONBAR_IS_CHECKED:
                    // MessageData must be a List<object> with the button name at index 0 and a
                    // boxed bool at index 1; for example { "Button_Shelf", true } checks the shelf
                    // button.
                    List<object> data =  message.MessageData as List<object> ;

                    CheckButton(data[0] as string, (bool)data[1]);

                    break;
                case CONTROL_MESSAGE_TYPE.CAPTIONBAR_GOTO_ZALNOVEL:
                    break;
                default:
                    break;
            }
        }

        private void Button_Shelf_Click(object sender, RoutedEventArgs e)
        {
            UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE);
        }

        private void Button_Zalnovel_Click(object sender, RoutedEventArgs e)
        {
            // Zalnovel opens in the browser rather than as a page, so the checked state is moved
            // back to the button of the page actually shown.
            GotoZalnovel();
            CheckCurrentPageButton();
        }

        private void Button_MoblieApp_Click(object sender, RoutedEventArgs e)
        {
            ShowAppDropdown(true);
        }

        private void BtnBB_Click(object sender, RoutedEventArgs e)
        {
            GotoAppPageBB();
        }

        private void BtnAndroid_Click(object sender, RoutedEventArgs e)
        {
            GotoAppPageAndroid();
        }

        private void BtnIOS_Click(object sender, RoutedEventArgs e)
        {
            GotoAppPageIOS();
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            GotoAppPageMore();
        }

        private void Button_Bambook_Click(object sender, RoutedEventArgs e)
        {
            UIMaster.GetUIMaster().GotoPage(PAGE.BAMBOOK_PAGE);
        }

        private void Button_Minimize_Click(object sender, RoutedEventArgs e)
        {
                Microsoft.Windows.Shell.SystemCommands.MinimizeWindow(Window.GetWindow(this));
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not only the window that holds this bar.
            Application.Current.Shutdown();
        }



        private void Button_Setting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the settings menu, whose items are handled by the PART_Set_*_Click methods
            // below.
            PART_SetMenu.IsOpen = true;
        }

        private void PART_Set_Zalnovel_Click(object sender, RoutedEventArgs e)
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.ZALNOVEL, string.Empty));
            // Sends the same report as GotoZalnovel, with the same SDID and the value 1.
            DataCollectSDK.Instance.ReportZalnovelJump(ApiPoolData.Instance.SDID, 1); 
        }

        private void PART_Set_Update_Click(object sender, RoutedEventArgs e)
        {
            // The static flag prevents a second update window; the feedback and about handlers
            // have no such check and open a new window on each click.
            if (!UpdateWindow.isUpdateWindowsOpen)
            {
                UpdateWindow updateWin = new UpdateWindow();
                updateWin.ShowWindowAnimation(true);
            }
        }

        private void PART_Set_Feedback_Click(object sender, RoutedEventArgs e)
        {
            FeedbackWindow feedbackWin = new FeedbackWindow();
                    feedbackWin.ShowWindowAnimation(true);
        }

        private void PART_Set_About_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutWin = new AboutWindow();
            aboutWin.ShowWindowAnimation(true);
        }

        /// <summary>
        /// app下拉菜单关闭
        /// </summary>
        private void AppDropDownClosed(object sender, EventArgs e)
        {
            CheckCurrentPageButton(); //勾选当前页面对应按钮
        }

        /// <summary>
        /// 弹出同步提示
        /// </summary>
        /// <returns>用户是否打开</returns>
        private static bool PromoteSyncTip()
        {
            bool res = false;
            // The dialog is built and shown through the UI dispatcher so this can be called off the
            // UI thread. res holds the dialog result once the delegate has run.
            UIDispatcher.Invoke_Syn(() =>
            {
                SyncTipDialog ssn = new SyncTipDialog();
                // Making the main window the owner keeps the dialog above that window.
                ssn.Owner = Application.Current.MainWindow;
                res = ssn.ShowWindowAnimation(true);
                ssn = null;
            }); 
            return res;
        }

        private void CheckCurrentPageButton()
        {
            // Only the shelf and Bambook pages have a button to check; on any other page all four
            // buttons are cleared. For SHELF_PAGE only Button_Shelf is set, and the other buttons
            // are left as they are.
            PAGE currentPage = UIMaster.GetUIMaster().GetCurrentPageEnum();
            switch (currentPage)
            {
                case PAGE.SHELF_PAGE:
                    CheckButton("Button_Shelf", true);
                    break;
                case PAGE.BAMBOOK_PAGE:
                    CheckButton("Button_Bambook", true);
                    break;
                default:
                    CheckButton("Button_Shelf", false);
                    CheckButton("Button_Zalnovel", false);
                    CheckButton("Button_MoblieApp", false);
                    CheckButton("Button_Bambook", false);
                    break;
            }
        }

        private void ShowControl(string buttonName)
        {
            // Only "Button_Bambook" is recognised; any other name, including the null produced
            // when MessageData is not a string, does nothing.
            switch (buttonName)
            {
                case "Button_Bambook":
                    Button_Bambook.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        private void HideControl(string buttonName)
        {
            switch (buttonName)
            {
                case "Button_Bambook":
                    Button_Bambook.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }
        }

        private void CheckButton(string buttonName,bool isChecked)
        {
            // Unknown names are ignored, so a misspelt name in a message has no effect.
            switch (buttonName)
            {
                case "Button_Shelf":
                    Button_Shelf.IsChecked = isChecked;
                    break;
                case "Button_Zalnovel":
                    Button_Zalnovel.IsChecked = isChecked;
                    break;
                case "Button_MoblieApp":
                    Button_MoblieApp.IsChecked = isChecked;
                    break;
                case "Button_Bambook":
                    Button_Bambook.IsChecked = isChecked;
                    break;
                default:
                    break;
            }
        }

        private void ShowAppDropdown(bool show)
        {
            AppRBtnDropdown.IsOpen = show;
        }

        private void GotoZalnovel()
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.ZALNOVEL));
            DataCollectSDK.Instance.ReportZalnovelJump(ApiPoolData.Instance.SDID, 1);
        }

        private void GotoAppPageAndroid()
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.APP_ANDROID));
        }

        private void GotoAppPageIOS()
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.APP_IOS));
        }

        private void GotoAppPageMore()
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.APP_MORE));
        }

        private void GotoAppPageBB()
        {
            GlobalUtil.OpenURLbyDefaultBrowser(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.APP_BB));
        }

        /// <summary>
        /// 网络检测工具
        /// </summary>
        private void PART_Set_BambookCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The checker executable is looked for in the AppDomain's application base
                // directory.
                string bbcheckerPath = string.Format(@"{0}BambookChecker.exe", AppDomain.CurrentDomain.SetupInformation.ApplicationBase);

                //检测是否已运行（在一定程序上可防止快速点击按钮）
                IntPtr windowNativePtr = NativeMethods.FindWindow(null, "Bambook 网络检测工具");
                bool hasNotPopupCheck = true;
                // Walks every top-level window with this title. FindWindowEx with a zero parent
                // and the previous handle as the start point continues the search after that
                // window, until it returns zero.
                while (windowNativePtr != IntPtr.Zero)
                {
                    UInt32 processId = 0;
                    NativeMethods.GetWindowThreadProcessId(windowNativePtr, out processId);

                    // A zero process id means the owner could not be resolved, so that window is
                    // skipped.
                    if (processId == 0)
                    {
                        windowNativePtr = NativeMethods.FindWindowEx(IntPtr.Zero, windowNativePtr, null, "Bambook 网络检测工具");
                        continue;
                    }
                    else
                    {
                        System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcessById((int)processId);
                        try
                        {
                            // Only a window owned by a process named BambookChecker counts: it is
                            // brought to the front and no new instance is launched. Errors while
                            // reading the process are ignored and the search moves on.
                            if (proc.ProcessName == "BambookChecker")
                            {
                                GlobalUtil.ForceForegroundWindow(windowNativePtr);
                                hasNotPopupCheck = false;
                                windowNativePtr = NativeMethods.FindWindowEx(IntPtr.Zero, windowNativePtr, null, "Bambook 网络检测工具");
                                continue;
                            }
                        }
                        catch (Exception) 
                        { 
                        }
                        windowNativePtr = NativeMethods.FindWindowEx(IntPtr.Zero, windowNativePtr, null, "Bambook 网络检测工具");
                    }
                }

                if (hasNotPopupCheck)
                {
                    // The checker is started only when no running checker window was found.
                    System.Diagnostics.Process.Start(bbcheckerPath);
                }
            }
            catch (System.ComponentModel.Win32Exception w32ex)
            {
                // Native error 1223 is dropped silently; every other Win32Exception, and any other
                // exception, is logged with the same message.
                if (w32ex.NativeErrorCode == 1223)
                {
                }
                else
                {
                    GlobalTrace.CommonLog.Error("Error occurred in start BambookChecker", w32ex);
                }
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Error("Error occurred in start BambookChecker", ex);
            }
        }
    }
}
