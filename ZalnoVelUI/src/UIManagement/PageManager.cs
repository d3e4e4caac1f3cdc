/*
 * Extends the generic page registry with a current-page key, a factory that builds a fresh page
 * for a key, and a shutdown hook. The current key is only stored: GetCurrentPage looks it up in
 * the registry, so it returns null until a page with that key is registered. CreateNewPageByEnum
 * never registers what it builds.
 */
using System.Collections.Generic;
using ZalnoVel.UI.UIManagement.BaseClass;
using ZalnoVel.UI.Native;

namespace ZalnoVel.UI.UIManagement
{
    class PageManager: ZalnoVel.UI.UIManagement.BaseClass.UIManager<PAGE,CommonLayoutPage>
    {
        /// <summary>
        /// Starts as PAGE.NONE (zero), so before the first navigation GetCurrentPage returns null
        /// unless something was registered under NONE.
        /// </summary>
        private PAGE _currentPageEnum;
        
        public CommonLayoutPage GetCurrentPage()
        {
            return GetControl(_currentPageEnum);
        }

        public PAGE GetCurrentPageEnum()
        {
            return _currentPageEnum;
        }

        public void SetCurrentPage(PAGE currentPageEnum)
        {
            _currentPageEnum = currentPageEnum;
        }
        
        /// <summary>
        /// Returns null for PAGE values that have no case here, such as NONE, ZALNOVEL and
        /// MOBILEAPP.
        /// </summary>
        public CommonLayoutPage CreateNewPageByEnum(PAGE pageEnum)
        {
            CommonLayoutPage newPage = null;
            switch(pageEnum)
            {
                case PAGE.SHELF_PAGE:
                    newPage = new ShelfPage();
                    break;
                case PAGE.READ_PAGE:
                    newPage = new ReadPage();
                    break;
                case PAGE.BAMBOOK_PAGE:
                    newPage = new BambookPage();
                    break;
                case PAGE.LOCAL_READ_PAGE:
                    newPage = new LocalTextReadPage();
                    break;
               
            }
            return newPage;
        }

        public void OnApplicationClosed()
        {
            // Changing a Dictionary during foreach throws InvalidOperationException. Iterating
            // over a copy keeps the loop valid even if a page's OnDestroy changes the registry.
            Dictionary<PAGE, CommonLayoutPage> tempDic = new Dictionary<PAGE, CommonLayoutPage>(_controlDic);
            foreach (KeyValuePair<PAGE, CommonLayoutPage> pair in tempDic)
            {
                CommonLayoutPage page = pair.Value;
                if (page != null)
                {
                    page.OnDestroy();
                }
            }
        }

    }
}
