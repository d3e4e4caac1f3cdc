/*
 * Central singleton that ties together navigation, the page and control registries, messaging and
 * a shared overlay rectangle. Pages and controls register under enum keys. Registering the FRAME
 * control also hands the frame to the navigator, and this must happen before RegisterPage or
 * GotoPage. GotoPage reuses a registered page or builds a new one, navigates to it, records it as
 * current, and then asks the caption bar to check the matching button. Control messages go through
 * the dispatcher helper, while page messages are direct calls. When the main window closes, every
 * registered page gets OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZalnoVel.Common.Utils;
using ZalnoVel.Common.Misc;
using ZalnoVel.UI.UIManagement.DataStruct;

/// <summary>
/// 软件中涉及的所有控件枚举
/// </summary>
public enum CONTROL
{
    NONE,
    CAPTIONBAR,
    STATUSBAR,
    MAINWINDOW,
    FRAME,
    /// <summary>
    /// These aliases share values with the first four members, so for example CONTROL_FRAME_MAIN
    /// and FRAME are the same key in the registry.
    /// </summary>
    CONTROL_CAPTIONBAR = CAPTIONBAR, CONTROL_STATUSBAR = STATUSBAR, CONTROL_MAINWINDOW = MAINWINDOW, CONTROL_FRAME_MAIN = FRAME
}

public enum PAGE
{
    NONE,
    SHELF_PAGE,
    READ_PAGE,
    BAMBOOK_PAGE,
    LOCAL_READ_PAGE,
    ZALNOVEL,
    MOBILEAPP,
    /// <summary>
    /// PAGE_LOCAL_READ has the same value as SHELF_PAGE, so the factory and the registry treat it
    /// as the shelf page.
    /// </summary>
    PAGE_LOCAL_READ = SHELF_PAGE
}

namespace ZalnoVel.UI.UIManagement
{
    public class UIMaster
    {
        //单例
        private static UIMaster _instance;
        //半透明Overlayer
        private System.Windows.Shapes.Rectangle _overlayer;
        //导航类
        private PageNavigator _pageNavigator;
        //页面管理者
        private PageManager _pageManager;
        //页面通信者
        private PageMessenger _pageMessenger;
        //控件管理者
        private ControlManager _controlManager;
        //控件通信者
        private ControlMessenger _controlMessenger;
        
        /// <summary>
        /// Creates the instance on first call. The constructor needs Application.Current.MainWindow
        /// to exist already, because it subscribes to Closed.
        /// </summary>
        public static UIMaster GetUIMaster()
        {
            if (_instance == null) _instance = new UIMaster();
            return _instance;
        }

        //跳转到指定页面
        public void GotoPage(PAGE destinationPageEnum, Object deliverParams=null)
        {
            PAGE sourcePageEnum = this._pageManager.GetCurrentPageEnum();
               
            // Navigating to the current page does nothing, and any deliverParams is dropped in
            // that case.
            if (sourcePageEnum == destinationPageEnum)
                return;

            CommonLayoutPage destinationPage = this._pageManager.GetControl(destinationPageEnum);
            // A registered page is reused; otherwise a new one is built but not registered here.
            // The key must be registered or have a factory case, because NavigateToPage reads
            // destinationPage.PageEnum.
            if (destinationPage == null)
                destinationPage = this._pageManager.CreateNewPageByEnum(destinationPageEnum);

            // Read before SetCurrentPage so the navigator gets the outgoing page. This is null
            // when that key was never registered, for example NONE at startup.
            CommonLayoutPage currentPage = this._pageManager.GetCurrentPage();

            this._pageNavigator.NavigateToPage(currentPage, destinationPage, deliverParams);
            // The current key is updated only after navigating, and the caption bar check below
            // reads this new value.
            this._pageManager.SetCurrentPage(destinationPageEnum);

            CheckCurrentPageCaptionBarButton();

        }
        
        public PAGE GetCurrentPageEnum()
        {
            return this._pageManager.GetCurrentPageEnum();
        }

        public void RegisterPage(CommonLayoutPage page)
        {
            // RegisterPageOnLoadEvent uses the navigator's frame, so the FRAME control must be
            // registered first.
            _pageNavigator.RegisterPageOnLoadEvent(page);
            _pageManager.RegisterControl(page.PageEnum, page);
        }

        public void UnRegisterPage(CommonLayoutPage page)
        {
            // Removal is by page.PageEnum, so whichever instance is stored under that key is
            // removed.
            _pageNavigator.UnRegisterPageOnLoadEvent(page);
            _pageManager.UnRegisterControl(page.PageEnum);
        }

        public void RegisterControl(CONTROL controlEnum, Control control)
        {
            _controlManager.RegisterControl(controlEnum, control);
            // The control must be a Frame; otherwise `as` yields null and SetNavigateFrame fails
            // when it subscribes to Navigated.
            if (controlEnum == CONTROL.FRAME)
            {
                _pageNavigator.SetNavigateFrame(control as Frame);
            }
        }

        public void UnRegisterControl(CONTROL controlEnum, Control control)
        {            
            // The control argument is not used: removal is by key alone, and a removed frame stays
            // set in the navigator.
            _controlManager.UnRegisterControl(controlEnum);
        }

        public void SendMessageToControl(CONTROL controlEnum, ControlMsg message)
        {
            Control control = _controlManager.GetControl(controlEnum);
            // Unregistered keys give null from GetControl, and controls that do not implement the
            // receive interface are skipped, both silently.
            if (control as Interface.IControlReceiveMessage != null)
                _controlMessenger.SendMessage((control as Interface.IControlReceiveMessage),message);
        }

        public void SendMessageToPage(PAGE pageEnum, PageMsg message)
        {
            CommonLayoutPage page = _pageManager.GetControl(pageEnum);
            // Pages that are not registered are skipped; for registered pages, delivery runs
            // synchronously on the caller's thread.
            if (page != null)
                _pageMessenger.SendMessage(page,message);
        }

        public void SetOverLayer(System.Windows.Shapes.Rectangle rec)
        {
            // Replaces the placeholder rectangle made in the constructor; ShowOverlayer acts on
            // whichever rectangle was set last.
            _overlayer = rec;
        }

        public void QuitFullScreen(bool isControlShow = true)
        {
            if (isControlShow)
            {
                // Both bars must be registered when isControlShow is true, otherwise GetControl
                // returns null and setting Visibility throws.
                this._controlManager.GetControl(CONTROL.CAPTIONBAR).Visibility = Visibility.Visible;
                this._controlManager.GetControl(CONTROL.STATUSBAR).Visibility = Visibility.Visible;
            }
            // The bars are shown first, then the exit itself is requested by sending a custom
            // message to the main window through UIUtil.PostMsgToWindow.
            UIUtil.PostMsgToWindow(System.Windows.Application.Current.MainWindow, Constants.WM_USER_EXITFULLSCREEN, 0, 0);
        }

        public void EnterFullScreen(bool isControlShow = true)
        {
            if (isControlShow)
            {
                // As in QuitFullScreen, true makes both bars visible, while false leaves their
                // visibility unchanged.
                this._controlManager.GetControl(CONTROL.CAPTIONBAR).Visibility = Visibility.Visible;
                this._controlManager.GetControl(CONTROL.STATUSBAR).Visibility = Visibility.Visible;
            }
            UIUtil.PostMsgToWindow(System.Windows.Application.Current.MainWindow, Constants.WM_USER_ENTERFULLSCREEN, 0, 0);
        }

        public void ShowOverlayer(bool show, bool transparent = false)
        {
            // Every overlay change runs inside UIDispatcher.Invoke_Syn, the same route that
            // control messages take.
            UIDispatcher.Invoke_Syn(new System.Threading.ThreadStart(delegate()
                                                                   {
                                                                       // Hit-testing follows show: a shown overlay catches
                                                                       // mouse input even when its fill is transparent, and
                                                                       // a hidden one lets clicks pass through.
                                                                       _overlayer.IsHitTestVisible = show;
                                                                       if (show)
                                                                       {
                                                                           _overlayer.Focus();
                                                                           if (transparent)
                                                                           {
                                                                               _overlayer.Fill =
                                                                                   new SolidColorBrush(
                                                                                       Colors.Transparent);
                                                                           }
                                                                           else
                                                                           {
                                                                               // ARGB string with alpha 0x33 (51 of 255, about 20%)
                                                                               // over black, giving a faint dark tint.
                                                                               _overlayer.Fill = new SolidColorBrush(
                                                                                   (Color)
                                                                                   ColorConverter.
                                                                                       ConvertFromString(
                                                                                           "#33000000"));
                                                                           }
                                                                       }
                                                                       else
                                                                       {
                                                                           // When hidden, the overlay is transparent and also
                                                                           // not hit-testable, so it neither shows nor blocks
                                                                           // input.
                                                                           _overlayer.Fill =
                                                                               new SolidColorBrush(
                                                                                   Colors.Transparent);
                                                                       }
                                                                   }));
        }


       
        /// <summary>
        /// The overlay starts as a new rectangle that is not placed anywhere until SetOverLayer
        /// supplies the real one.
        /// </summary>
        public UIMaster()
        {
            _pageNavigator = new PageNavigator();
            _pageManager = new PageManager();
            _pageMessenger = new PageMessenger();

            _controlManager = new ControlManager();
            _controlMessenger = new ControlMessenger();
            

            System.Windows.Application.Current.MainWindow.Closed += OnApplicationClosed;
            this._overlayer = new System.Windows.Shapes.Rectangle();
        }

        /// <summary>
        /// Only registered pages get OnDestroy; pages built by the factory and never registered are
        /// not reached.
        /// </summary>
        void OnApplicationClosed(object sender, EventArgs e)
        {
            _pageManager.OnApplicationClosed();
        }

        private void CheckCurrentPageCaptionBarButton()
        {
            PAGE currentPageEnum = _pageManager.GetCurrentPageEnum();
            // Pages without a case, such as READ_PAGE, keep the empty name, and the check message
            // is still sent.
            string  buttonName = "";
            switch(currentPageEnum)
            {
                case PAGE.SHELF_PAGE:
                    buttonName = "Button_Shelf";
                    break;
                case PAGE.BAMBOOK_PAGE:
                    buttonName = "Button_Bambook";
                    break;
            }
            SendMessageToCheckButtonOfCaptionBar(buttonName, true);

        }

        //发送消息让CaptionBar按钮打上"Check"标记
        private void SendMessageToCheckButtonOfCaptionBar(string buttonName, bool isChecked)
        {
            // The payload is a two-item list with the button name at index 0 and the bool flag at
            // index 1, and whatever unpacks it relies on that order.
            List<Object> checkedButtonNameList = new List<Object>();
            checkedButtonNameList.Add(buttonName);
            checkedButtonNameList.Add(isChecked);
            ControlMsg message = new ControlMsg(CONTROL_MESSAGE_TYPE.CAPTIONBAR_IS_CHECKED, checkedButtonNameList);
            // Going through SendMessageToControl means nothing happens when no caption bar is
            // registered or it does not implement the receive interface.
            SendMessageToControl(CONTROL.CAPTIONBAR, message);
        }
    }


}
