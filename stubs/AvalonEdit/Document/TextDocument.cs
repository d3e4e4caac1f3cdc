// Stand-in for the AvalonEdit text editor (ICSharpCode.AvalonEdit), written for this project.
// It has only the members the project uses.

using System;
using ICSharpCode.AvalonEdit.Utils;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// The text a <see cref="TextEditor"/> holds, with the mapping between character offsets and
    /// line/column positions.
    /// </summary>
    public sealed class TextDocument
    {
        private string _text = string.Empty;
        private int[] _lineStarts = { 0 };

        internal TextDocument()
        {
        }

        /// <summary>
        /// The whole text. Setting it is done through the editor.
        /// </summary>
        public string Text
        {
            get { return _text; }
            internal set
            {
                _text = value ?? string.Empty;
                _lineStarts = TextUtilities.FindLineStarts(_text);
            }
        }

        /// <summary>
        /// The number of lines; an empty text has one line.
        /// </summary>
        internal int LineCount
        {
            get { return _lineStarts.Length; }
        }

        /// <summary>
        /// Turns a 1-based line and column into a character offset. Lines outside the text are
        /// clamped to the first or last line, and columns to the start or end of that line (the
        /// end being before the line break).
        /// </summary>
        internal int GetOffset(int line, int column)
        {
            int index = Math.Max(0, Math.Min(line - 1, _lineStarts.Length - 1));
            int start = _lineStarts[index];
            int end = GetLineEnd(index);
            return start + Math.Max(0, Math.Min(column - 1, end - start));
        }

        /// <summary>
        /// Turns a character offset into a 1-based line and column. The offset is clamped to
        /// 0..length first.
        /// </summary>
        internal TextViewPosition GetLocation(int offset)
        {
            offset = Math.Max(0, Math.Min(offset, _text.Length));
            int index = Array.BinarySearch(_lineStarts, offset);
            if (index < 0)
            {
                // Not a line start: the line is the one starting before the offset.
                index = ~index - 1;
            }
            return new TextViewPosition(index + 1, offset - _lineStarts[index] + 1);
        }

        /// <summary>
        /// The offset just past the last character of a line, before its line break.
        /// </summary>
        private int GetLineEnd(int index)
        {
            int end = index + 1 < _lineStarts.Length ? _lineStarts[index + 1] : _text.Length;
            while (end > _lineStarts[index] && TextUtilities.IsLineBreak(_text[end - 1]))
            {
                end--;
            }
            return end;
        }
    }
}
