// Stand-in for the AvalonEdit text editor (ICSharpCode.AvalonEdit), written for this project.
// It has only the members the project uses; this text box is internal to the stand-in.

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// The text box a <see cref="TextEditor"/> shows its text in. Being its own type, it takes the
    /// theme's text box look but not text box styles an application sets for TextBox.
    /// </summary>
    internal sealed class TextArea : TextBox
    {
        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            // The text is replaced wholesale for every chapter; keeping undo history for that
            // would only grow memory.
            IsUndoEnabled = false;
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            Padding = new Thickness(0);
            FocusVisualStyle = null;
        }
    }
}
