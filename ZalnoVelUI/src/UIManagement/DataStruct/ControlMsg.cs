/// <summary>
/// Enumerates message kinds for the caption bar and status bar, and ControlMsg wraps one of them
/// with an untyped payload. CM_INIT_POPWINDS is an alias with the same value as
/// STATUSBAR_CONFIGINFO, so the two cannot be told apart at runtime.
/// </summary>
public enum CONTROL_MESSAGE_TYPE
{
    NONE,
    //CaptionBar ControlMessage
    CAPTIONBAR_SHOW_CONTROL,
    CAPTIONBAR_HIDE_CONTROL, 
    CAPTIONBAR_IS_CHECKED,
    CAPTIONBAR_GOTO_ZALNOVEL,
    CAPTIONBAE_HIDE,
    CAPTIONBAR_SHOW,
    //StatusBar ControlMessage
    STATUSBAR_HIDE,
    STATUSBAR_SHOW,
    STATUSBAR_SET_BB_CONNECTED_STATUS,
    STATUSBAR_SET_STATUS,
    STATUSBAR_SET_COUNT,
    STATUSBAR_CONFIGINFO,
    CM_INIT_POPWINDS = STATUSBAR_CONFIGINFO
}

namespace ZalnoVel.UI.UIManagement.DataStruct
{
    public class ControlMsg : BaseClass.UIMessage<CONTROL_MESSAGE_TYPE,object>
    {
        public ControlMsg():base(){ }

        public ControlMsg(CONTROL_MESSAGE_TYPE tpye, object o)
            : base(tpye, o)
        { }
    }
}
