using System;
using System.Text;

namespace SqliteCLR
{
    /// <summary>
    /// Opening and closing the database file, transactions and WAL checkpoints.
    /// </summary>
    public sealed partial class DBEngine
    {
        private const int SQLITE_OK = 0;
        private readonly object transactionLock = new object();
        private int transactionDepth;

        /// <summary>
        /// Opens (or creates) the database file in WAL mode; IsReady tells whether it opened.
        /// </summary>
        public unsafe DBEngine(string path)
        {
            sqlite3* db;
            if (InteropMethods.sqlite3_open16(path, out db) != SQLITE_OK)
            {
                InteropMethods.sqlite3_close(db);
                return;
            }
            m_SQLite = db;
            Exec("PRAGMA journal_mode=WAL;");
            ready = true;
        }

        ~DBEngine()
        {
            Dispose(false);
        }

        private unsafe void Dispose(bool disposing)
        {
            if (m_SQLite != null)
            {
                InteropMethods.sqlite3_close(m_SQLite);
                m_SQLite = null;
                ready = false;
            }
        }

        /// <summary>
        /// Starts a transaction, or a savepoint inside the one already open, so that a caller may
        /// wrap work that begins and commits its own.
        /// </summary>
        public void Begin()
        {
            lock (transactionLock)
            {
                transactionDepth++;
                Exec("SAVEPOINT level" + transactionDepth + ";");
            }
        }

        public void Commit()
        {
            lock (transactionLock)
            {
                if (transactionDepth > 0)
                {
                    Exec("RELEASE level" + transactionDepth + ";");
                    transactionDepth--;
                }
            }
        }

        /// <summary>
        /// Undoes the work since the matching Begin; an outer transaction goes on.
        /// </summary>
        public void Rollback()
        {
            lock (transactionLock)
            {
                if (transactionDepth > 0)
                {
                    Exec("ROLLBACK TO level" + transactionDepth + ";");
                    Exec("RELEASE level" + transactionDepth + ";");
                    transactionDepth--;
                }
            }
        }

        public unsafe void CheckPoint()
        {
            if (ready)
            {
                InteropMethods.sqlite3_wal_checkpoint(m_SQLite, IntPtr.Zero);
            }
        }

        private unsafe bool Exec(string sql)
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(sql + "\0");
            return InteropMethods.sqlite3_exec(m_SQLite, utf8, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) == SQLITE_OK;
        }
    }
}
