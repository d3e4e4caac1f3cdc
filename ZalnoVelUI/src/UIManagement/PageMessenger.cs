/*
 * Delivers a page message by calling the page's ReceiveMessage directly on the caller's thread,
 * with no dispatcher step, unlike control messages.
 */
using ZalnoVel.UI.UIManagement.Interface;
using ZalnoVel.UI.UIManagement.DataStruct;

namespace ZalnoVel.UI.UIManagement
{
    class PageMessenger: IUIMessenger<CommonLayoutPage,PageMsg>
    {
        public void SendMessage(CommonLayoutPage page, PageMsg message)
        {
            page.ReceiveMessage(message);
        }
    }
}
