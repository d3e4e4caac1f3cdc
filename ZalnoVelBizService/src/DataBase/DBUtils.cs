/*
 * Static access layer over one or more Database objects, each registered under a string id; "biz"
 * is used whenever a call omits the id. InitAsync must run first: it creates and initializes every
 * database, then creates the biz indexes and runs the schema upgrade. The remaining members
 * forward add, update, delete, fetch, count, raw SQL, transaction and checkpoint calls to the
 * database chosen by id. The batch helpers return early on empty input. An id that was never
 * registered makes the dictionary indexer throw KeyNotFoundException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Utils;
using System.Reflection;

namespace ZalnoVel.BizService.DataBase
{
    public static class DBUtils
    {
        /// <summary>
        /// Default database id for every overload without a dbId; the map given to InitAsync must
        /// contain this key.
        /// </summary>
        private const string BIZ_ID = "biz";

        /// <summary>
        /// 数据库实例。
        /// </summary>
        private static IDictionary<string, Database> IdToDB = new Dictionary<string, Database>();

        /// <summary>
        /// 初始化
        /// </summary>
        public static void InitAsync(IDictionary<string, string> dbs)
        {
            // Each pair gives an id and the second Database constructor argument. Because it
            // assigns through the indexer, a repeated id replaces the earlier entry.
            foreach (var kv in dbs)
            {
                var db = new Database(kv.Key, kv.Value);

                IdToDB[kv.Key] = db;

                db.InitDatabase();
            }

            // These run only after the loop, once all databases are registered: both use the biz
            // entry, and the upgrade's log cleanup uses the entry registered as log.
            CreateIndex();

            UpgradeDB();
        }

        /// <summary>
        /// 释放
        /// </summary>
        public static void Dispose()
        {
            // Disposes each database but leaves its entry in IdToDB.
            foreach (var db in IdToDB.Values)
            {
                db.Dispose();
            }
        }

        /// <summary>
        /// 写入Wal中内容到db文件中
        /// </summary>
        public static void Sqlite3WalCheckpoint()
        {
            // Checkpoints every registered Database object, unlike CheckPoint, which addresses one
            // database through its DbEngine.
            foreach (var db in IdToDB.Values)
            {
                db.Sqlite3WalCheckpoint();
            }
        }

        /// <summary>
        /// A missing SystemX row gives -1 as the stored version. On the upgrade path, AddDBVersion
        /// inserts a missing row 1 carrying the code version, so DBUpgrade then sees equal versions
        /// and runs no routines. If the upgrade fails, the method returns before adding the Device,
        /// adding the default user and clearing the first-run flag.
        /// </summary>
        private static void UpgradeDB()
        {
            var sys = DBUtils.FetchById<SystemX>(1);

            long dbVersion = sys == null ? -1 : sys.DBVersionNo;
            long codeVersion = CommonUtils.GetVersionNo(Assembly.GetExecutingAssembly().GetName().Version);

            if (DBService.IsFirstRun() || dbVersion != codeVersion)
            {
                AddDBVersion();
                if (!DBUpgrade.UpgradeDB())
                {
                    return;
                }
                DBService.AddIfNotExist<Device>();
                AddDefaultUser(); //添加默认用户
                DBService.UpdateFirstRun(false);
            }
        }

        private static void CreateIndex()
        {
            // Each unique index uses if not exists, so this block can run on every start. None of
            // the boolean results here are checked, so one failing statement does not stop the
            // rest.
            Excute("create unique index if not exists chapter_index on chapter(i_bookid, i_rpid, i_chapterid);");
            Excute("create unique index if not exists book_index on book(i_bookid, i_rpid);");
            Excute("create unique index if not exists user_book_index on userbook(s_sdid, i_bookid, i_rpid);");
            Excute("create unique index if not exists user_chapter_index on userchapter(s_sdid, i_bookid, i_rpid, i_chapterid);");
            Excute("create unique index if not exists user_index on user(s_sdid);");

            // These two drops have no if exists clause; as with the rest of this block, their
            // outcome is ignored.
            Excute("drop index bookmark_localtext_index;");
            Excute("drop index bookmarks_index;");

            Excute("create unique index if not exists configure_index on configure(s_user_id);");
            Excute("create unique index if not exists localbook_index on localbook(s_filepath, s_bookname);");
        }

        /// <summary>
        /// This method only inserts: an existing row 1 with a positive Id is left as is, even if
        /// its stored version is older. When the row is missing, a new object from Table.Instance
        /// is used, and it is inserted with the code version while its Id is not positive.
        /// </summary>
        internal static void AddDBVersion()
        {
            SystemX ent = DBUtils.FetchById<SystemX>(1);
            if (ent == null)
            {
                ent = GetTable<SystemX>().Instance as SystemX;
            }
            if (ent.Id <= 0)
            {
                ent.DBVersionNo = CommonUtils.GetVersionNo(Assembly.GetExecutingAssembly().GetName().Version);
                DBUtils.Add(ent);
            }
        }

        /// <summary>
        /// Adds the fixed Default user only when no User row with id 1 exists, so repeated startups
        /// add it once.
        /// </summary>
        internal static void AddDefaultUser()
        {
            TableBase ent = DBUtils.FetchById<User>(1);
            if (ent == null)
            {
                DBUtils.Add(new User { Token = "Default-000000", SDID = "000000", PtId = "Default", NickName = "Default", Level = 0, Balance = 0, CouponAmount = 0, IsFirstLogin = true });
            }
        }

        /// <summary>
        /// 获取表信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        internal static Table GetTable<T>()
            where T : TableBase
        {
            // Always resolves against the biz database; there is no dbId overload.
            return IdToDB[BIZ_ID].GetTable<T>();
        }

        /// <summary>
        /// 牺牲代码风格来节省代码量
        /// </summary>
        internal static int Count<T>()
        {
            // The no-condition overloads pass an empty condition and a null parameter list.
            return Count<T>("", null, BIZ_ID);
        }
        internal static int Count<T>(string dbId)
        {
            return Count<T>("", null, dbId);
        }
        /// <summary>
        /// 指定了条件后用于计数。
        /// </summary>
        internal static int Count<T>(string where, IList<object> parameters)
        {
            return Count<T>(where, parameters, BIZ_ID);
        }
        /// <summary>
        /// Every Count overload ends here.
        /// </summary>
        internal static int Count<T>(string where, IList<object> parameters, string dbId)
        {
            return IdToDB[dbId].Count<T>(where, parameters);
        }

        /// <summary>
        /// 添加实体。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        internal static int Add<T>(T entity) where T : TableBase
        {
            return Add<T>(entity, BIZ_ID);
        }
        internal static void BatchAdd<T>(ICollection<T> entities) where T : TableBase
        {
            BatchAdd<T>(entities, BIZ_ID);
        }
        internal static int Add<T>(T entity, string dbId) where T : TableBase
        {
            return IdToDB[dbId].Add(entity);
        }
        internal static void BatchAdd<T>(ICollection<T> entities, string dbId) where T : TableBase
        {
            // Null or empty input returns without touching the database, so callers need no guard.
            if (entities == null || entities.Count == 0) return;
            IdToDB[dbId].BatchAdd(entities);
        }

        /// <summary>
        /// 更新实体。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        internal static bool Update<T>(T entity) where T : TableBase
        {
            return Update<T>(entity, BIZ_ID);
        }
        internal static bool Update<T>(T entity, string dbId) where T : TableBase
        {
            return IdToDB[dbId].Update(entity);
        }
        internal static bool BatchUpdate<T>(ICollection<T> entities) where T : TableBase
        {
            return BatchUpdate<T>(entities, BIZ_ID);
        }
        internal static bool BatchUpdate<T>(ICollection<T> entities, string dbId) where T : TableBase
        {
            // Null or empty input counts as success and returns true without calling the database;
            // BatchDelete follows the same rule.
            if (entities == null || entities.Count == 0) return true;
            return IdToDB[dbId].BatchUpdate(entities);
        }

        /// <summary>
        /// 删除实体。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        internal static bool Delete<T>(T entity) where T : TableBase
        {
            return Delete<T>(entity, BIZ_ID);
        }
        internal static bool Delete<T>(T entity, string dbId) where T : TableBase
        {
            return IdToDB[dbId].Delete(entity);
        }
        internal static bool BatchDelete<T>(ICollection<T> entities) where T : TableBase
        {
            return BatchDelete<T>(entities, BIZ_ID);
        }
        internal static bool BatchDelete<T>(ICollection<T> entities, string dbId) where T : TableBase
        {
            if (entities == null || entities.Count == 0) return true;

            return IdToDB[dbId].BatchDelete(entities);
        }
        /// <summary>
        /// Deletes by condition rather than by entity, passing the where text and parameters to
        /// DeleteWithCondition on the chosen database.
        /// </summary>
        internal static bool Delete<T>(string where, IList<object> parameters) where T : TableBase
        {
            return Delete<T>(where, parameters, BIZ_ID);
        }
        internal static bool Delete<T>(string where, IList<object> parameters, string dbId) where T : TableBase
        {
            return IdToDB[dbId].DeleteWithCondition<T>(where, parameters);
        }

        /// <summary>
        /// 通过id查询实体。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        internal static T FetchById<T>(int id)
            where T : TableBase
        {
            return FetchById<T>(id, BIZ_ID);
        }
        internal static T FetchById<T>(int id, string dbId)
            where T : TableBase
        {
            // Callers in this code, such as UpgradeDB and AddDefaultUser, treat a null result as a
            // missing row.
            return IdToDB[dbId].Select<T>(id);
        }

        /// <summary>
        /// 取得所有的给定类型的实体。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        internal static IList<T> FetchAll<T>()
            where T : TableBase
        {
            return FetchAll<T>(BIZ_ID);
        }
        internal static IList<T> FetchAll<T>(string dbId)
            where T : TableBase
        {
            return IdToDB[dbId].SelectAll<T>();
        }

        /// <summary>
        /// 通过条件查询一组实体。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="where"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        internal static IList<T> Fetch<T>(string where)
            where T : TableBase
        {
            // Every Fetch overload ends in SelectWithCondition; those without a parameters
            // argument pass null.
            return Fetch<T>(where, null, BIZ_ID);
        }
        internal static IList<T> Fetch<T>(string where, IList<object> parameters) where T : TableBase
        {
            return Fetch<T>(where, parameters, BIZ_ID);
        }
        internal static IList<T> Fetch<T>(string where, string dbId) where T : TableBase
        {
            return Fetch<T>(where, null, dbId);
        }
        internal static IList<T> Fetch<T>(string where, IList<object> parameters, string dbId)
            where T : TableBase
        {
            return IdToDB[dbId].SelectWithCondition<T>(where, parameters);
        }

        /// <summary>
        /// 通过条件查询，要求只返回查询到的一条对象或者null，返回多个将抛出异常。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="where"></param>
        /// <returns></returns>
        internal static T FetchUnique<T>(string where) where T : TableBase
        {
            return FetchUnique<T>(where, null, BIZ_ID);
        }
        internal static T FetchUnique<T>(string where, IList<object> parameters) where T : TableBase
        {
            return FetchUnique<T>(where, parameters, BIZ_ID);

        }
        internal static T FetchUnique<T>(string where, string dbId) where T : TableBase
        {
            return FetchUnique<T>(where, null, dbId);

        }
        internal static T FetchUnique<T>(string where, IList<object> parameters, string dbId) where T : TableBase
        {
            // The whole result list is read before checking it: more than one row throws, no rows
            // gives null, and exactly one row is returned. E.g. a condition matching two users
            // throws rather than picking one.
            IList<T> rvs = IdToDB[dbId].SelectWithCondition<T>(where, parameters);
            if (rvs.Count > 1)
                throw new Exception("FetchUnique查询返回多个对象，查询类型");

            return rvs.Count == 0 ? null : rvs[0];
        }

        /// <summary>
        /// 执行sql语句。
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        internal static bool Excute(string sql, string dbId)
        {
            // Returns the database's success flag. DBUpgrade relies on this flag to stop an
            // upgrade, and uses the log id to clear AnalysisLog.
            return IdToDB[dbId].Execute(sql);
        }
        internal static bool Excute(string sql)
        {
            return IdToDB[BIZ_ID].Execute(sql);
        }

        /// <summary>
        ///开始事务。
        /// </summary>
        internal static void Begin(string dbId)
        {
            // Begin, Commit and RollBack reach the DbEngine of the database chosen by dbId (biz
            // when omitted), so a transaction should be opened and ended with the same id.
            IdToDB[dbId].DbEngine.Begin();
        }
        internal static void Begin()
        {
            IdToDB[BIZ_ID].DbEngine.Begin();
        }

        /// <summary>
        /// 提交事务。
        /// </summary>
        internal static void Commit(string dbId)
        {
            IdToDB[dbId].DbEngine.Commit();
        }
        internal static void Commit()
        {
            IdToDB[BIZ_ID].DbEngine.Commit();
        }

        /// <summary>
        /// 回滚事务。
        /// </summary>
        internal static void RollBack(string dbId)
        {
            IdToDB[dbId].DbEngine.Rollback();
        }
        internal static void RollBack()
        {
            IdToDB[BIZ_ID].DbEngine.Rollback();
        }
        internal static void CheckPoint(string dbId)
        {
            // Checkpoints one database through its DbEngine, whereas Sqlite3WalCheckpoint goes to
            // every registered Database object.
            IdToDB[dbId].DbEngine.CheckPoint();
        }

        internal static void CheckPoint()
        {
            IdToDB[BIZ_ID].DbEngine.CheckPoint();
        }
    }
}
