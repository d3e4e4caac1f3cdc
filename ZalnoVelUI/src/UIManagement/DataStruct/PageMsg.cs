/*
 * Enumerates page message kinds, and PageMsg wraps one of them with an untyped payload.
 * PM_HANDLE_KEY is an alias with the same value as ON_PRE_KEY_DOWN_HANDLER.
 */
using ZalnoVel.UI.UIManagement.BaseClass;

public enum PAGE_MESSAGE_TYPE
{
    NONE,
    ON_PRE_KEY_DOWN_HANDLER,
    SHELF_PAGE_ADD_LOCAL_FOLDER,
    SHELF_PAGE_ADD_LOCAL_BOOK,
    SHELF_PAGE_SHOW_UPDATE,
    READ_PAGE_UPDATE_READ_THEME,
    AUTO_BUY_CHAPTER,
    GO_BACK_SHELF,
    PM_HANDLE_KEY = ON_PRE_KEY_DOWN_HANDLER
}

namespace ZalnoVel.UI.UIManagement.DataStruct
{
    public class PageMsg : UIMessage<PAGE_MESSAGE_TYPE, object>
    {
        public PageMsg():base(){}

        public PageMsg(PAGE_MESSAGE_TYPE type, object o)
            : base(type,o)
        { }
    }
}
