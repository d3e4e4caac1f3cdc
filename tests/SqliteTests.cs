/*
 * Tests the SQLite wrapper directly on a fresh temporary database file. It checks that int,
 * 64-bit, real and text values round-trip through bound parameters and getters. It also checks how
 * nested Begin/Commit/Rollback calls add up, counting rows with the two helpers.
 */
using System.IO;
using SqliteCLR;
using Xunit;

namespace ZalnoVel.Tests
{
    public class SqliteTests
    {
        /// <summary>
        /// Helper that asserts the count query yields a row and returns that count.
        /// </summary>
        private static int Count(DBEngine engine)
        {
            using (Statement stmt = engine.PrepareStatement("select count(*) from t;"))
            {
                Assert.True(stmt.GetNextRow());
                return stmt.GetIntAt(0);
            }
        }

        private static void Insert(DBEngine engine, int i)
        {
            using (Statement stmt = engine.PrepareStatement("insert into t(i) values(?);"))
            {
                // Parameter indexes are 1-based, as in SQLite.
                stmt.BindParamInt(1, i);
                Assert.True(stmt.Execute());
            }
        }

        [Fact]
        public void RowsKeepEveryBoundTypeAndNestedTransactionsCommitAtTheOuterEnd()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
            using (DBEngine engine = new DBEngine(path))
            {
                Assert.True(engine.IsReady);
                Assert.True(engine.PrepareStatement("create table t(i integer, l integer, d real, s text);").Execute());
                using (Statement stmt = engine.PrepareStatement("insert into t values(?,?,?,?);"))
                {
                    // Each Bind call returns a bool, so && fails the assert at the first bind that
                    // fails.
                    Assert.True(stmt.BindParamInt(1, 42) && stmt.BindParamInt64(2, 1L << 40)
                        && stmt.BindParamDouble(3, 2.5) && stmt.BindParamText(4, "第一章 Start"));
                    Assert.True(stmt.Execute());
                }
                // The first row of a new table gets rowid 1.
                Assert.Equal(1, engine.LastInsertRowId);
                using (Statement stmt = engine.PrepareStatement("select i, l, d, s from t;"))
                {
                    Assert.True(stmt.GetNextRow());
                    Assert.Equal(42, stmt.GetIntAt(0));
                    // 1L << 40 is beyond int range, so it needs the 64-bit bind and getter.
                    Assert.Equal(1L << 40, stmt.GetInt64At(1));
                    Assert.Equal(2.5, stmt.GetDoubleAt(2));
                    Assert.Equal("第一章 Start", stmt.GetTextAt(3));
                    Assert.False(stmt.GetNextRow());
                }

                engine.Begin();
                Insert(engine, 1);
                // Inner Begin/Commit and Begin/Rollback pairs nest inside the outer transaction.
                // Only row 3 is undone, so after the outer Commit the count is 3: row 42 plus rows
                // 1 and 2.
                engine.Begin();
                Insert(engine, 2);
                engine.Commit();
                engine.Begin();
                Insert(engine, 3);
                engine.Rollback();
                engine.Commit();
                Assert.Equal(3, Count(engine));

                // A lone Rollback discards row 4, so the count stays 3.
                engine.Begin();
                Insert(engine, 4);
                engine.Rollback();
                Assert.Equal(3, Count(engine));
            }
        }
    }
}
