/*
 * Drives navigation inside one WPF Frame. SetNavigateFrame must be called before any other member,
 * because every other member uses _frame. NavigateToPage packs the source, target and payload into
 * NavigationParams as the navigation's extra data, tells the old page it is leaving, and destroys
 * it unless it is cached. After each navigation the Navigated handler removes the back-journal
 * entry and the back/forward key gestures, so history browsing is shut off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.UI.Native;

namespace ZalnoVel.UI.UIManagement
{
    class PageNavigator
    {
        private Frame _frame;

        //增加页面加载完成后的事件处理器
        public void RegisterPageOnLoadEvent(CommonLayoutPage page)
        {
            // Every LoadCompleted of the frame reaches this handler, not only loads of this page.
            // The NavigationParams passed to Navigate arrives as the event's ExtraData.
            _frame.NavigationService.LoadCompleted += page.OnNavigateTo;
        }

        public void UnRegisterPageOnLoadEvent(CommonLayoutPage page)
        {
            _frame.NavigationService.LoadCompleted -= page.OnNavigateTo;
        }

        //页面导航
        public void  NavigateToPage(CommonLayoutPage currentPage, CommonLayoutPage destinationPage, Object deliverParams=null)
        {
            NavigationParams np = new NavigationParams();
            // A null current page means the first navigation, which is recorded with NONE as its
            // source.
            np.sourcePageEnum = (currentPage == null) ? PAGE.NONE : currentPage.PageEnum;
            np.targetPageEnum = destinationPage.PageEnum;
            np.deliverParams = deliverParams;

            _frame.Navigate(destinationPage, np);

            if (currentPage != null)
            {
                currentPage.Leave();
                // Pages with NeedCached true only get Leave and are kept for reuse; all other
                // pages are also destroyed.
                if (!currentPage.NeedCached)
                    currentPage.Destroy();
            }
        }
        
        public void SetNavigateFrame(Frame frame)
        {
            _frame = frame;
            _frame.Navigated += _frame_Navigated;

        }

        void _frame_Navigated(object sender, NavigationEventArgs e)
        {
            Frame navigateFrame = sender as Frame;
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();
            // RemoveBackEntry drops the journal entry that was just added, so the back stack stays
            // empty. Clearing the gestures on the static commands removes the default back/forward
            // shortcuts app-wide.
            navigateFrame.NavigationService.RemoveBackEntry();
        }
        
    }
}
