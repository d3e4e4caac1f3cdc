/*
 * Declares the P/Invoke entry points into the native sqlite3 library, with two empty structs
 * serving as typed opaque handles that are only ever used through pointers. Opening a database
 * yields a sqlite3* that every database call takes. Preparing SQL yields a sqlite3_stmt* that the
 * step, reset, bind and column calls take. finalize releases a statement and close releases the
 * database. Every call uses cdecl, and only the open16 and prepare16_v2 imports marshal their
 * strings as UTF-16.
 */
using System;
using System.Runtime.InteropServices;

namespace SqliteCLR
{
    /// <summary>
    /// Opaque handle of an open database in the native library.
    /// </summary>
    public struct sqlite3
    {
    }

    /// <summary>
    /// Opaque handle of a prepared statement in the native library.
    /// </summary>
    public struct sqlite3_stmt
    {
    }

    /// <summary>
    /// The functions of the sqlite3 C library that the engine and its statements call.
    /// </summary>
    internal static unsafe class InteropMethods
    {
        /// <summary>
        /// The runtime resolves this bare name with its usual native library search and adds the
        /// platform's file extension.
        /// </summary>
        private const string Library = "sqlite3";

        /// <summary>
        /// CharSet.Unicode passes filename as UTF-16, which matches the 16 variant. The int result
        /// is a sqlite result code, where 0 means success.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern int sqlite3_open16(string filename, out sqlite3* db);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_close(sqlite3* db);

        /// <summary>
        /// The SQL arrives as a raw byte array that sqlite reads as a C string. The caller must
        /// therefore supply UTF-8 bytes ending in a zero byte. callback, arg and errmsg are plain
        /// pointers, so IntPtr.Zero can be passed for each of them.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_exec(sqlite3* db, byte[] sql, IntPtr callback, IntPtr arg, IntPtr errmsg);

        /// <summary>
        /// A null dbName pointer asks sqlite to checkpoint every attached database.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_wal_checkpoint(sqlite3* db, IntPtr dbName);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern long sqlite3_last_insert_rowid(sqlite3* db);

        /// <summary>
        /// nByte is a byte count, not a character count. A negative value makes sqlite read up to
        /// the terminator that the marshaled string carries. Passing IntPtr.Zero for tail skips
        /// reporting any unparsed rest of the SQL.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern int sqlite3_prepare16_v2(sqlite3* db, string sql, int nByte, out sqlite3_stmt* stmt, IntPtr tail);

        /// <summary>
        /// Every prepared statement must be finalized before sqlite3_close. While statements are
        /// still open, close reports the database as busy.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_finalize(sqlite3_stmt* stmt);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_step(sqlite3_stmt* stmt);

        /// <summary>
        /// reset rewinds a statement so it can run again, but its bound values stay in place.
        /// sqlite3_clear_bindings is the call that sets them back to NULL.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_reset(sqlite3_stmt* stmt);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_clear_bindings(sqlite3_stmt* stmt);

        /// <summary>
        /// Bind indexes are 1-based, so a statement with this count accepts indexes 1 through
        /// count.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_bind_parameter_count(sqlite3_stmt* stmt);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_bind_int(sqlite3_stmt* stmt, int index, int value);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_bind_int64(sqlite3_stmt* stmt, int index, long value);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_bind_double(sqlite3_stmt* stmt, int index, double value);

        /// <summary>
        /// text is a raw pointer and nBytes is its length in bytes. If the destructor argument is
        /// zero, sqlite does not copy the text, so the memory must stay valid until the parameter
        /// is rebound or the statement is finalized.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_bind_text16(sqlite3_stmt* stmt, int index, IntPtr text, int nBytes, IntPtr destructor);

        /// <summary>
        /// Column indexes are 0-based, unlike bind indexes. The returned pointer is owned by sqlite
        /// and stays valid only until the next step, reset or finalize, so the text must be copied
        /// out before then.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void* sqlite3_column_text16(sqlite3_stmt* stmt, int index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_column_int(sqlite3_stmt* stmt, int index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern long sqlite3_column_int64(sqlite3_stmt* stmt, int index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double sqlite3_column_double(sqlite3_stmt* stmt, int index);

        /// <summary>
        /// The result is the size in bytes of the value's current form. Calling it after
        /// sqlite3_column_blob or sqlite3_column_text16 measures the form that call returned.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int sqlite3_column_bytes(sqlite3_stmt* stmt, int index);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void* sqlite3_column_blob(sqlite3_stmt* stmt, int index);
    }
}
