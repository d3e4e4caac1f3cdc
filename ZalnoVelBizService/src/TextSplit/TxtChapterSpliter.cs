/*
 * Splits a plain-text novel into chapters by reading it line by line and testing short lines
 * against a set of heading patterns, then reads a chapter's text back by line range. Splite
 * returns entries with zero-based, inclusive start and end lines. GetContent rereads the same file
 * with the same reader and encoding, so both methods count lines the same way. Only heading text
 * passes through EditString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common;

namespace ZalnoVel.BizService.TextSplit
{
    public class TxtChapterSpliter
    {
        /// <summary>
        /// Lines of this length or longer after trimming are never treated as headings, so long
        /// prose lines that happen to match a pattern stay in the body.
        /// </summary>
        private static int ChapterNameMaxLength = 30;
        private static int RomaNumberMaxLength = 7;
        /// <summary>
        /// Matches optional leading words, an optional 第, numerals (Arabic or Chinese), then a unit
        /// character such as 章 or 回, e.g. "第十二章 风起". The lookbehind shared by every pattern here
        /// rejects lines ending in a comma, semicolon, colon, apostrophe or full stop.
        /// </summary>
        private static Regex StarnderSplitReg = new Regex(@"^(\s*|\S+\s+)*(第{0,1}[\s\d零一二三四五六七八九十百千万萬壹贰叁肆伍陆柒捌玖拾佰仟]+[章|篇|节|回|卷|部|集|節|迴|捲|幕][\s\S]*)(?<!,|;|'|:|：|，|；|。)$");
        private static Regex MiscSplitReg = new Regex(@"^\s*(楔子|后记|後記|引子)[\s\S]*(?<!,|;|'|:|：|，|；|。)$");
        private static Regex EnglishSplitReg = new Regex(@"^\s*(Chapter|chapter|CHAPTER)[\s\S]*(?<!,|;|'|:|：|，|；|。)$");
        /// <summary>
        /// Matches a leading numeral followed by a separator, e.g. "12. 相遇" or "三、出发".
        /// </summary>
        private static Regex ChineseNumberStartSplitReg = new Regex(@"^\s*[零一二三四五六七八九十\d]+[\s.、:：]+[\s\S]*(?<!,|;|'|:|：|，|；|。)$");
        /// <summary>
        /// Matches a line ending in one numeral inside full-width parentheses, e.g. "归来（二）", with
        /// no 。 before it.
        /// </summary>
        private static Regex NumberAtEndSplitReg = new Regex(@"^(\s|[^。])*\（[零一二三四五六七八九十\d]\）(?<!,|;|'|:|：|，|；|。)$");
        /// <summary>
        /// Matches any line without 。 that ends in numerals, e.g. "番外3".
        /// </summary>
        private static Regex NumberAtEndSplitReg1 = new Regex(@"^(\s|[^。])*[零一二三四五七八九十\d]+(?<!,|;|'|:|：|，|；|。)$");

        #region 断章检测核心
        private static bool IsChapterName(string toCheckLine)
        {
            bool flag = StarnderSplitReg.IsMatch(toCheckLine)
                || MiscSplitReg.IsMatch(toCheckLine)
                || ChineseNumberStartSplitReg.IsMatch(toCheckLine)
                || NumberAtEndSplitReg.IsMatch(toCheckLine)
                || NumberAtEndSplitReg1.IsMatch(toCheckLine);

            // The English pattern is only consulted when no other pattern matched: "Chapter" and
            // what follows it, shorter than RomaNumberMaxLength (a Roman numeral), is a heading.
            if (!flag)
            {
                Match match = EnglishSplitReg.Match(toCheckLine);
                if (match.Success)
                {
                    // The match spans the whole line, so this is the length after the keyword.
                    // "Chapter XII" gives 11 - 7 = 4 and is accepted, while "Chapter One begins"
                    // gives 18 - 7 = 11 and is not.
                    if (match.Length - match.Groups[1].Length < RomaNumberMaxLength)
                    {
                        flag = true;
                    }
                }
            }
            return flag;
        }
        #endregion

        /// <summary>
        /// 文本内容处理
        /// </summary>
        public static string EditString(string text)
        {
            //文本中的特殊字符替换
            text = text.Replace('\uE5E5', '\u3000');
            // Entities with a trailing semicolon are replaced first; otherwise the bare-form pass
            // below would turn "&amp;" into "&;" and leave a stray semicolon.
            text = text.Replace("&hellip;", "...");
            text = text.Replace("&amp;", "&");
            text = text.Replace("&apos;", "'");
            text = text.Replace("&quot;", "\"");
            text = text.Replace("&nbsp;", " ");
            text = text.Replace("&copy;", "©");
            text = text.Replace("&reg;", "®");
            text = text.Replace("&lt;", "<");
            text = text.Replace("&gt;", ">");
            text = text.Replace("&times;", "×");
            text = text.Replace("&divide;", "÷");
            text = text.Replace("&#8226;", "•");
            text = text.Replace("&#183;", "·");

            // Handles entities written without their semicolon, e.g. "&nbsp" becomes a space.
            text = text.Replace("&hellip", "...");
            text = text.Replace("&amp", "&");
            text = text.Replace("&apos", "'");
            text = text.Replace("&quot", "\"");
            text = text.Replace("&nbsp", " ");
            text = text.Replace("&copy", "©");
            text = text.Replace("&reg", "®");
            text = text.Replace("&lt", "<");
            text = text.Replace("&gt", ">");
            text = text.Replace("&times", "×");
            text = text.Replace("&divide", "÷");
            text = text.Replace("&#8226", "•");
            text = text.Replace("&#183", "·");

            text = text.Trim();
            return text;
        }

        public static List<SplitedChapterInfo> Splite(string sourceFile, string bookName = "")
        {
            List<SplitedChapterInfo> chapterList = new List<SplitedChapterInfo>();
            string chapterName = bookName;

            #region 验证与初始化
            if (string.IsNullOrEmpty(bookName))
            {
                string tempName = Path.GetFileName(sourceFile);
                string extension = Path.GetExtension(sourceFile);
                // With no book name given, the file name minus its extension is used, e.g.
                // "novel.txt" becomes "novel".
                chapterName = string.IsNullOrEmpty(extension) ? tempName : tempName.Replace(extension, string.Empty);
            }
            #endregion

            string strLine = string.Empty;
            int chapterStartLine = 0;
            int lineNumber = 0;

            using (StreamReader sr = FileReader.OpenFile(sourceFile, Encoding.Default))
            {
                string tempChapterName;
                while ((strLine = sr.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(strLine))
                    {
                        strLine = strLine.Trim();
                    }

                    // Because of short-circuit order, the regexes run only on non-empty lines
                    // under the length limit.
                    if (!string.IsNullOrEmpty(strLine) && strLine.Length < ChapterNameMaxLength && IsChapterName(strLine))
                    {
                        tempChapterName = EditString(strLine);
                        if (chapterList.Count == 0)
                        {
                            if (lineNumber > 0)
                            {
                                SplitedChapterInfo info = new SplitedChapterInfo()
                                    {
                                        ChapterName = chapterName,
                                        StartLineNumber = 0,
                                        EndLineNumber = lineNumber > 0 ? lineNumber - 1 : 0,
                                        ChapterId = chapterList.Count
                                    };
                                chapterStartLine = lineNumber;
                                chapterList.Add(info);
                            }
                            chapterName = tempChapterName;
                        }
                        else
                        {
                            // A heading whose raw text equals the name on the last added entry,
                            // ignoring case, does not open a new chapter and stays in the current
                            // one.
                            if (!chapterList[chapterList.Count - 1].ChapterName.Equals(strLine, StringComparison.OrdinalIgnoreCase))
                            {
                                SplitedChapterInfo info = new SplitedChapterInfo()
                                {
                                    ChapterName = chapterName,
                                    StartLineNumber = chapterStartLine,
                                    EndLineNumber = lineNumber > 0 ? lineNumber - 1 : 0,
                                    ChapterId = chapterList.Count
                                };
                                chapterList.Add(info);
                                chapterName = tempChapterName;
                                chapterStartLine = lineNumber;
                            }
                        }
                    }
                    // This counter advances for every line, blank ones included, so the numbers
                    // are physical line indexes that match GetContent's counting.
                    lineNumber++;
                }

                // Closes the chapter still open at end of file; it runs to the last line read.
                SplitedChapterInfo lastInfo = new SplitedChapterInfo()
                {
                    ChapterName = chapterName,
                    StartLineNumber = chapterStartLine,
                    EndLineNumber = lineNumber > 0 ? lineNumber - 1 : 0,
                    ChapterId = chapterList.Count
                };
                chapterList.Add(lastInfo);
            }
            return chapterList;
        }

        public static string GetContent(string sourceFile, int startLineNumber, int endLineNumber)
        {
            if (File.Exists(sourceFile) == false)
            {
                return "本书不存在";
            }

            StringBuilder sb = new StringBuilder();
            string strLine = string.Empty;
            int lineNumber = 0;

            using (StreamReader sr = FileReader.OpenFile(sourceFile, Encoding.Default))
            {
                // The whole file is read even after endLineNumber is passed. Bounds are inclusive,
                // and a start greater than end yields an empty string.
                while ((strLine = sr.ReadLine()) != null)
                {
                    if (lineNumber >= startLineNumber && lineNumber <= endLineNumber)
                    {
                        sb.AppendLine(strLine);
                    }
                    lineNumber++;
                }
            }

            return sb.ToString();
        }
    }
}
