using System;
using System.Runtime.InteropServices;

namespace SqliteCLR
{
    /// <summary>
    /// Preparing a statement and binding text to it.
    /// </summary>
    public sealed partial class Statement
    {
        public unsafe Statement(DBEngine engine, string sql)
        {
            sqlite3_stmt* stmt;
            isvalid = engine.IsReady
                && InteropMethods.sqlite3_prepare16_v2(engine.m_SQLite, sql, -1, out stmt, IntPtr.Zero) == SQLITE_OK
                && (m_statement = stmt) != null;
            unmanagedTexts = new IntPtr[4];
        }

        /// <summary>
        /// The text is copied to memory that stays until the bindings are cleared or the
        /// statement is freed, as the library reads it when the statement runs.
        /// </summary>
        public unsafe bool BindParamText(int index, string val)
        {
            if (!isvalid)
                return false;
            val = val ?? string.Empty;
            IntPtr text = Marshal.StringToHGlobalUni(val);
            if (unmanagedTextSize == unmanagedTexts.Length)
            {
                Array.Resize(ref unmanagedTexts, unmanagedTexts.Length * 2);
            }
            unmanagedTexts[unmanagedTextSize++] = text;
            return InteropMethods.sqlite3_bind_text16(m_statement, index, text, val.Length * 2, IntPtr.Zero) == SQLITE_OK;
        }
    }
}
