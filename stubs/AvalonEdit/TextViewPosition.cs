// Stand-in for the AvalonEdit text editor (ICSharpCode.AvalonEdit), written for this project.
// It has only the members the project uses.

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// A position in the text as a 1-based line and a 1-based column.
    /// </summary>
    public struct TextViewPosition
    {
        /// <summary>
        /// Creates a position from a line and a column.
        /// </summary>
        public TextViewPosition(int line, int column)
        {
            Line = line;
            Column = column;
        }

        /// <summary>
        /// The line number; the first line is 1.
        /// </summary>
        public int Line { get; }

        /// <summary>
        /// The column number; the first character of a line is column 1.
        /// </summary>
        public int Column { get; }
    }
}
