/*
 * Brings the business database forward from the version number stored in SystemX row 1 to the
 * number computed from the running assembly's version. A static constructor fills a map from
 * integer keys to upgrade routines. UpgradeDB walks those keys in ascending order and runs each
 * routine whose key is above the stored version and not above the target. Each routine sends its
 * SQL statements through DBUtils and stops at the first failure. A failed routine causes the
 * database file to be deleted, while full success rewrites the stored version number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Utils;
using System.Reflection;
using System.IO;

namespace ZalnoVel.BizService.DataBase
{
    public class DBUpgrade
    {
        /// <summary>
        /// Signature of an upgrade routine, which returns true only when all of its statements
        /// succeeded.
        /// </summary>
        private delegate bool UpgradeWork();

        /// <summary>
        /// Keys are compared against values from CommonUtils.GetVersionNo; the private UpgradeDB
        /// sorts them, so insertion order here does not decide run order.
        /// </summary>
        private static Dictionary<int, UpgradeWork> upgradeWorks = new Dictionary<int, UpgradeWork>();

        /// <summary>
        /// Runs before the first use of the class, so the map is complete before either UpgradeDB
        /// overload reads it.
        /// </summary>
        static DBUpgrade()
        {
            RegisterUpgradeMethods();
        }

        /// <summary>
        /// 注册所有版本更新的回调函数
        /// </summary>
        private static void RegisterUpgradeMethods()
        {
            // Dictionary.Add throws on a repeated key, so each routine needs a distinct key, and a
            // routine that must run after another needs a larger key.
            upgradeWorks.Add(1074795659, FromV1_1ToV1_1_1);
            upgradeWorks.Add(1075843942, FromV1_1_1ToV1_2_0);
            upgradeWorks.Add(1075845429, FromV1_2_0ToV1_2_1);
        }

        /// <summary>
        /// v1.1=(1,1,0)=>v1.1.1=(1,1,1)时，需执行的数据库升级步骤
        /// </summary>
        /// <returns></returns>
        private static bool FromV1_1ToV1_1_1()
        {
            bool result = false;

            string[] sqls = new string[] 
                    {
                        "ALTER TABLE Bookmarks Add COLUMN i_linenum INTEGER default 0;", 
                        "ALTER TABLE Bookmarks Add COLUMN i_countnum INTEGER default 0;", 
                        "ALTER TABLE Bookmarks Add COLUMN i_docoffset INTEGER default 0;", 
                        
                        "ALTER TABLE UserBook Add COLUMN i_linenum INTEGER default 0;",
                        "ALTER TABLE UserBook Add COLUMN i_countnum INTEGER default 0;",
    
                        "ALTER TABLE Configure Add COLUMN d_pagewidth REAL default 0;", 
                        "ALTER TABLE Configure Add COLUMN s_fontfamily TEXT;", 
                        "ALTER TABLE Configure Add COLUMN b_is_scroll_opened BOOLEAN;", 
                        "ALTER TABLE Configure Add COLUMN d_autoscroll_speed REAL;", 
                        "ALTER TABLE Configure Add COLUMN s_pagebackground TEXT;", 
                        "ALTER TABLE Configure Add COLUMN s_pageforeground TEXT;", 
                        "ALTER TABLE Configure Add COLUMN s_titlecolor TEXT;", 
                        "ALTER TABLE Configure Add COLUMN s_slider_lrbtn_color TEXT;", 
                        "ALTER TABLE Configure Add COLUMN s_slider_rrbtn_color TEXT;", 
                        "ALTER TABLE Configure Add COLUMN s_slider_thumb_color TEXT;", 
                        "ALTER TABLE Configure Add COLUMN i_lastread_rpid INTEGER default 0;",
                        "ALTER TABLE Configure Add COLUMN i_lastread_bookid INTEGER default 0;",
                        "ALTER TABLE Configure Add COLUMN s_flipstyle TEXT;"
                    };

            // Statements run in array order, and the loop stops at the first one that reports
            // failure, so the routine returns false without running the rest.
            foreach (string sql in sqls)
            {
                result = DBUtils.Excute(sql);

                if (!result) break;
            }

            return result;
        }


        /// <summary>
        /// v1.1.1=(1,1,1)=>v1.2.0=(1,2,0)时，需执行的数据库升级步骤
        /// </summary>
        /// <returns></returns>
        private static bool FromV1_1_1ToV1_2_0()
        {
            bool result = false;

            // Order in this array matters: the UPDATE of UserBook.b_chapter_info_exists comes
            // after the ALTER that adds the column. The last statement remaps positive bookmark
            // line numbers, e.g. 5 becomes 5*2-1 = 9, while 0 stays 0.
            string[] sqls = new string[]
            {
                "ALTER TABLE Chapter ADD COLUMN i_status    INTEGER ", 
                "ALTER TABLE Chapter ADD COLUMN s_updatemd5 TEXT    ", 
                "ALTER TABLE Device  ADD COLUMN i_bmaxtag   INTEGER default 0;", 
                
                "ALTER TABLE User ADD COLUMN long_shelfupdatetag INTEGER default 0;", 
                
                "ALTER TABLE UserBook ADD  COLUMN b_is_subscribed       BOOLEAN;",
                "ALTER TABLE UserBook ADD  COLUMN b_chapter_info_exists BOOLEAN;",
                "ALTER TABLE UserBook ADD  COLUMN i_read_percent        INTEGER;",
                "ALTER TABLE UserBook ADD  COLUMN l_inserttag           INTEGER  default -1;",
                "ALTER TABLE UserBook ADD  COLUMN l_updatetag           INTEGER;",
                "ALTER TABLE UserBook ADD  COLUMN s_chaptertag          TEXT;",
                "ALTER TABLE UserBook ADD  COLUMN i_newchaptercount     INTEGER;",
                "ALTER TABLE UserBook ADD  COLUMN s_authcode            TEXT;",
                
                "ALTER TABLE Book ADD COLUMN b_detaildownloaded BOOLEAN default 1;",
                
                "update Configure set s_fontfamily='方正兰亭黑体';",
                
                "UPDATE UserBook SET b_chapter_info_exists = 1 WHERE EXISTS(SELECT Book.i_bookid FROM Book WHERE Book.i_bookid = UserBook.i_bookid AND Book.i_rpid = UserBook.i_rpid AND Book.b_chapter_info_exists = 1);",
                "UPDATE Bookmarks SET i_docoffset =0;",
                "UPDATE Bookmarks SET i_linenum = i_linenum * 2 - 1 where i_linenum > 0;"
            };

            foreach (string sql in sqls)
            {
                result = DBUtils.Excute(sql);

                if (!result) break;
            }

            return result;
        }

        /// <summary>
        /// v1.2.0=(1,2,0)=>v1.2.1=(1,2,1)时，需执行的数据库升级步骤
        /// </summary>
        /// <returns></returns>
        private static bool FromV1_2_0ToV1_2_1()
        {
            bool result = false;

            // The new i_authcount column is filled for every UserBook row with the count of
            // UserChapter rows that share its s_sdid and i_bookid, have b_ordered = 1 and have a
            // non-null s_decrypt_key; e.g. three such rows give 3.
            string[] sqls = new string[]
            {
                "ALTER TABLE UserBook ADD  COLUMN i_authcount            INTEGER default 0;",                 
                "ALTER TABLE Chapter ADD  COLUMN b_md5_valid            BOOLEAN default 1;",

                //rebuild authcount
                "UPDATE UserBook SET i_authcount = (SELECT COUNT(*) FROM UserChapter uc WHERE uc.s_sdid = UserBook.s_sdid AND uc.i_bookid = UserBook.i_bookid AND uc.b_ordered = 1 AND uc.s_decrypt_key IS NOT NULL)",

                //remove unuse sha1key
                "UPDATE Chapter SET s_sha1key = ''"
            };

            // After this loop, AnalysisLog is cleared in the database registered as log. Because
            // of the && short-circuit, this happens only if every statement above succeeded, and
            // its outcome then becomes the routine's result.
            foreach (string sql in sqls)
            {
                result = DBUtils.Excute(sql);

                if (!result) break;
            }

            //clear logs
            result = result && DBUtils.Excute("DELETE FROM AnalysisLog", dbId:"log");

            return result;
        }


        /// <summary>
        /// Example with the registered keys: from = 1075843942 and to = 1075845429 skips the first
        /// two keys, runs FromV1_2_0ToV1_2_1 and ends. When from is above to, each key is either
        /// skipped or beyond to, so nothing runs and result stays true.
        /// </summary>
        private static bool UpgradeDB(
            long from, //当前版本
            long to //目标版本
            )
        {
            bool result = true;

            // Equal versions return true at once, and the SystemX row is not rewritten.
            if (from == to) return result;

            var works = upgradeWorks.OrderBy(a => a.Key);
            foreach (var work in works)
            {
                if (work.Key <= from) continue; //skip

                if (work.Key > from && work.Key <= to)
                {
                    result = work.Value();
                }
                else if (work.Key > to)
                {
                    break; //out of target version, stop.
                }

                //upgrade failed, remove the db, re install
                if (!result)
                {
                    // At the first failing routine, the file at GlobalData.BizDBFilePath is
                    // deleted and any exception from the delete is ignored. False is then returned
                    // at once, so later routines do not run and the stored version is left
                    // unchanged.
                    try
                    {
                        File.Delete(GlobalData.BizDBFilePath);
                    }
                    catch (Exception) { }
                    return result;
                }
            }

            if (result)
            {
                // The stored version is taken from the running assembly, not from the to argument.
                // An exception while setting or saving it is caught, so the method still returns
                // true.
                var sys = DBUtils.FetchById<SystemX>(1);
                try
                {
                    sys.DBVersionNo = CommonUtils.GetVersionNo(Assembly.GetExecutingAssembly().GetName().Version);
                    DBUtils.Update(sys);
                }
                catch (Exception) { }
            }

            return result;
        }

        /// <summary>
        /// DBUtils.UpgradeDB calls this after AddDBVersion, which inserts SystemX row 1 if it is
        /// missing.
        /// </summary>
        public static bool UpgradeDB()
        {
            var sys = DBUtils.FetchById<SystemX>(1);

            long currentVersion = sys.DBVersionNo;
            long targetVersion = CommonUtils.GetVersionNo(Assembly.GetExecutingAssembly().GetName().Version);

            return UpgradeDB(currentVersion, targetVersion);
        }
    }
}
