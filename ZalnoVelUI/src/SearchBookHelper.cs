using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.UI
{
    /// <summary>
    /// 书架拼音检索: a book's name as the initials of its pinyin ("三国演义" is "SGYY"), and
    /// the shelf's books that a Latin keyword finds by those initials or by name.
    /// </summary>
    public static class SearchBookHelper
    {
        /// <summary>
        /// GB2312 orders its first-level characters by pinyin; each initial starts at one of
        /// these codes (I, U and V begin no syllable).
        /// </summary>
        private static readonly int[] InitialStarts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7,
            0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string Initials = "ABCDEFGHJKLMNOPQRSTWXYZ";
        private static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");

        /// <summary>
        /// The initials of the name: Latin letters and digits are kept (upper case), a Chinese
        /// character gives the initial of its pinyin, anything else is left out.
        /// </summary>
        public static Queue<string> GetFirstNames(string name)
        {
            StringBuilder initials = new StringBuilder();
            foreach (char c in name ?? string.Empty)
            {
                if (c < 0x80)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        initials.Append(char.ToUpperInvariant(c));
                    }
                    continue;
                }
                byte[] bytes = Gb2312.GetBytes(c.ToString());
                if (bytes.Length == 2)
                {
                    int code = bytes[0] * 256 + bytes[1];
                    for (int i = 0; i < Initials.Length; i++)
                    {
                        if (code >= InitialStarts[i] && code < InitialStarts[i + 1])
                        {
                            initials.Append(Initials[i]);
                            break;
                        }
                    }
                }
            }
            Queue<string> names = new Queue<string>();
            names.Enqueue(initials.ToString());
            return names;
        }

        public static IEnumerable<Book> FindBookInCollection(string keyword, IEnumerable<Book> books)
        {
            string key = keyword.ToUpperInvariant();
            return books.Where(b => (b.BookNamePinyin ?? string.Empty).Contains(key)
                || (b.AuthorNamePinyin ?? string.Empty).Contains(key)
                || (b.BookName ?? string.Empty).ToUpperInvariant().Contains(key)).ToList();
        }
    }
}
