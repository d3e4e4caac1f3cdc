/*
 * Keeps an ini file in memory as an ordered list of sections, each holding key=value pairs, and
 * rewrites the whole file on every change. A derived class calls Init once to load the file.
 * GetItem reads from memory, and SetItem updates memory and then writes out every section. Section
 * names and keys are compared ignoring case. Comment lines and lines outside a section are not
 * kept, so they disappear from the file on the first SetItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// Settings kept in an ini file of [section] headers and key=value lines; each change is
    /// written to the file at once.
    /// </summary>
    public class IniConfig
    {
        private readonly object syncRoot = new object();
        /// <summary>
        /// A list rather than a dictionary keeps sections in the order they were first seen, and
        /// that order is used when the file is written.
        /// </summary>
        private readonly List<KeyValuePair<string, Dictionary<string, string>>> sections = new List<KeyValuePair<string, Dictionary<string, string>>>();
        private string filePath;

        protected void Init(string path)
        {
            filePath = path;
            // A missing file gives an empty configuration. The path is still remembered, so the
            // first SetItem creates the file.
            if (!File.Exists(path))
            {
                return;
            }
            Dictionary<string, string> current = null;
            foreach (string rawLine in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // "[Reader]" selects the section "Reader". A repeated header selects the
                    // existing section, so the two blocks merge.
                    current = FindSection(line.Substring(1, line.Length - 2), true);
                }
                else if (current != null && line.Contains("=") && !line.StartsWith(";"))
                {
                    // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c". A key
                    // that appears again later replaces the earlier value.
                    int index = line.IndexOf('=');
                    current[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
        }

        public string GetItem(string section, string key)
        {
            return GetItem(section, key, string.Empty);
        }

        /// <summary>
        /// A size above 0 cuts the value to at most size - 1 characters, as a buffer of that size
        /// would.
        /// </summary>
        public string GetItem(string section, string key, string defaultValue, int size = 0)
        {
            lock (syncRoot)
            {
                string value;
                Dictionary<string, string> items = FindSection(section, false);
                value = items != null && items.TryGetValue(key, out value) ? value : defaultValue;
                // With size 5, "abcdefg" becomes "abcd" and "abcde" also becomes "abcd", while
                // "abcd" is returned unchanged.
                return size > 0 && value != null && value.Length >= size ? value.Substring(0, size - 1) : value;
            }
        }

        public void SetItem(string section, string key, string value)
        {
            lock (syncRoot)
            {
                // Creates the section if it is missing, so the new pair is always written out
                // below.
                FindSection(section, true)[key] = value;
                StringBuilder text = new StringBuilder();
                foreach (var pair in sections)
                {
                    // The file is rebuilt entirely from memory, so every write contains all
                    // sections.
                    text.AppendLine("[" + pair.Key + "]");
                    foreach (var item in pair.Value)
                    {
                        text.AppendLine(item.Key + "=" + item.Value);
                    }
                }
                // A bare file name has no folder part, in which case no folder is created.
                string folder = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Encoding.UTF8 writes a byte-order mark, and Init's UTF-8 read accepts it.
                File.WriteAllText(filePath, text.ToString(), Encoding.UTF8);
            }
        }

        private Dictionary<string, string> FindSection(string section, bool create)
        {
            // A null name is treated as an empty one, so both refer to the same section.
            section = section ?? string.Empty;
            foreach (var pair in sections)
            {
                if (string.Equals(pair.Key, section, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            if (!create)
            {
                return null;
            }
            var items = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sections.Add(new KeyValuePair<string, Dictionary<string, string>>(section, items));
            return items;
        }
    }
}
