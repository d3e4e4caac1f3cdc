/*
 * Wraps one prepared SQLite statement handle: callers bind parameters by index, run it with
 * Execute or step rows with GetNextRow, read columns of the current row, then dispose to finalize
 * it. While isvalid is false, most calls return false, null or 0 without touching the handle.
 * Native result codes are reduced to booleans against the constants below, and unmanaged text
 * buffers are released both by ClearBindings and by finalization.
 */
using System;
using System.Runtime.InteropServices;


namespace SqliteCLR
{
    public sealed partial class Statement : IDisposable
    {
        /// <summary>
        /// Any other return code, such as an error, is treated as failure by the methods below.
        /// </summary>
        private const int SQLITE_OK = 0;
        private const int SQLITE_ROW = 100;
        private const int SQLITE_DONE = 101;

        private unsafe sqlite3_stmt *m_statement;
        bool isvalid;
        /// <summary>
        /// Only the first unmanagedTextSize entries are live and get freed with
        /// Marshal.FreeHGlobal.
        /// </summary>
        IntPtr[] unmanagedTexts;
        int unmanagedTextSize;
        unsafe private void FreeStatement()
        {
            sqlite3_stmt *result = m_statement;

            // The handle is nulled and the count reset after freeing, so a second call does
            // nothing and nothing is finalized or freed twice.
            if (result != null)
            {
                // Ignoring the result value here because we want this to silently fail if we have bailed out earlier
                InteropMethods.sqlite3_finalize(result);
                for (int i = 0; i < unmanagedTextSize; i++)
                {
                    Marshal.FreeHGlobal(unmanagedTexts[i]);
                }
                m_statement = null;
                unmanagedTextSize = 0;
            }
        }
        public unsafe bool Execute() 
        {
            if (!isvalid)
                return false;
            // Only SQLITE_DONE counts as success, so a statement that still yields a row
            // (SQLITE_ROW) returns false here.
            return InteropMethods.sqlite3_step(m_statement) == SQLITE_DONE ? true : false;
        }
        public unsafe bool GetNextRow() 
        {
            if (!isvalid)
                return false;
            // False comes back both when rows run out (SQLITE_DONE) and on error, so a read loop
            // over this stops in either case.
            return InteropMethods.sqlite3_step(m_statement) == SQLITE_ROW ? true : false;
        }
        public bool ClearBindings() {
            if (!isvalid)
                return false;
            unsafe
            {
                sqlite3_stmt* handle = m_statement;
                if (handle != null)
                {
                    // Reset runs first and its result is ignored; text buffers are freed only when
                    // clearing the bindings succeeds.
                    InteropMethods.sqlite3_reset(handle);
                    if (InteropMethods.sqlite3_clear_bindings(m_statement) == SQLITE_OK)
                    {
                        for (int i = 0; i < unmanagedTextSize; i++)
                        {
                            Marshal.FreeHGlobal(unmanagedTexts[i]);
                        }
                        unmanagedTextSize = 0;
                        return true;
                    }
                }
            }
            return false;
        }
        public unsafe int BindParameterCount()
        {
            return InteropMethods.sqlite3_bind_parameter_count(m_statement);
        }

        public unsafe string GetTextAt(int index) 
        {
            if (!isvalid)
                return null;
            // sqlite3_column_text16 gives a zero-terminated UTF-16 buffer, and the string
            // constructor copies characters up to that terminator.
            return new string((char *)InteropMethods.sqlite3_column_text16(m_statement, index));
        }

        public unsafe int GetIntAt(int index)
        {
            if (!isvalid)
                return 0;
            return InteropMethods.sqlite3_column_int(m_statement, index);
        }

        public unsafe Int64 GetInt64At(int index)
        {
            if (!isvalid)
                return 0;
            return InteropMethods.sqlite3_column_int64(m_statement, index);
        }

        public unsafe double GetDoubleAt(int index)
        {
            if (!isvalid)
                return 0;
            return InteropMethods.sqlite3_column_double(m_statement, index);
        }

        public unsafe byte[] GetBlobAt(int index)
        {
            if (!isvalid)
                return null;
            int cnt = InteropMethods.sqlite3_column_bytes(m_statement, index);
            // A zero byte count, as for a NULL column or an empty blob, gives null rather than an
            // empty array.
            if (cnt > 0)
            {
                void* ptr = InteropMethods.sqlite3_column_blob(m_statement, index);
                byte[] r = new byte[cnt];
                IntPtr p = new IntPtr(ptr);
                // The bytes are copied into a managed array because the native pointer belongs to
                // SQLite and stays valid only until the statement is stepped, reset or finalized.
                Marshal.Copy(p, r, 0, cnt);
                return r; 
            }
            return null;
        }

        public unsafe bool BindParamInt(int index, int val)
        {
            if (!isvalid)
                return false;
            return InteropMethods.sqlite3_bind_int(m_statement, index, val) == SQLITE_OK ? true : false;
        }

        public unsafe bool BindParamInt64(int index, Int64 val)
        {
            if (!isvalid)
                return false;
            return InteropMethods.sqlite3_bind_int64(m_statement, index, val) == SQLITE_OK ? true : false;
        }

        public unsafe bool BindParamDouble(int index, double val)
        {
            if (!isvalid)
                return false;
            return InteropMethods.sqlite3_bind_double(m_statement, index, val) == SQLITE_OK ? true : false;
        }

        bool IsValid { get { return isvalid; } set { isvalid = value; } }
        protected void Dispose(bool disposing)
        {
            // Only the disposing path releases native resources; calling with false does nothing.
            if (disposing) {
                FreeStatement();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
