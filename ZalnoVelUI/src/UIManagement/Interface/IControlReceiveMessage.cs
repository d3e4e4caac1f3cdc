/*
 * Implemented by controls that UIMaster's control messages can reach.
 */
using ZalnoVel.UI.UIManagement.DataStruct;

namespace ZalnoVel.UI.UIManagement.Interface
{
    interface IControlReceiveMessage
    {
        void OnReveiveMessage(ControlMsg message);
    }
}
