/*
 * Mutable message that pairs a type tag with a payload; the parameterless constructor leaves both
 * at their default values.
 */
namespace ZalnoVel.UI.UIManagement.BaseClass
{
    public class UIMessage<T, D>
    {
        public UIMessage() { }

        public UIMessage(T type, D data)
        {
            MessageType = type;
            MessageData = data;
        }

        public T MessageType { get; set; }
        public D MessageData { get; set; }
    }
}
