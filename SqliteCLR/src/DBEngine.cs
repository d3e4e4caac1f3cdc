/*
 * Wraps a native sqlite3 handle: it creates Statement objects tied to this engine, reports the
 * last inserted row id, and its Dispose runs Dispose(true) and suppresses finalization.
 */
using System;

namespace SqliteCLR
{
    public sealed partial class DBEngine : IDisposable
    {
        public unsafe sqlite3* m_SQLite;
        bool ready = false;
        public Statement PrepareStatement(string statement)
        {
            return new Statement(this, statement);
        }

        public unsafe Int64 LastInsertRowId {
            get {
                // Until IsReady is set true, -1 is returned without querying the native handle.
                if (! ready)
                    return (long)-1;
                return InteropMethods.sqlite3_last_insert_rowid(m_SQLite);
            }
        }
        public bool IsReady { 
            get { return ready; } 
            set { ready = value; } 
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
