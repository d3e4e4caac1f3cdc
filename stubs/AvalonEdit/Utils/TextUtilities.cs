// Stand-in for the AvalonEdit text editor (ICSharpCode.AvalonEdit), written for this project.
// It has only the members the project uses; this helper is internal to the stand-in.

using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Utils
{
    /// <summary>
    /// Line-break scanning shared by the document.
    /// </summary>
    internal static class TextUtilities
    {
        /// <summary>
        /// Returns the offset where each line starts. "\r\n", "\n" and "\r" each end a line, so
        /// the result always has at least one entry (0).
        /// </summary>
        public static int[] FindLineStarts(string text)
        {
            var starts = new List<int> { 0 };
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\r')
                {
                    if (i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    starts.Add(i + 1);
                }
                else if (c == '\n')
                {
                    starts.Add(i + 1);
                }
            }
            return starts.ToArray();
        }

        /// <summary>
        /// True for the characters that make up a line break.
        /// </summary>
        public static bool IsLineBreak(char c)
        {
            return c == '\r' || c == '\n';
        }
    }
}
