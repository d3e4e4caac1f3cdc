/*
 * Delivers a control message by wrapping the receiver's OnReveiveMessage call in a ThreadStart and
 * passing it to UIDispatcher.Invoke_Syn, rather than calling the handler directly.
 */
using System.Threading;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.UI.UIManagement.Interface;

namespace ZalnoVel.UI.UIManagement
{
    class ControlMessenger : IUIMessenger<IControlReceiveMessage, ControlMsg>
    {
        public void SendMessage(IControlReceiveMessage control, ControlMsg message)
        {
            UIDispatcher.Invoke_Syn(new ThreadStart(delegate() { control.OnReveiveMessage(message); }));
        }

    }
}
