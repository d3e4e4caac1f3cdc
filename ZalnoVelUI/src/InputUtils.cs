using System.Windows.Input;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Keyboard helpers for the code boxes of the login panels.
    /// </summary>
    public static class InputUtils
    {
        /// <summary>
        /// The character a key types: a digit for the top-row and keypad digit keys, a letter (upper
        /// case when Shift or Caps Lock is on, not both), a space; '\0' for any other key.
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
            {
                return (char)('0' + (key - Key.D0));
            }
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                return (char)('0' + (key - Key.NumPad0));
            }
            if (key >= Key.A && key <= Key.Z)
            {
                bool upper = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    != Keyboard.IsKeyToggled(Key.CapsLock);
                return (char)((upper ? 'A' : 'a') + (key - Key.A));
            }
            if (key == Key.Space)
            {
                return ' ';
            }
            return '\0';
        }
    }
}
