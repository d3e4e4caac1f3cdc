namespace ZalnoVel.UI
{
    /// <summary>
    /// A line for the status bar; a message that stays comes back after a passing one has shown.
    /// </summary>
    public class StatusMessage
    {
        public StatusMessage(StatusIcon icon, string message, bool isStay)
        {
            Icon = icon;
            Message = message;
            IsStay = isStay;
        }

        public StatusIcon Icon { get; private set; }

        public string Message { get; private set; }

        public bool IsStay { get; private set; }
    }
}
