/*
 * Reads and writes the app's local database through DBUtils for users, books, shelf entries
 * (UserBook), chapters, per-user chapter keys (UserChapter), bookmarks, analysis logs, local text
 * files, coupons and the single-row settings and device tables. Most queries build a where
 * fragment with ? placeholders and a parameter list whose order must match those placeholders one
 * for one. A few statements are built as literal SQL, with text passed through SqlText and id
 * lists through SqlIdList. Books and chapters are found by the pair rpId and bookId, plus
 * chapterId for chapters, and per-user rows add the sdid. Server replies come in through
 * CopyMsgToTable, AddOrUpdateUserBooks, UpdateBookChapters and SaveBookChapterUrls, which compare
 * server lists with local rows and then insert, update or delete in batches.
 */
using System.Collections.Generic;
using System.Linq;
using ZalnoVel.BizModel.Entity;
using System.Text;
using Qualarel.Api.Entity;
using ZalnoVel.Common.Datas;
using System;
using System.Reflection;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.DataBase
{
    /// <summary>
    /// 提供UI层对数据库的常规数据访问。
    /// </summary>
    public static class DBService
    {
        #region 用户
        /// <summary>
        /// Looks up the user whose sdid equals ApiPoolData.Instance.SDID at the moment of the call,
        /// so the result follows whatever that shared instance holds. The FetchUnique result is
        /// returned unchanged, and handling a missing row is left to the caller.
        /// </summary>
        public static User CurrentUser()
        {
            string sdid = ApiPoolData.Instance.SDID;
            string whereCtl = " s_sdid = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.FetchUnique<User>(whereCtl, param);
        }

        /// <summary>
        /// Saves any User it is given, not only the current one. For an existing row it returns the
        /// result of Update. For a new row it returns whether Add gave back a value above 0.
        /// </summary>
        public static bool UpdateCurrentUser(User user)
        {
            // An Id above 0 means the row already exists, so it is updated. Otherwise it is
            // inserted.
            if (user.Id > 0)
            {
                return DBUtils.Update<User>(user);
            }
            else
            {
                return DBUtils.Add<User>(user) > 0;
            }
        }

        public static IList<User> FetchAllUsers()
        {
            return DBUtils.FetchAll<User>();
        }

        /// <summary>
        /// Clears IsBinded on the user with this sdid and writes the row back. The user must exist,
        /// because the flag is set on the fetched object without a null check, and the result of
        /// Update is not returned.
        /// </summary>
        public static void SetUserUnbind(string sdid)
        {
            User tmpUser = FetchUserBySDID(sdid);
            tmpUser.IsBinded = false;
            DBUtils.Update<User>(tmpUser);
        }

        public static User FetchUserBySDID(string sdid)
        {
            string whereCtl = " s_sdid = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.FetchUnique<User>(whereCtl, param);
        }

        /// <summary>
        /// Counts by fetching every bound user row and taking the size of the list. The flag is
        /// compared with the literal true in the where text instead of going through a placeholder.
        /// </summary>
        public static int FetchBindedUserCount()
        {
            string whereCtl = " b_isbinded = true";
            return DBUtils.Fetch<User>(whereCtl).Count;
        }

        public static User GetDefaultUser()
        {
            IList<object> param = new List<object>();
            // The default user is the row with sdid "000000".
            param.Add("000000");
            return DBUtils.FetchUnique<User>(" s_sdid = ?", param);
        }
        #endregion


        #region SystemX
        /// <summary>
        /// Generic form of the insert-or-update rule that UpdateCurrentUser applies to User. An Id
        /// above 0 updates the existing row, and any other Id inserts a new one. For an insert,
        /// success means Add returned a positive value.
        /// </summary>
        public static bool UpdateTable<T>(T table) where T : TableBase
        {
            if (table.Id > 0)
            {
                return DBUtils.Update<T>(table);
            }
            else
            {
                return DBUtils.Add<T>(table) > 0;
            }
        }


        /// <summary>
        /// 除非出现极端情况，否则不推荐调用本方法，本方法没办法确认初始化数据是否正常
        /// </summary>
        public static void AddIfNotExist<T>() where T : TableBase
        {
            // The settings-style tables keep their single row at id 1. When it is missing, a
            // default instance from GetTable is inserted.
            TableBase table = DBUtils.FetchById<T>(1);
            // FetchById returning null means there is no row at id 1, so a fresh default instance
            // from GetTable is used instead.
            if (table == null)
            {
                table = DBUtils.GetTable<T>().Instance;
            }
            // A row fetched from the table has a positive Id and is skipped. Only an instance with
            // Id 0 or below reaches Add, so the row at id 1 is not inserted a second time.
            if (table.Id <= 0)
            {
                // Add receives TableBase as its type argument even though the object is a T
                // instance, and its return value is not checked here.
                DBUtils.Add<TableBase>(table);//目前找不到办法让相对合理的办法创建数据
            }
        }
        #endregion

        #region Device

        /// <summary>
        /// Reads the certificate column of device row 1 and returns it decrypted. When that row is
        /// absent the method returns null rather than an empty string.
        /// </summary>
        public static string GetDeviceCert()
        {
            Device device = DBUtils.FetchById<Device>(1);
            if (device != null)
            {

                return ProtectData.DecryptData(device.Certificate);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A return of 0 means either that the stored tag is zero or that device row 1 does not
        /// exist. Callers cannot tell the two cases apart.
        /// </summary>
        public static int GetBMaxTag()
        {
            Device device = DBUtils.FetchById<Device>(1);
            if (device != null)
            {
                return device.BMaxTag;
            }

            return 0;
        }

        /// <summary>
        /// Returns false only when device row 1 is missing, and otherwise the result of Update.
        /// Example: with a stored tag of 5, a btag of 3 keeps 5 and a btag of 9 stores 9.
        /// </summary>
        public static bool SaveBMaxTag(int btag)
        {
            Device device = DBUtils.FetchById<Device>(1);
            if (device != null)
            {
                // The stored tag only ever increases. A smaller btag still triggers a save of the
                // unchanged row.
                if (device.BMaxTag < btag)
                {
                    device.BMaxTag = btag;
                }
                return DBUtils.Update<Device>(device);
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 将网络消息更新至本地数据库
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="msg"></param>
        /// <param name="model"></param>
        /// <param name="additionalProperty"></param>
        /// <param name="additionalValue"></param>
        public static void CopyMsgToTable<T>(T msg, Type model, PropertyInfo additionalProperty = null, object additionalValue = null) where T : ProtoBuf.IExtensible
        {
            // Dispatch uses the static type argument T, not the runtime type of msg, and then the
            // model type. Any pair of message and model not handled below does nothing and raises
            // no error.
            Type type = typeof(T);
            if (type == typeof(Api_RegistResponse))
            {
                Api_RegistResponse registResponse = (msg as Api_RegistResponse);
                if (model == typeof(User))
                {

                    // Registration always inserts a new user without checking for an existing
                    // sdid, and marks the user as logging in for the first time.
                    User usr = (DBUtils.GetTable<User>().Instance) as User;
                    // PtId and OAuserID both take their value from the response's oauserid field.
                    // The same pairing is used in the login branch below.
                    usr.Expire = registResponse.expire;
                    usr.SDID = registResponse.sdid;
                    usr.PtId = registResponse.oauserid;
                    usr.OAuserID = registResponse.oauserid;
                    usr.IsFirstLogin = true;
                    // The optional extra property is set after the response fields, so it can
                    // override any of them.
                    if (additionalProperty != null)
                    {
                        additionalProperty.SetValue(usr, additionalValue, null);
                    }
                    // The insert result is not checked, and a user that already has this sdid is
                    // not looked up first.
                    DBUtils.Add(usr);
                }
                else if (model == typeof(Device))
                {
                    // A row the start did not make is made here, so the certificate is kept.
                    AddIfNotExist<Device>();
                    // The row is fetched again after AddIfNotExist, so it has the Id the database
                    // assigned and the Update below targets the stored row.
                    Device device = DBUtils.FetchById<Device>(1);
                    if (device != null)
                    {
                        // The certificate is stored encrypted and read back through
                        // ProtectData.DecryptData in GetDeviceCert.
                        device.Certificate = ProtectData.EncryptData(registResponse.certificate);
                    }
                    DBUtils.Update<Device>(device);
                }

            }
            else if (type == typeof(Api_LoginResponse))
            {
                // Login replies only create or refresh the User row. A login message passed with
                // any other model type is ignored.
                Api_LoginResponse loginResponse = (msg as Api_LoginResponse);

                if (model == typeof(User))
                {
                    //查询当前用户是否已存在。  
                    IList<object> param = new List<object>();
                    param.Add(loginResponse.sdid);
                    string whereCtl = " s_sdid = ?";
                    // The login reply is matched to a stored user by its sdid. FetchUnique yields
                    // the single matching row, or null when none exists.
                    User usr = DBUtils.FetchUnique<User>(whereCtl, param);
                    bool creatNew = false;
                    // An unknown sdid creates a new user flagged first login. A known one is
                    // updated in place and keeps its flag.
                    if (usr == null)
                    {
                        creatNew = true;
                        usr = DBUtils.GetTable<User>().Instance as User;
                    }
                    // Expire, SDID and both id fields are overwritten on every login, whether the
                    // row is new or already stored.
                    usr.Expire = loginResponse.expire;
                    usr.SDID = loginResponse.sdid;
                    usr.PtId = loginResponse.oauserid;
                    usr.OAuserID = loginResponse.oauserid;
                    if (additionalProperty != null)
                    {
                        additionalProperty.SetValue(usr, additionalValue, null);
                    }
                    // IsFirstLogin is set only when the row is created. An existing user keeps the
                    // value already stored, so a repeat login does not mark the user as new again.
                    if (creatNew)
                    {
                        usr.IsFirstLogin = true;
                        DBUtils.Add<User>(usr);
                    }
                    else
                    {
                        DBUtils.Update<User>(usr);
                    }
                }
            }
            else if (type == typeof(Api_UserbaseInfo))
            {
                // Profile replies use the same lookup by sdid as logins, but only profile fields
                // are copied. Expire, PtId and OAuserID are not set in this branch.
                Api_UserbaseInfo userInfo = (msg as Api_UserbaseInfo);
                if (model == typeof(User))
                {
                    //查询当前用户是否已存在。  
                    IList<object> param = new List<object>();
                    param.Add(userInfo.sdid);
                    string whereCtl = " s_sdid = ?";
                    User usr = DBUtils.FetchUnique<User>(whereCtl, param);
                    bool creatNew = false;
                    if (usr == null)
                    {
                        creatNew = true;
                        usr = DBUtils.GetTable<User>().Instance as User;
                    }
                    usr.Balance = userInfo.balance;
                    usr.CanNickNameModified = userInfo.cannicknamemodified;
                    usr.CouponAmount = userInfo.couponamount;
                    usr.Createts = userInfo.createts;
                    usr.HeadUrl = userInfo.headurl;
                    usr.IssDlactive = userInfo.issdlactive;
                    usr.IssDoactive = userInfo.issdoactive;
                    usr.IsUploadHead = userInfo.isuploadhead;
                    usr.Level = userInfo.level;
                    usr.LevelDesc = userInfo.leveldesc;
                    usr.NickName = userInfo.nickname;
                    if (additionalProperty != null)
                    {
                        additionalProperty.SetValue(usr, additionalValue, null);
                    }
                    // As with login, only a newly created row gets IsFirstLogin set before it is
                    // inserted. An existing row is updated in place.
                    if (creatNew)
                    {
                        usr.IsFirstLogin = true;
                        DBUtils.Add<User>(usr);
                    }
                    else
                    {
                        DBUtils.Update<User>(usr);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates with the book's RpId and BookId, so the answer comes from the stored Book row
        /// and not from the passed object.
        /// </summary>
        public static bool IsReservedBook(Book book)
        {
            return IsReservedBook(book.RpId, book.BookId);
        }

        public static bool IsReservedBook(int _rpId, int _bookId)
        {
            // The reserved flag is written as the literal 1. The parameters are added bookId
            // first, then rpId, to follow the order of the placeholders.
            string whereCtl = " i_bookid = ? AND i_rpid = ? AND b_reserved = 1";
            IList<object> param = new List<object>();
            param.Add(_bookId);
            param.Add(_rpId);
            return DBUtils.Count<Book>(whereCtl, param) > 0;
        }

        /// <summary>
        /// 去除了已删除的书籍
        /// </summary>
        /// <param name="sdid"></param>
        /// <param name="withReserved"></param>
        /// <returns></returns>
        public static ICollection<Book> UserBooks(string sdid, bool withReserved = true)
        {
            string whereCtl = string.Empty; ;

            // The alias b in the subquery refers to the Book table in the outer query.
            // Soft-deleted user books and deleted books are both excluded.
            whereCtl = " EXISTS(SELECT id FROM userbook ub WHERE  ub.s_sdid = ? AND ub.i_rpid = b.i_rpid AND ub.i_bookid = b.i_bookid AND ub.b_is_deleted = 0) ";
            // This filters on the Book row's own deleted flag, while the subquery checks the
            // deleted flag of the shelf entry.
            whereCtl += " AND b_deleted = 0";

            // Reserved books are included by default. Passing false adds a third condition that
            // leaves them out.
            if (!withReserved)
            {
                whereCtl += " AND b_reserved != 1";
            }
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.Fetch<Book>(whereCtl, param);
        }

        /// <summary>
        /// Runs the same book query as UserBooks, then loads this user's non-deleted shelf entries.
        /// Each book is paired with its entry by BookId and RpId, and the BookExt results come back
        /// in the order the books were fetched.
        /// </summary>
        public static ICollection<BookExt> UserBooksExt(string sdid, bool withReserved = true)
        {
            string whereCtl = string.Empty; ;

            whereCtl = " EXISTS(SELECT id FROM userbook ub WHERE  ub.s_sdid = ? AND ub.i_rpid = b.i_rpid AND ub.i_bookid = b.i_bookid  AND ub.b_is_deleted = 0) ";

            whereCtl += " AND b_deleted = 0";

            if (!withReserved)
            {
                whereCtl += " AND b_reserved != 1";
            }
            IList<object> param = new List<object>();
            param.Add(sdid);
            ICollection<Book> books = DBUtils.Fetch<Book>(whereCtl, param);
            // The same parameter list, which still holds only the sdid, is reused here because
            // this where text also has a single placeholder.
            whereCtl = string.Format(" s_sdid = ? And b_is_deleted = 0");
            ICollection<UserBook> userBooks = DBUtils.Fetch<UserBook>(whereCtl, param);
            List<BookExt> result = new List<BookExt>();
            foreach (Book item in books)
            {
                var bookEx = new BookExt(item);
                try
                {
                    // SingleOrDefault throws InvalidOperationException when two user book rows
                    // share the same book key. That exception is rethrown, so the whole call
                    // fails.
                    var ub = userBooks.SingleOrDefault(book => book.BookId == item.BookId && book.RpID == item.RpId);
                    // SingleOrDefault gives null when no shelf entry matches the book, and that
                    // value is passed to Update unchanged.
                    bookEx.Update(ub);

                    result.Add(bookEx);

                }
                catch (InvalidOperationException)
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when either the shelf entry or the Book row is missing. A book absent from
        /// this user's shelf and a shelf entry with no Book row therefore look the same to the
        /// caller.
        /// </summary>
        public static BookExt UBookExt(string sdid, int rpId, int bookId)
        {
            UserBook ubook = UserUBook(sdid, rpId, bookId);
            Book book = FetchBookByBizPK(rpId, bookId);
            if (book != null && ubook != null)
            {
                BookExt bookEx = new BookExt(book);
                bookEx.Update(ubook);
                return bookEx;
            }

            return null;
        }


        /// <summary>
        /// 包含已删除的书籍
        /// </summary>
        /// <param name="sdid"></param>
        /// <param name="withReserved"></param>
        /// <returns></returns>
        public static ICollection<Book> UserBooksWithDeleted(string sdid, bool withReserved = true)
        {
            string whereCtl = string.Empty; ;
            // The deleted flags of both tables are ignored, so soft-deleted shelf entries are
            // included too.
            whereCtl = " EXISTS(SELECT id FROM userbook ub WHERE  ub.s_sdid = ? AND ub.i_rpid = b.i_rpid AND ub.i_bookid = b.i_bookid) ";

            if (!withReserved)
            {
                whereCtl += " AND b_reserved != 1";
            }
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.Fetch<Book>(whereCtl, param);
        }

        /// <summary>
        /// Selects books whose shelf entry for this sdid is soft-deleted. Unlike UserBooks, the
        /// Book row's own deleted flag is not filtered here.
        /// </summary>
        public static ICollection<Book> UserDeletedBooks(string sdid, bool withReserved = true)
        {
            string whereCtl = string.Empty; ;
            whereCtl = " EXISTS(SELECT id FROM userbook ub WHERE  ub.s_sdid = ? AND ub.i_rpid = b.i_rpid AND ub.i_bookid = b.i_bookid AND ub.b_is_deleted = 1) ";

            if (!withReserved)
            {
                whereCtl += " AND b_reserved != 1";
            }
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.Fetch<Book>(whereCtl, param);
        }

        /// <summary>
        /// Returns this user's shelf entries that match none of the reserved books. Each reserved
        /// book adds one "not this pair" condition, and those conditions are joined with AND.
        /// </summary>
        public static ICollection<UserBook> UserUBooksWithoutReserved(string sdid)
        {
            ICollection<Book> books = ReservedBooks();

            string whereCtl = " s_sdid = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);

            foreach (Book book in books)
            {
                // One exclusion clause is added per reserved book, so the parameter count grows by
                // two per book. Parameters stay in the order sdid, rp1, book1, rp2, book2, ...
                whereCtl += " AND (i_rpid != ? OR i_bookid != ?)";
                param.Add(book.RpId);
                param.Add(book.BookId);
            }
            // With no reserved books the where text is just the sdid filter, so every shelf entry
            // is returned. The shelf deleted flag is not checked in either case.
            return DBUtils.Fetch<UserBook>(whereCtl, param);
        }

        /// <summary>
        /// Returns this user's shelf entries that match any reserved book. One equality pair per
        /// book is joined with OR inside a single group in parentheses.
        /// </summary>
        public static ICollection<UserBook> UserUBooksReserved(string sdid)
        {
            ICollection<Book> books = ReservedBooks();

            // The group opened here is closed by the " 0)" appended after the loop. Removing
            // either side leaves the clause unbalanced.
            string whereCtl = " s_sdid = ? AND (";
            IList<object> param = new List<object>();
            param.Add(sdid);

            foreach (Book book in books)
            {
                whereCtl += "(i_rpid = ? AND i_bookid = ?) OR";
                param.Add(book.RpId);
                param.Add(book.BookId);
            }
            // Each pair appends "... OR", so the loop leaves a dangling OR. The trailing 0 closes
            // it as a false term: no reserved books gives "s_sdid = ? AND ( 0)", which matches
            // nothing, and two books give "(a) OR(b) OR 0".
            whereCtl += " 0)"; //增加一个permit最后的or  
            return DBUtils.Fetch<UserBook>(whereCtl, param);
        }

        /// <summary>
        /// Returns every shelf entry for the sdid, including soft-deleted ones, in no set order.
        /// </summary>
        public static ICollection<UserBook> UserUBooks(string sdid)
        {

            string whereCtl = " s_sdid = ? ";
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.Fetch<UserBook>(whereCtl, param);
        }

        /// <summary>
        /// The flag is compared with the literal 1, unlike GetUpdatedUserBooks, which binds true
        /// through a placeholder.
        /// </summary>
        public static ICollection<UserBook> UserBooksWithCheckUpdate(string sdid)
        {
            string whereCtl = " s_sdid = ? AND b_check_update = 1";
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.Fetch<UserBook>(whereCtl, param);
        }

        /// <summary>
        /// The placeholders name bookid before rpid, so the parameters go in as sdid, bookId, rpId
        /// even though the method takes rpId first.
        /// </summary>
        public static UserBook UserUBook(string sdid, int rpId, int bookId)
        {

            string whereCtl = " s_sdid = ? AND i_bookid = ? AND i_rpid = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.FetchUnique<UserBook>(whereCtl, param);
        }

        /// <summary>
        /// Deletes rows outright, unlike the soft delete that the shelf queries filter on. The Book
        /// row and its Chapter rows are left in place.
        /// </summary>
        public static void RemoveUserBook(string sdid, int rpId, int bookId)
        {
            IList<object> param = new List<object>();
            param.Add(bookId);
            param.Add(rpId);
            param.Add(sdid);
            string whereCtl = " i_bookid = ?  AND i_rpid = ? AND s_sdid = ?";
            // User chapters are deleted before the user book, for the same sdid, rpId and bookId.
            DBUtils.Delete<UserChapter>(whereCtl, param);

            // The list is cleared and filled again with the same three values in the same order,
            // because the second where text has the same placeholders.
            param.Clear();
            param.Add(bookId);
            param.Add(rpId);
            param.Add(sdid);
            whereCtl = " i_bookid = ? AND i_rpid = ? AND s_sdid = ?";
            DBUtils.Delete<UserBook>(whereCtl, param);
        }

        /// <summary>
        /// Finds a book by the pair of business keys rather than by its row Id. The where text
        /// names bookid first, so bookId is added before rpId.
        /// </summary>
        public static Book FetchBookByBizPK(int rpId, int bookId)
        {

            string whereCtl = " i_bookid = ? AND i_rpid = ?";
            IList<object> param = new List<object>();
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.FetchUnique<Book>(whereCtl, param);
        }

        /// <summary>
        /// 被清除
        /// </summary>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static bool UpdateBookLocalChapterCount(int rpId, int bookId, int count)
        {
            // The three ints are formatted straight into the statement text, so no placeholder
            // list is passed. The result is whatever DBUtils.Excute reports.
            return DBUtils.Excute(string.Format("UPDATE Book SET i_local_chapter_count = {0} WHERE i_rpid = {1} AND i_bookid = {2}", count, rpId, bookId));
        }

        /// <summary>
        /// Returns false when no book matches the pair. Otherwise it returns the result of the
        /// batch method called with this single book.
        /// </summary>
        public static bool UpdateBookCoverDownloadStatus(int rpId, int bookId, bool status)
        {
            Book book = FetchBookByBizPK(rpId, bookId);
            if (book == null)
            {
                return false;
            }
            // Only the flag is written: a whole-row write would undo the details GetBookDetails
            // saves while the covers download.
            return UpdateBooksCoverDownloadStatus(new[] { book }, status);
        }

        /// <summary>
        /// All updates run between Begin and Commit, and true is returned only after Commit. An
        /// empty collection still begins and commits a transaction with no statements in it.
        /// </summary>
        public static bool UpdateBooksCoverDownloadStatus(ICollection<Book> books, bool status)
        {
            try
            {
                DBUtils.Begin();
                foreach (Book book in books)
                {
                    // Values are concatenated as ints, so no quoting is needed. On an exception no
                    // rollback is issued here and false is returned.
                    DBUtils.Excute("UPDATE Book SET b_coverdownloaded = " + (status ? 1 : 0) + " WHERE i_rpid = " + book.RpId + " AND i_bookid = " + book.BookId);
                }
                DBUtils.Commit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the same query with the same parameter order as UserUBook.
        /// </summary>
        public static UserBook GetUserBook(string sdid, int rpId, int bookId)
        {

            string whereCtl = " s_sdid = ? AND i_bookid = ? AND i_rpid = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.FetchUnique<UserBook>(whereCtl, param);
        }

        public static bool UpdateUserBook(UserBook ub)
        {
            return DBUtils.Update<UserBook>(ub);
        }

        /// <summary>
        /// Shelf entries whose update flag is set, with the flag bound as the boolean true through
        /// a placeholder.
        /// </summary>
        public static IList<UserBook> GetUpdatedUserBooks(string sdid)
        {
            string whereCtl = " s_sdid = ? AND b_has_update = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            param.Add(true);
            return DBUtils.Fetch<UserBook>(whereCtl, param);
        }
        /// <summary>
        /// 用于 用户书架中用户书籍的获取 的操作。
        /// </summary>
        /// <param name="sdid"></param>
        /// <param name="books"></param>
        /// <returns></returns>
        public static bool AddOrUpdateUserBooks(string sdid, ICollection<Book> books)
        {
            // Keyed by "rpId_bookId", so a book listed twice in the input yields one user book
            // row, the last entry winning.
            IDictionary<string, Book> idmap = new Dictionary<string, Book>();
            IList<UserBook> ubNewAdded = new List<UserBook>();
            // Both Book and UserBook writes share one transaction. Any exception rolls back the
            // whole batch and returns false.
            DBUtils.Begin();
            try
            {

                Book book;
                foreach (Book item in books)
                {
                    //不考虑 sys开头的数据库，用户书库。
                    book = FetchBookByBizPK(item.RpId, item.BookId);
                    // SaveOrUpdateUserBook inserts item when no local row exists, copies its
                    // fields onto the local row when one does, or deletes a local row that is
                    // flagged IsDeleted.
                    SaveOrUpdateUserBook(book, item);
                    // Every input book is saved, but only the last entry for each key is linked to
                    // the shelf below.
                    idmap[item.RpId + "_" + item.BookId] = item;
                }
                // With an empty sdid only the Book rows are saved and no user book is linked.
                if (!string.IsNullOrEmpty(sdid))
                {
                    IList<UserBook> inserts = new List<UserBook>(); ;
                    // Each distinct book is looked up on the shelf once. Existing entries are
                    // updated at once, and new ones are collected and inserted together by
                    // BatchAdd after the loop.
                    foreach (Book bookN in idmap.Values)
                    {
                        bool ubNeedAdd = false;
                        UserBook ub = UserUBook(sdid, bookN.RpId, bookN.BookId);
                        if (ub == null)
                        {
                            ub = new UserBook();
                            //user_book的加入时间
                            ub.LastReadTime = DateTime.Now;
                            ubNeedAdd = true;
                        }
                        // SDID, RpID and BookId are assigned even to a fetched entry, where they
                        // already hold these values.
                        ub.SDID = sdid;
                        ub.RpID = bookN.RpId;
                        ub.BookId = bookN.BookId;
                        //表示为 userbook的在 userbook表中更新时间
                        //如果存在，表示这次是上次删除的基础上的修改，不考虑可能的 server端删除逻辑
                        if (!string.IsNullOrEmpty(bookN.UpdateShelfStatusTime))
                        {
                            ub.UpdateShelfStatusTime = bookN.UpdateShelfStatusTime;
                        }
                        if (ubNeedAdd)
                        {
                            inserts.Add(ub);
                        }
                        else
                        {
                            DBUtils.Update<UserBook>(ub);
                        }
                    }
                    // BatchAdd also runs with an empty list when every book was already on the
                    // shelf.
                    DBUtils.BatchAdd<UserBook>(inserts);
                }
                DBUtils.Commit();
            }
            catch (Exception)
            {
                DBUtils.RollBack();
                return false;
            }
            return true;
        }
        /// <summary>
        /// 当系统存在未下载至本地的书籍，而且未此用户绑定阅读的时候更新购物车首页内容
        /// </summary>
        /// <param name="sdid"></param>
        /// <param name="userBooks"></param>
        /// <param name="books"></param>
        /// <returns></returns>
        public static bool UpdateUserBooksAndBooksUpdats(string sdid, ICollection<UserBook> userBooks, ICollection<Book> books)
        {
            // Writes new-chapter counts to shelf entries and last-chapter info to books in one
            // transaction. Any exception rolls back both loops and returns false.
            try
            {
                DBUtils.Begin();
                foreach (UserBook ub in userBooks)
                {
                    if (ub.HasUpdate)
                    {
                        // Only user books with HasUpdate set are written, so the flag value
                        // written is always 1.
                        DBUtils.Excute("UPDATE UserBook SET b_has_update = " + (ub.HasUpdate ? '1' : '0') + " ,i_newchaptercount = " + ub.NewChapterCount + ",i_authcount = " + ub.AuthCount + " WHERE s_sdid = '" + SqlText(sdid)
                            + "' AND i_bookid = " + ub.BookId + " AND i_rpid = " + ub.RpID);
                    }
                }


                // Every book passed is updated, with no filter like the HasUpdate check above.
                // Because the text fields go through SqlText, a null chapter name or billing type
                // is stored as an empty string.
                foreach (Book book in books)
                {
                    DBUtils.Excute("UPDATE Book SET s_lastupdatechapterts = '" + SqlText(book.LastUpdateChapterts) + "', s_lastupdatechaptername = '" + SqlText(book.LastUpdateChapterName) + "', s_billingtype = '" + SqlText(book.BillingType)
                        + "' WHERE i_rpid = " + book.RpId + " AND i_bookid = " + book.BookId);
                }

                DBUtils.Commit();
            }
            catch (Exception)
            {
                DBUtils.RollBack();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes only the User row. Shelf entries, bookmarks and coupons keyed by the same sdid
        /// are not touched here.
        /// </summary>
        public static void RemoveUser(User u)
        {
            DBUtils.Delete<User>(u);
        }

        /// <summary>
        /// Merges a server copy of a book into the local Book table. When no local row exists, the
        /// server object is inserted as it is.
        /// </summary>
        public static void SaveOrUpdateUserBook(Book local, Book net)
        {
            if (local == null)
            {
                DBUtils.Add<Book>(net);
            }
            else
            {
                // A local book flagged deleted is removed and the server copy is not added in its
                // place in this call.
                if (local.IsDeleted)
                {
                    DBUtils.Delete<Book>(local);
                }
                else
                {
                    // Any Book field not assigned in this block keeps its local value when Update
                    // writes the row back.
                    local.BookName = net.BookName;
                    local.AuthorName = net.AuthorName;
                    local.CoverImageLocalURL = net.CoverImageLocalURL;
                    local.Description = net.Description;
                    local.BookStatus = net.BookStatus;
                    local.CategoryId = net.CategoryId;
                    local.CategoryName = net.CategoryName;
                    //没有对 FileLoad以及network_id进行操作。
                    //local_chapter_count 在ChapetInfo中
                    local.BookFormat = net.BookFormat;
                    local.AuditStatus = net.AuditStatus;
                    local.Updatets = net.Updatets;
                    local.BillingType = net.BillingType;
                    local.Price = net.Price;
                    local.UnitPrice = net.UnitPrice;
                    local.RecommendCount = net.RecommendCount;
                    local.clickcount = net.clickcount;
                    local.Collectcount = net.Collectcount;
                    local.WordCount = net.WordCount;
                    local.ChapterCount = net.ChapterCount;
                    local.LastUpdateChapterId = net.LastUpdateChapterId;
                    local.LastUpdateChapterName = net.LastUpdateChapterName;
                    local.LastUpdateChapterts = net.LastUpdateChapterts;
                    local.IsVip = net.IsVip;
                    local.DetailDownloaded = net.DetailDownloaded;
                    DBUtils.Update<Book>(local);
                }
            }
        }

        /// <summary>
        /// 获取所有未下载封面的书籍信息
        /// </summary>
        /// <returns></returns>
        public static ICollection<Book> BooksWithoutCover()
        {
            // Only the cover flag is checked, so deleted and reserved books that lack a cover are
            // returned too.
            string whereCtl = " b_coverdownloaded = 0";
            return DBUtils.Fetch<Book>(whereCtl);
        }

        /// <summary>
        /// Throws when the book is missing, where the cover status method returns false instead.
        /// The whole row is written back with the new relative path.
        /// </summary>
        public static bool UpdateBookCover(int rpId, int bookId, string fileRelPath)
        {
            Book book = FetchBookByBizPK(rpId, bookId);
            if (book == null)
            {
                throw new Exception("本地书籍不存在：rpId = " + rpId + ", bookId = " + bookId);
            }
            book.CoverImageLocalURL = fileRelPath;
            return DBUtils.Update<Book>(book);
        }

        /// <summary>
        /// The previous ChapterCount is handed back through oldChapterCount before it is replaced.
        /// A caller can pass it to UpdateUserBookChapterInfo to shift the unread count.
        /// </summary>
        public static bool UpdateBookChapterCount(int rpId, int bookId, int count, out int oldChapterCount)
        {
            Book book = FetchBookByBizPK(rpId, bookId);
            if (book == null)
            {
                throw new Exception("本地书籍不存在：rpId = " + rpId + ", bookId = " + bookId);
            }
            oldChapterCount = book.ChapterCount;
            book.ChapterCount = count;
            return DBUtils.Update<Book>(book);
        }

        /// <summary>
        /// 已经被清除
        /// </summary>
        /// <param name="rpid"></param>
        /// <param name="bookId"></param>
        /// <param name="chapterInfoExits"></param>
        /// <returns></returns>
        public static bool UpdateBookChapterExitsStatus(int rpid, int bookId, bool chapterInfoExits)
        {
            Book book = FetchBookByBizPK(rpid, bookId);
            return DBUtils.Update<Book>(book);
        }

        /// <summary>
        /// Returns false without writing when the user has no shelf entry for the book. Otherwise
        /// it stamps LastReadTime with the local DateTime.Now next to the new position values.
        /// </summary>
        public static bool UpdateUBookReadProgress(string sdid, int rpid, int bookId, int readProgress, int lastReadChapterId, int linenum, int countnum, int readPercent)
        {
            UserBook ub = UserUBook(sdid, rpid, bookId);
            if (ub == null)
            {
                return false;
            }
            ub.ReadProgress = readProgress;
            ub.ReadPercent = readPercent;
            ub.LastReadChapterID = lastReadChapterId;
            ub.LastReadTime = DateTime.Now;
            ub.LineNum = linenum;
            ub.CountNum = countnum;
            return DBUtils.Update<UserBook>(ub);
        }

        /// <summary>
        /// 获取书的章节列表
        /// </summary>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <returns></returns>
        public static ICollection<Chapter> BookChapters(int rpId, int bookId)
        {
            // The order by clause is carried inside the where text. Chapters with equal
            // i_displayorder fall back to row id order.
            string whereCtl = " i_bookid = ? AND i_rpid = ? order by i_displayorder, id";
            IList<object> param = new List<object>();
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.Fetch<Chapter>(whereCtl, param);
        }

        /// <summary>
        /// The where text has no ordering clause, so rows come back in whatever order the database
        /// returns them.
        /// </summary>
        public static ICollection<Chapter> BookChaptersWithStatus(int rpId, int bookId, int status)
        {
            string whereCtl = " i_bookid = ? AND i_rpid = ? AND i_status = ?";
            IList<object> param = new List<object>();
            param.Add(bookId);
            param.Add(rpId);
            param.Add(status);
            return DBUtils.Fetch<Chapter>(whereCtl, param);
        }

        /// <summary>
        /// 获取书的章节列表
        /// </summary>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <returns></returns>
        public static ICollection<Chapter> BookFreeChapters(int rpId, int bookId)
        {
            // Supplies the free chapters from which BookFreeChapterIds builds its comma separated
            // id list.
            string whereCtl = " i_bookid = ? AND i_rpid = ? AND b_isfree = 1";
            IList<object> param = new List<object>();
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.Fetch<Chapter>(whereCtl, param);
        }
        /// <summary>
        /// 获取书的章节列表
        /// </summary>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <returns></returns>
        public static ICollection<Chapter> SysBookChapters(int rpId, int bookId)
        {
            // Same filter as BookChapters, but read from the database named "sys" and without
            // ordering. AddReservedBooksForUser passes these chapters to UpdateBookChapters for
            // the user database.
            string whereCtl = " i_bookid = ? AND i_rpid = ?";
            IList<object> param = new List<object>();
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.Fetch<Chapter>(whereCtl, param, "sys");
        }

        /// <summary>
        /// 获取书的章节列表
        /// </summary>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <returns></returns>
        public static Chapter BookChapter(int rpId, int bookId, int chapterId)
        {
            string whereCtl = " i_chapterid = ? AND i_bookid = ? AND i_rpid = ?";
            IList<object> param = new List<object>();
            param.Add(chapterId);
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.FetchUnique<Chapter>(whereCtl, param);
        }

        public static ICollection<Chapter> DownloadedBookChapters(int rpId, int bookId, bool isDownloaded = true)
        {
            // True keeps only status 1. False keeps every other value, 0 included, so failed or
            // partial states count as not downloaded.
            string whereCtl = " i_bookid = ? AND i_rpid = ?";
            if (isDownloaded)
            {
                whereCtl += " AND i_download_status = 1";
            }
            else
            {
                whereCtl += " AND i_download_status != 1";
            }
            IList<object> param = new List<object>();
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.Fetch<Chapter>(whereCtl, param);
        }

        public static ICollection<UserChapter> BookUserChapters(string sdid, int rpId, int bookId)
        {
            // User chapters are per user, so the sdid is part of the key along with bookId and
            // rpId, in that placeholder order.
            string whereCtl = " s_sdid = ? AND i_bookid = ? AND i_rpid = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.Fetch<UserChapter>(whereCtl, param);
        }

        /// <summary>
        /// Syncs the local Chapter rows, and then this user's UserChapter rows, for one book
        /// against the server list. Every path past the null check returns true, because no DBUtils
        /// result is inspected.
        /// </summary>
        public static bool UpdateBookChapters(string sdid, int rpId, int bookId, ICollection<Chapter> chapters)
        {

            // A null list fails. An empty list returns true without touching anything, so an empty
            // server reply never wipes local chapters.
            if (chapters == null)
            {
                return false;
            }
            if (chapters.Count == 0)
            {
                return true;
            }
            // Local chapters are indexed by ChapterId. Any that remain in idmap after matching the
            // server list are deleted, so the local list ends as exactly the server's chapter set.
            ICollection<Chapter> localChapters = BookChapters(rpId, bookId);
            IDictionary<int, Chapter> idmap = new Dictionary<int, Chapter>();
            foreach (Chapter o in localChapters)
            {
                idmap[o.ChapterId] = o;
            }
            {
                IList<Chapter> inserts = new List<Chapter>();
                //扔掉不在net中出现的章节

                foreach (Chapter chapter in chapters)
                {
                    // Only chapters that are new locally are filled in and inserted. Existing rows
                    // keep their stored fields, including download status and path.
                    if (!idmap.ContainsKey(chapter.ChapterId))
                    {
                        // RpID and BookId come from the arguments and replace whatever the server
                        // object carried.
                        chapter.RpID = rpId;
                        chapter.BookId = bookId;
                        // ChapterName must not be null for new chapters, since Trim is called on
                        // it.
                        chapter.ChapterName = chapter.ChapterName.Trim();
                        if (string.IsNullOrEmpty(chapter.SNBPath))
                        {
                            // A path the server already supplied is kept. Only an empty one is
                            // generated from the rpId, bookId and chapterId triple.
                            chapter.SNBPath = CommonUtils.GenSnbPath(rpId, bookId, chapter.ChapterId);
                        }
                        inserts.Add(chapter);
                    }
                    else
                    {
                        idmap.Remove(chapter.ChapterId);
                    }
                }
                // New chapters are inserted before stale ones are deleted, and both batches run
                // even when empty.
                DBUtils.BatchAdd<Chapter>(inserts);

                inserts.Clear();
                // By this point idmap holds only local chapters that did not appear in the server
                // list.
                DBUtils.BatchDelete<Chapter>(idmap.Values);
            }
            {
                //用户章节的更新

                ICollection<UserChapter> userChapters = BookUserChapters(sdid, rpId, bookId);
                UserChapter uc;
                IDictionary<int, UserChapter> ucIdmap = new Dictionary<int, UserChapter>();
                foreach (UserChapter o in userChapters)
                {
                    ucIdmap[o.ChapterID] = o;
                }
                {
                    IList<UserChapter> inserts = new List<UserChapter>();
                    // Only paid chapters get a user chapter row. User chapter rows for free
                    // chapters, or for chapters no longer listed, stay in ucIdmap and are deleted.
                    foreach (Chapter nc in chapters)
                    {
                        //免费章节没有服务器返回的key信息不添加
                        if (!nc.IsFree)
                        {
                            if (!ucIdmap.ContainsKey(nc.ChapterId))
                            {
                                uc = new UserChapter();
                                uc.BookId = nc.BookId;
                                uc.RpID = nc.RpID;
                                uc.Sdid = sdid;
                                uc.ChapterID = nc.ChapterId;
                                inserts.Add(uc);
                            }
                            else
                            {
                                ucIdmap.Remove(nc.ChapterId);
                            }
                        }
                    }
                    DBUtils.BatchAdd<UserChapter>(inserts);

                    inserts.Clear();
                    DBUtils.BatchDelete<UserChapter>(ucIdmap.Values);
                    return true;
                }
            }
        }


        /// <summary>
        /// Same lookup and parameter order as BookChapter.
        /// </summary>
        public static Chapter FetchChapterByBizPK(int rpId, int bookId, int chapterId)
        {

            string whereCtl = " i_chapterid = ? AND i_bookid = ? AND i_rpid = ?";
            IList<object> param = new List<object>();
            param.Add(chapterId);
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.FetchUnique<Chapter>(whereCtl, param);
        }

        /// <summary>
        /// 根据指定章节获取用户章节对象
        /// </summary>
        /// <param name="sdid">用户ID</param>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <param name="chapterId"></param>
        /// <returns>用户章节</returns>
        public static UserChapter FetchUserChapterByBizPK(string sdid, int rpId, int bookId, int chapterId)
        {
            // Parameters go in as chapterId, sdid, bookId, rpId, which is the order the
            // placeholders appear in.
            string whereCtl = " i_chapterid = ? AND s_sdid = ? AND i_bookid = ? AND i_rpid = ?";
            IList<object> param = new List<object>();
            param.Add(chapterId);
            param.Add(sdid);
            param.Add(bookId);
            param.Add(rpId);
            return DBUtils.FetchUnique<UserChapter>(whereCtl, param);
        }

        /// <summary>
        /// 已经被清除
        /// </summary>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <param name="chapterId"></param>
        /// <param name="url"></param>
        /// <param name="snbHash"></param>
        public static bool SaveBookChapterUrl(int rpId, int bookId, int chapterId, string url, string snbHash)
        {
            // Text values pass through SqlText and the ids go in as plain numbers. The result is
            // whatever DBUtils.Excute returns.
            return DBUtils.Excute("UPDATE Chapter SET s_downloadurl = '" + SqlText(url) + "', s_sha1key = '"
                + SqlText(snbHash) + "' WHERE i_rpid = " + rpId + " AND i_bookid = " + bookId + " AND i_chapterid"
                + " = " + chapterId);
        }
        /// <summary>
        /// 书籍章节下载秘钥等信息获取
        /// </summary>
        /// <param name="rpId">发行方信息</param>
        /// <param name="bookId">书籍ID</param>
        /// <param name="infoes"></param>
        /// <param name="withKey">是否包含 key</param>
        /// <returns></returns>
        public static bool SaveBookChapterUrls(string sdid, int rpId, int bookId, ICollection<ChapterDownloadInfo> infoes, bool withKey)
        {

            //信息完整性检查
            ICollection<Chapter> chapters = BookChapters(rpId, bookId);
            // With no local chapter list, download info has nothing to attach to, so the call
            // fails before any write.
            if (chapters.Count == 0)
            {
                return false;
            }
            IDictionary<int, Chapter> idmap = new Dictionary<int, Chapter>();
            foreach (Chapter o in chapters)
            {
                idmap[o.ChapterId] = o;
            }
            {
                IList<Chapter> updates = new List<Chapter>();
                //将url,key信息转储至Chapter
                Chapter localChapter;
                // Download infos whose ChapterId has no local chapter are skipped without any
                // error.
                foreach (ChapterDownloadInfo info in infoes)
                {
                    bool needUpdate;
                    if (idmap.ContainsKey(info.ChapterId))
                    {
                        localChapter = idmap[info.ChapterId];
                        needUpdate = false;
                        // tmpInfo puts the stored chapter's url, key and hash into the same shape
                        // as the server info so the two can be compared.
                        ChapterDownloadInfo tmpInfo = new ChapterDownloadInfo()
                        {
                            DecryptKey = localChapter.DecryptKey,
                            SnbHash = localChapter.SnbHash,
                            ChapterId = localChapter.ChapterId,
                            DownURL = localChapter.DownloadUrl,
                        };
                        // Compares the stored url, key and hash with the server values through
                        // ChapterDownloadInfo.Equals. Only a difference marks the chapter for
                        // saving.
                        if (!tmpInfo.Equals(info))
                        {
                            needUpdate = true;
                            localChapter.DownloadUrl = info.DownURL;
                            localChapter.DecryptKey = info.DecryptKey;
                            localChapter.SnbHash = info.SnbHash;
                        }
                        // A stored SNBPath that differs from the generated one also queues the
                        // chapter. Example: a chapter whose url matches but whose path is old is
                        // saved with only the path changed.
                        string snbPath = CommonUtils.GenSnbPath(localChapter.RpID, localChapter.BookId, localChapter.ChapterId);
                        if (!snbPath.Equals(localChapter.SNBPath))
                        {
                            needUpdate = true;

                            localChapter.SNBPath = snbPath;
                        }
                        if (needUpdate)
                        {
                            updates.Add(localChapter);
                        }

                    }
                }
                // Every local chapter, including ones absent from infoes, gets its SNB path
                // normalised. A chapter already queued above already has the matching path, so it
                // is not added twice.
                foreach (Chapter chapter in idmap.Values)
                {
                    string snbPath = CommonUtils.GenSnbPath(chapter.RpID, chapter.BookId, chapter.ChapterId);
                    if (!snbPath.Equals(chapter.SNBPath))
                    {
                        // updates holds a reference to the same object, so the path set on the
                        // next line is the value BatchUpdate writes.
                        updates.Add(chapter);

                        chapter.SNBPath = snbPath;
                    }
                }
                //最后批量更新了chapter
                DBUtils.BatchUpdate<Chapter>(updates);

                // User keys are written only when withKey is set. Otherwise chapter-level saving
                // alone decides success, which is always true once past the empty check.
                return (!withKey || SaveUserChapterDownKeys(sdid, rpId, bookId, infoes));
            }
        }

        /// <summary>
        /// Stores decryption keys per user chapter. Infos with an empty key are ignored, unknown
        /// chapters get a new ordered row, and known rows are updated when they were not ordered or
        /// their key differs. Always returns true.
        /// </summary>
        public static bool SaveUserChapterDownKeys(string sdid, int rpId, int bookId, ICollection<ChapterDownloadInfo> infoes)
        {
            //添加UserChapter 信息
            ICollection<UserChapter> userChapters = BookUserChapters(sdid, rpId, bookId);
            IDictionary<int, UserChapter> idmap = new Dictionary<int, UserChapter>();
            foreach (UserChapter o in userChapters)
            {
                idmap[o.ChapterID] = o;
            }
            {

                IList<UserChapter> inserts = new List<UserChapter>();
                IList<UserChapter> udpates = new List<UserChapter>();

                UserChapter uch;
                foreach (ChapterDownloadInfo info in infoes)
                {
                    //默认情况下认为 免费章节的章节 不在

                    if (!string.IsNullOrEmpty(info.DecryptKey))
                    {
                        if (!idmap.ContainsKey(info.ChapterId))
                        {
                            uch = new UserChapter();
                            // This is reached only when DecryptKey is non-empty: a key means
                            // the chapter is ordered, as the else branch sets for an existing row.
                            uch.IsOrdered = !string.IsNullOrEmpty(info.DecryptKey);
                            uch.BookId = bookId;
                            uch.RpID = rpId;
                            uch.Sdid = sdid;
                            uch.ChapterID = info.ChapterId;
                            uch.DecryptKey = info.DecryptKey;
                            inserts.Add(uch);
                        }
                        else
                        {
                            uch = idmap[info.ChapterId];
                            // Both a not-yet-ordered row and a changed key trigger the update.
                            // uch.DecryptKey must not be null at this point, or Equals throws.
                            if (!uch.IsOrdered || !uch.DecryptKey.Equals(info.DecryptKey))
                            {
                                uch.IsOrdered = true;
                                uch.DecryptKey = info.DecryptKey;
                                udpates.Add(uch);

                            }
                        }
                    }
                }
                // Inserts and updates run as two separate batches, with no transaction opened in
                // this method.
                DBUtils.BatchAdd<UserChapter>(inserts);
                DBUtils.BatchUpdate<UserChapter>(udpates);
                return true;

            }
        }

        /// <summary>
        /// Unlike SaveUserChapterDownKeys, every OrderChapter is handled whether or not it carries
        /// a key. A new row takes oc.Key as given. Example: IsOrdered 2 is stored as not ordered.
        /// </summary>
        public static bool SaveIsOrderedUserChapter(string sdid, int rpId, int bookId, ICollection<OrderChapter> chapters)
        {
            //添加UserChapter 信息
            ICollection<UserChapter> userChapters = BookUserChapters(sdid, rpId, bookId);
            IDictionary<int, UserChapter> idmap = new Dictionary<int, UserChapter>();
            foreach (UserChapter o in userChapters)
            {
                idmap[o.ChapterID] = o;
            }
            {

                IList<UserChapter> inserts = new List<UserChapter>();
                IList<UserChapter> udpates = new List<UserChapter>();

                UserChapter uch;
                foreach (OrderChapter oc in chapters)
                {
                    //默认情况下认为 免费章节的章节 不在

                    if (!idmap.ContainsKey(oc.ChapterId))
                    {
                        uch = new UserChapter();
                        // The server sends the flag as an int, and only the value 1 counts as
                        // ordered.
                        uch.IsOrdered = oc.IsOrdered == 1;
                        uch.DecryptKey = oc.Key;
                        uch.BookId = bookId;
                        uch.RpID = rpId;
                        uch.Sdid = sdid;
                        uch.ChapterID = oc.ChapterId;
                        inserts.Add(uch);
                    }
                    else
                    {
                        uch = idmap[oc.ChapterId];
                        // Only a change of the ordered flag triggers an update. A different key
                        // alone on an already matching row is left unsaved.
                        if (uch.IsOrdered != (oc.IsOrdered == 1))
                        {
                            uch.IsOrdered = oc.IsOrdered == 1;
                            uch.DecryptKey = oc.Key;
                            udpates.Add(uch);

                        }

                    }
                }
                // Both batches run even when empty, and the method reports true regardless of
                // their outcome.
                DBUtils.BatchAdd<UserChapter>(inserts);
                DBUtils.BatchUpdate<UserChapter>(udpates);
                return true;
            }
        }

        /// <summary>
        /// Counts this user's chapters of the book that are ordered and have a stored key. Only a
        /// NULL key is excluded by the where text.
        /// </summary>
        public static int GetAuthedChapterCount(string sdid, int rpid, int bookid)
        {
            string whereCtl = "s_sdid = ? AND i_bookid = ? AND i_rpid = ? AND b_ordered = 1 AND s_decrypt_key IS NOT NULL";
            IList<object> param = new List<object>();
            param.Add(sdid);
            param.Add(bookid);
            param.Add(rpid);

            return DBUtils.Count<UserChapter>(whereCtl, param);
        }
        /// <summary>
        /// 从服务器认证订购，取回订购产生的所有章节
        /// </summary>
        /// <param name="sdid"></param>
        /// <param name="rpid"></param>
        /// <param name="bookid"></param>
        public static bool UpdateAllUserChaptersOrderStatus(string sdid, int rpid, int bookid, bool isOrdered)
        {
            // Sets the same IsOrdered value on every user chapter of the book, leaves the keys
            // untouched and writes them in one batch. The result of BatchUpdate is returned.
            ICollection<UserChapter> userChapters = BookUserChapters(sdid, rpid, bookid);
            foreach (UserChapter chapter in userChapters)
            {
                chapter.IsOrdered = isOrdered;
            }
            return DBUtils.BatchUpdate(userChapters);
        }

        /// <summary>
        /// 获取需要下载的章节
        /// </summary>
        public static ICollection<Chapter> GetChaptersNeedDownload(string sdid, int rpId, int bookId)
        {
            IList<Chapter> result = new List<Chapter>();
            // The starting set is chapters whose download status is anything but 1.
            ICollection<Chapter> chapters = DownloadedBookChapters(rpId, bookId, false);

            IDictionary<int, Chapter> chapterIdSet = new Dictionary<int, Chapter>();
            foreach (Chapter chapter in chapters)
            {
                chapterIdSet[chapter.ChapterId] = chapter;
            }
            ICollection<UserChapter> userChapters = BookUserChapters(sdid, rpId, bookId);
            IDictionary<int, UserChapter> userChapterMap = new Dictionary<int, UserChapter>();
            foreach (UserChapter userChaper in userChapters)
            {
                userChapterMap[userChaper.ChapterID] = userChaper;
            }
            UserChapter uc;
            // Free chapters are always downloadable. Paid ones qualify only with an existing,
            // ordered user chapter row.
            foreach (Chapter chapter in chapters)
            {
                if (!chapter.IsFree)
                {
                    // A paid chapter with no user chapter row counts as not ordered and is left
                    // out of the result.
                    uc = userChapterMap.ContainsKey(chapter.ChapterId) ? userChapterMap[chapter.ChapterId] : null;
                    if (uc != null && uc.IsOrdered)
                    {
                        result.Add(chapter);
                    }
                }
                else
                {
                    result.Add(chapter);
                }
            }
            return result;
        }

        /// <summary>
        /// Status 1 is what DownloadedBookChapters treats as downloaded, and
        /// GetUndownloadChaptersWithAuthorization looks for 0.
        /// </summary>
        public static bool UpdateChapterDownloadStatus(int rpId, int bookId, string chapterIds, int downloadStatus)
        {
            // SqlIdList keeps only digits, commas, hyphens and spaces, so "3, 5,7" passes
            // unchanged and "3;x" becomes "3". An empty or null list yields "IN ()", which does
            // not match any chapter.
            return DBUtils.Excute("UPDATE Chapter SET i_download_status = " + downloadStatus + " WHERE i_bookid = " + bookId
                + " AND i_rpid = " + rpId + " AND i_chapterid IN (" + SqlIdList(chapterIds) + ")");
        }

        public static ICollection<Chapter> GetUndownloadChaptersWithAuthorization(string sdid, int rpId, int bookId)
        {
            // Only chapters with status exactly 0 are returned here, unlike
            // DownloadedBookChapters(false), which takes every status other than 1.
            string whereCtl = " i_bookid = ? AND i_rpid = ? AND i_download_status = 0 order by i_displayorder, id";
            IList<object> param = new List<object>();
            param.Add(bookId);
            param.Add(rpId);
            ICollection<Chapter> chapters = DBUtils.Fetch<Chapter>(whereCtl, param);

            // The map holds the same objects as chapters, so edits made through it change the
            // collection that is returned.
            IDictionary<int, Chapter> vipMap = new Dictionary<int, Chapter>();
            foreach (Chapter chapter in chapters)
            {
                if (chapter.IsVip)
                {
                    vipMap[chapter.ChapterId] = chapter;
                }
            }
            // 读取认证信息 始终设置阅读进度
            ICollection<UserChapter> userChapters = BookUserChapters(sdid, rpId, bookId);
            // Only VIP chapters are annotated. Progress is always copied, but the key and the
            // ordered flag only when the user chapter is ordered, so unordered VIP chapters keep
            // whatever key the chapter row holds.
            foreach (UserChapter uchapter in userChapters)
            {
                if (vipMap.ContainsKey(uchapter.ChapterID))
                {
                    vipMap[uchapter.ChapterID].ReadProgress = uchapter.ReadProgress;
                    if (uchapter.IsOrdered)
                    {
                        vipMap[uchapter.ChapterID].DecryptKey = uchapter.DecryptKey;
                        vipMap[uchapter.ChapterID].IsOrdered = true;
                    }
                }
            }
            return chapters;
        }
        /// <summary>
        /// 获取所有书籍章节，已经非全部下载的章节添加认证信息
        /// </summary>
        /// <param name="sdid"></param>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <returns></returns>
        public static ICollection<Chapter> GetBookChaptersWithAuthorization(string sdid, int rpId, int bookId)
        {
            // Same annotation as GetUndownloadChaptersWithAuthorization, but over every chapter of
            // the book in display order, whatever its download status.
            ICollection<Chapter> chapters = BookChapters(rpId, bookId);
            IDictionary<int, Chapter> vipMap = new Dictionary<int, Chapter>();
            foreach (Chapter chapter in chapters)
            {
                if (chapter.IsVip)
                {
                    vipMap[chapter.ChapterId] = chapter;
                }
            }
            // 读取认证信息 始终设置阅读进度
            ICollection<UserChapter> userChapters = BookUserChapters(sdid, rpId, bookId);
            foreach (UserChapter uchapter in userChapters)
            {
                if (vipMap.ContainsKey(uchapter.ChapterID))
                {
                    vipMap[uchapter.ChapterID].ReadProgress = uchapter.ReadProgress;
                    if (uchapter.IsOrdered)
                    {
                        vipMap[uchapter.ChapterID].DecryptKey = uchapter.DecryptKey;
                        vipMap[uchapter.ChapterID].IsOrdered = true;
                    }
                }
            }
            return chapters;
        }


        public static bool SaveBookChapterCountInfo(int rpId, int bookId, string sdid, int downloadedCount, int undownloadedCount)
        {
            UserBook ubook = UserUBook(sdid, rpId, bookId);
            // Starts as true, so a missing shelf entry and unchanged counts both report success.
            // Example: a stored total of 12 with 8 downloaded, against new values 8 and 4, writes
            // nothing.
            bool updateResult = true;
            if (ubook != null)
            {
                // The record is rewritten only when the stored counts disagree with the new ones.
                // Total becomes downloaded + undownloaded, e.g. 8 downloaded and 4 not gives total
                // 12 and downloaded 8. When the user book is missing, true is still returned.
                if (ubook.DownloadedReadableChapterCount != downloadedCount
                    || ((ubook.TotalReadableChapterCount - ubook.DownloadedReadableChapterCount) != undownloadedCount))
                {
                    // total如果小于downloaded时，说明出现问题，这时也需要重新更新
                    ubook.TotalReadableChapterCount = downloadedCount + undownloadedCount;
                    ubook.DownloadedReadableChapterCount = downloadedCount;
                    updateResult = DBUtils.Update<UserBook>(ubook);
                }
            }

            return updateResult;
        }

        /// <summary>
        /// 是否开启自动登录
        /// </summary>
        /// <returns>if set to <c>true</c> [b auto login].</returns>
        public static bool GetAutoLoginStatus()
        {
            // Reads AutoLogin from settings row 1. That row must exist, since the value is read
            // without a null check.
            SystemX settings = DBUtils.FetchById<SystemX>(1);
            return settings.AutoLogin;
        }

        public static bool SaveLastLoginUser(string sdid)
        {
            // Stores the sdid that GetLastLoginUser later resolves. Like the other settings
            // writers, it needs row 1 to exist.
            SystemX settings = DBUtils.FetchById<SystemX>(1);
            settings.LastLoginSDID = sdid;
            return  DBUtils.Update<SystemX>(settings);
        }

        public static bool SetAutoLoginStatus(bool bAutoLogin)
        {
            SystemX settings = DBUtils.FetchById<SystemX>(1);
            settings.AutoLogin = bAutoLogin;
            return DBUtils.Update<SystemX>(settings);
        }        

        /// <summary>
        /// Returns false when no user has this sdid. Otherwise it stores the remember flag and the
        /// account name together and returns the result of Update.
        /// </summary>
        public static bool SetSaveAccountBySDID(string sdid, bool isRemember,string account)
        {
            string whereCtl = " s_sdid = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            User user = DBUtils.FetchUnique<User>(whereCtl, param);
            if (user != null)
            {
                user.IsRememberAccount = isRemember;
                user.AccountName = account;
                return DBUtils.Update<User>(user);
            }
            return false;
        }

        public static User GetLastLoginUser()
        {
            SystemX settings = DBUtils.FetchById<SystemX>(1);

            // Resolves the stored LastLoginSDID to a user. The result is null when no user with
            // that sdid is found.
            return DBService.FetchUserBySDID(settings.LastLoginSDID);//通过本机存储的终端号/或老版本的ptId
        }

        private static readonly object uub_lock = new object();

        /// <summary>
        /// Puts every book from the "sys" database on this user's shelf, then copies each book's
        /// chapters from sys into the user database and sets its chapter counts.
        /// </summary>
        public static void AddReservedBooksForUser(string sdid)
        {
            //由服务器端提供权限数据，BootBook也就是自带书籍不考虑客户端权限控制。
            //获取所有预览书籍
            ICollection<Book> books = DBUtils.FetchAll<Book>("sys");
            if (books.Count == 0)
            {
                return;
            }
            // User books are linked first, because the loop below needs each UserUBook row to
            // exist. Chapters come from the "sys" database.
            AddOrUpdateUserBooks(sdid, books);
            foreach (Book book in books)
            {
                ICollection<Chapter> chapters = SysBookChapters(book.RpId, book.BookId);
                bool result = UpdateBookChapters(sdid, book.RpId, book.BookId, chapters);
                UserBook ubook = UserUBook(sdid, book.RpId, book.BookId);
                // UserUBook must return a row here, which AddOrUpdateUserBooks creates for a
                // non-empty sdid.
                ubook.TotalReadableChapterCount = chapters.Count;
                DBUtils.Update<UserBook>(ubook);
                // Seeds the unread count. For a fresh shelf entry with 0 unread chapters it
                // becomes chapters.Count, for example 20.
                UpdateUserBookChapterInfo(sdid, book.RpId, book.BookId, chapters.Count);
                // A failed chapter update stops processing of the remaining books, after this
                // book's counts are already saved.
                if (!result)
                {
                    return;
                }
            }
        }

        public static bool IsFirstRun()
        {
            SystemX x = DBUtils.FetchById<SystemX>(1);
            // A missing settings row counts as a first run.
            return x == null || x.FirstRun;
        }

        /// <summary>
        /// Unlike IsFirstRun, which treats a missing row as a first run, this method needs settings
        /// row 1 to exist.
        /// </summary>
        public static bool UpdateFirstRun(bool firstRun)
        {
            SystemX x = DBUtils.FetchById<SystemX>(1);

            x.FirstRun = firstRun;
            return DBUtils.Update<SystemX>(x);
        }

        /// <summary>
        /// Builds a comma separated list of the book's free chapter ids. Example: free chapters 1,
        /// 2 and 3 give "1,2,3", the same shape that UpdateChapterDownloadStatus accepts.
        /// </summary>
        public static string BookFreeChapterIds(int rpId, int bookId)
        {
            ICollection<Chapter> freeChapters = BookFreeChapters(rpId, bookId);
            StringBuilder builder = new StringBuilder();
            foreach (Chapter chapter in freeChapters)
            {
                builder.Append(chapter.ChapterId).Append(",");
            }

            // Drops the trailing comma, e.g. "1,2,3," becomes "1,2,3". No free chapters gives an
            // empty string.
            if (builder.Length > 0)
            {
                builder.Length = builder.Length - 1;
            }

            return builder.ToString();
        }

        public static void UpdateUserBookChapterInfo(string sdid, int rpId, int bookId, int chapterCount, int oldChapterCount = 0)
        {
            // Throws when the shelf entry is missing, unlike UpdateUBookReadProgress, which
            // returns false.
            UserBook ub = UserUBook(sdid, rpId, bookId);
            if (ub != null)
            {
                // Zero is read as "never counted", so the full chapter count is taken. Otherwise
                // the count shifts by the change in chapters: unread 3, old 10, new 14 gives 7.
                if (ub.UnreadChapterCount == 0)
                {
                    ub.UnreadChapterCount = chapterCount;
                }
                else
                {
                    // With the default oldChapterCount of 0, a nonzero unread count grows by the
                    // whole chapterCount.
                    ub.UnreadChapterCount = ub.UnreadChapterCount + chapterCount - oldChapterCount;
                }
                DBUtils.Update<UserBook>(ub);
            }
            else
            {
                throw new Exception("本地书籍不存在：rpId = " + rpId + ", bookId = " + bookId);
            }
        }

        /// <summary>
        /// Reserved books across the whole Book table, not per user. UserUBooksWithoutReserved and
        /// UserUBooksReserved build their filters from this list.
        /// </summary>
        internal static ICollection<Book> ReservedBooks()
        {
            string whereCtl = " b_reserved = ?";
            IList<object> param = new List<object>();
            param.Add(true);
            return DBUtils.Fetch<Book>(whereCtl, param);
        }


        public static bool SetUserBookAutoBuy(string sdid, int rpid, int bookid, bool isAutoBuy)
        {
            UserBook ub = UserUBook(sdid, rpid, bookid);
            // No row or no change returns true without writing.
            if (ub != null && ub.IsAutoBuy != isAutoBuy)
            {
                ub.IsAutoBuy = isAutoBuy;
                return DBUtils.Update<UserBook>(ub);
            }
            return true;
        }

        /// <summary>
        /// Same rule as SetUserBookAutoBuy: a missing entry or an unchanged value returns true
        /// without writing.
        /// </summary>
        public static bool SetSubscribe(string sdid, int rpid, int bookid, bool isSubscribe)
        {
            UserBook ub = UserUBook(sdid, rpid, bookid);
            if (ub != null && ub.IsSubscribed != isSubscribe)
            {
                ub.IsSubscribed = isSubscribe;
                return DBUtils.Update<UserBook>(ub);
            }
            return true;
        }

        /// <summary>
        /// A missing shelf entry reads as not subscribed.
        /// </summary>
        public static bool GetSubscribe(string sdid, int rpid, int bookid)
        {
            UserBook ub = UserUBook(sdid, rpid, bookid);
            if (ub != null)
            {
                return ub.IsSubscribed;
            }
            return false;
        }

        /// <summary>
        /// 用于适配ReadActivity的需求
        /// </summary>
        /// <returns></returns>
        public static SystemX GetSystem()
        {
            return DBUtils.FetchById<SystemX>(1);
        }

        /// <summary>
        /// The extended settings are also kept in a single row at id 1, and the result is returned
        /// as fetched.
        /// </summary>
        public static SystemExt GetSystemExt()
        {
            return DBUtils.FetchById<SystemExt>(1);
        }

        /// <summary>
        /// AddTime is stored as a local time string in the yyyy-MM-dd HH:mm pattern, so seconds are
        /// dropped and bookmarks made in the same minute share the same value.
        /// </summary>
        public static int AddBookmark(string sdid, int rpid, int bookid, int chapterId, string excerpt, string chapterName, int offset, string readTheme, int linenum, int countnum)
        {
            Bookmark bookmark = new Bookmark()
            {
                AddTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                BookId = bookid,
                ChapterId = chapterId,
                ChapterName = chapterName,
                Excerpt = excerpt,
                ReadTheme = readTheme,
                RpId = rpid,
                SDID = sdid,
                LineNum = linenum,
                CountNum = countnum,
                DocumentOffset = offset
            };
            return DBUtils.Add<Bookmark>(bookmark);
        }

        public static ICollection<Bookmark> FetchAllBookmarks(string sdid, int rpid, int bookid)
        {
            // This query lists rpid before bookid, unlike most book queries here, so the
            // parameters follow that order.
            string whereCtl = " s_sdid = ? AND i_rpid = ? AND i_bookid = ? ";
            IList<object> param = new List<object>();
            param.Add(sdid);
            param.Add(rpid);
            param.Add(bookid);
            return DBUtils.Fetch<Bookmark>(whereCtl, param);
        }

        public static void DeleteBookmarks(List<Bookmark> bookmarks)
        {
            DBUtils.BatchDelete<Bookmark>(bookmarks);
        }

        /// <summary>
        /// Log rows are kept in the database named "log", apart from the main one, and every log
        /// method here passes that name.
        /// </summary>
        public static int AddLog(AnalysisLog log)
        {
            return DBUtils.Add<AnalysisLog>(log, "log");
        }

        public static void AddLogs(ICollection<AnalysisLog> logs)
        {
            if (logs != null)
            {
                DBUtils.BatchAdd<AnalysisLog>(logs, "log");
            }
        }

        public static bool DelLog(AnalysisLog log)
        {
            return DBUtils.Delete<AnalysisLog>(log, "log");
        }

        public static void DelLogs(List<AnalysisLog> logs)
        {
            DBUtils.BatchDelete<AnalysisLog>(logs, "log");
        }

        public static ICollection<AnalysisLog> GetLogs()
        {
            return DBUtils.FetchAll<AnalysisLog>("log");
        }

        /// <summary>
        /// Configure rows are keyed by the s_user_id column, which receives the sdid.
        /// </summary>
        public static Configure UserConfig(string sdid)
        {
            string whereCtl = " s_user_id = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.FetchUnique<Configure>(whereCtl, param);
        }

        public static bool UpdateUserConfig(ZalnoVel.BizModel.Entity.Configure config)
        {
            return DBUtils.Update<ZalnoVel.BizModel.Entity.Configure>(config);
        }

        public static int AddUserConfig(ZalnoVel.BizModel.Entity.Configure config)
        {
            return DBUtils.Add<ZalnoVel.BizModel.Entity.Configure>(config);
        }


        /// <summary>
        /// Local text books are keyed by file path. GetLocalBook and LocalBook run the same query.
        /// </summary>
        public static LocalBook GetLocalBook(string filePath)
        {
            string whereCtl = " s_filepath = ? ";
            IList<object> param = new List<object>();
            param.Add(filePath);
            return DBUtils.FetchUnique<LocalBook>(whereCtl, param);
        }

        public static ICollection<LocalBook> FetchAllLocalBook()
        {
            return DBUtils.FetchAll<LocalBook>();
        }

        public static void AddLocalBook(LocalBook book)
        {
            if (book != null)
            {
                DBUtils.Add<LocalBook>(book);
            }
        }

        public static void AddLocalBook(ICollection<LocalBook> books)
        {
            if (books != null)
            {
                DBUtils.BatchAdd<LocalBook>(books);
            }
        }

        public static ICollection<Bookmark_LocalText> FetchAllBookmarks_LocalText(string filePath)
        {
            string whereCtl = " s_filepath = ?";
            IList<object> param = new List<object>();
            param.Add(filePath);
            return DBUtils.Fetch<Bookmark_LocalText>(whereCtl, param);
        }

        public static LocalBook LocalBook(string filePath)
        {
            string whereCtl = " s_filepath = ?";

            IList<object> param = new List<object>();
            param.Add(filePath);
            return DBUtils.FetchUnique<LocalBook>(whereCtl, param);
        }

        /// <summary>
        /// Mirrors UpdateUBookReadProgress for a local file, without a read percent, and returns
        /// false when no row has this path.
        /// </summary>
        public static bool UpdateLocalBookReadProgress(string filePath, int readProgress, int lastReadChapterId, int linenum, int countnum)
        {
            LocalBook ub = LocalBook(filePath);
            if (ub == null)
            {
                return false;
            }
            ub.ReadProgress = readProgress;
            ub.LastReadChapterId = lastReadChapterId;
            ub.LastReadTime = DateTime.Now;
            ub.LineNum = linenum;
            ub.CountNum = countnum;
            return DBUtils.Update<LocalBook>(ub);
        }

        public static void DeleteBookmarks(List<Bookmark_LocalText> bookmarks)
        {
            DBUtils.BatchDelete<Bookmark_LocalText>(bookmarks);
        }

        /// <summary>
        /// Local bookmarks are keyed only by file path, with no sdid, so they are shared by all
        /// users of the device.
        /// </summary>
        public static int AddLocalBookmark(string filePath, int chapterId, string excerpt, string chapterName, int offset, string readTheme, int linenum, int countnum)
        {
            Bookmark_LocalText bookmark = new Bookmark_LocalText()
            {
                AddTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                FilePath = filePath,
                ChapterId = chapterId,
                ChapterName = chapterName,
                Excerpt = excerpt,
                ReadTheme = readTheme,
                LineNum = linenum,
                CountNum = countnum,
                DocumentOffset = offset
            };
            return DBUtils.Add<Bookmark_LocalText>(bookmark);
        }

        public static bool UpdateLocalTextBook(LocalBook ubInDb)
        {
            return DBUtils.Update<LocalBook>(ubInDb);
        }

        /// <summary>
        /// Deletes by path. Bookmarks for that path in Bookmark_LocalText are not removed here.
        /// </summary>
        public static bool RemoveLocalUserBook(string filePath)
        {
            IList<object> param = new List<object>();
            param.Add(filePath);
            string whereCtl = " s_filepath = ? ";
            return DBUtils.Delete<LocalBook>(whereCtl, param);
        }

        public static void RemoveLocalUserBooks(List<LocalBook> userBooks)
        {
            DBUtils.BatchDelete<LocalBook>(userBooks);
        }

        /// <summary>
        /// Returns only the coupons that were new for this sdid, after inserting them. Example:
        /// with stored codes A and B, incoming A and C gives back just C, flagged New.
        /// </summary>
        public static ICollection<Coupon> AddCoupons(string sdid, ICollection<Coupon> coupons)
        {
            ICollection<Coupon> ucoupons = UserCoupons(sdid);
            Dictionary<string, Coupon> code2Coupon = new Dictionary<string, Coupon>();
            foreach (Coupon coupon in ucoupons)
            {
                // Add throws if two stored coupons share a code.
                code2Coupon.Add(coupon.CouponCode, coupon);
            }
            {
                ICollection<Coupon> newCoupons = new List<Coupon>();
                foreach (Coupon coupon in coupons)
                {
                    // Only coupons with unseen codes are stored, and they are flagged New.
                    // Duplicates within the incoming list are not filtered.
                    if (!code2Coupon.ContainsKey(coupon.CouponCode))
                    {
                        coupon.New = true;
                        newCoupons.Add(coupon);
                    }
                }
                DBUtils.BatchAdd<Coupon>(newCoupons);
                return newCoupons;
            }
        }

        public static ICollection<Coupon> UserCoupons(string sdid)
        {
            string whereCtl = " s_sdid = ?";
            IList<object> param = new List<object>();
            param.Add(sdid);
            return DBUtils.Fetch<Coupon>(whereCtl, param);
        }

        /// <summary>
        /// Does nothing when the chapter is missing, and the result of Update is not returned.
        /// </summary>
        public static void UpdateChapterMD5Status(int rpId, int bookId, int chapterId, bool md5Valid)
        {
            Chapter chapter = FetchChapterByBizPK(rpId, bookId, chapterId);
            if (chapter != null)
            {
                chapter.MD5Valid = md5Valid;
                DBUtils.Update<Chapter>(chapter);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal, e.g. O'Neil becomes
        /// O''Neil. A null value becomes an empty literal, not SQL NULL.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Filters a comma separated id list down to the characters a numeric IN list needs. Every
        /// other character is dropped, not rejected, so "12a,3" becomes "123".
        /// </summary>
        private static string SqlIdList(string ids)
        {
            // Null or empty input returns an empty string at once.
            if (string.IsNullOrEmpty(ids))
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            foreach (char c in ids)
            {
                if ((c >= '0' && c <= '9') || c == ',' || c == '-' || c == ' ')
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
    }
}
