/*
 * Generic contract for delivering a message of type M to a receiver of type C.
 */
namespace ZalnoVel.UI.UIManagement.Interface
{
    interface IUIMessenger<C,M>
    {
        void SendMessage(C control, M message);
    }
}
