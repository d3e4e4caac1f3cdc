/*
 * Keeps the book shelf: one shared manager holds cloud books keyed "RpId_BookId" and local files
 * keyed by path, and mirrors them into the view model's visible list and lookup dictionary.
 * LoadBookFromDB fills the caches from the database, and FlushBooks2UI then copies them into the
 * view and drops view entries no longer cached. Push messages, shelf sync results and file-watcher
 * events add, remove or flag books, and UpdateBookKeys and UpdateResult track books with new
 * chapters. Changes to the view-model collections go through the UI dispatcher. Each such change
 * ends by refreshing the status bar counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Amib.Threading;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizModel.ViewModel;
using Book = ZalnoVel.BizModel.DataModel.Book;
using ZalnoVel.BizService.APIWorks;
using static ZalnoVel.BizService.APIWorks.SyncWorkQueue;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI.Native;
using static ZalnoVel.UI.StatusBar;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.BizService;
using ZalnoVel.BizService.Push;
using ZalnoVel.BizService.ThreadPool;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Singleton that owns the shelf caches, the view model and the worker pools; its constructor
    /// is private, so it is reached only through Instance.
    /// </summary>
    public class BookShelfManager
    {
        #region field property

        /// <summary>
        /// Volatile so that a thread passing the unlocked null check in Instance sees a fully
        /// constructed object rather than a partly written reference.
        /// </summary>
        private static volatile BookShelfManager instance;
        /// <summary>
        /// Lock object used only to guard creation of the singleton in Instance.
        /// </summary>
        private static object syncRoot = new Object();


        /// <summary>
        /// Cloud shelf books keyed "RpId_BookId", for example RpId 3 and BookId 1024 give "3_1024";
        /// the same key format is used for UserBooksDict and UpdateBookKeys.
        /// </summary>
        public IDictionary<string, Book> UserBooksCache { get; set; }

        /// <summary>
        /// Local books keyed by their full file path, the same key used for them in UserBooksDict.
        /// </summary>
        public IDictionary<string, LocalBookEx> LocalBooksCache { get; set; }

        public ShelfPageViewModel ViewModel { get; set; }

        /// <summary>
        /// Set by ApplyFilter and reset to null by ClearFilter.
        /// </summary>
        private IShelfFilter currentFilter;

		//记录当前更新的图书的KEY
		public IList<string> UpdateBookKeys = new List<string>();

        /// <summary>
        /// Watches the folders of local books; InitFileMoniter creates it and registers the handler
        /// that rekeys moved books.
        /// </summary>
        private FileMonitor fileMonitor;
        /// <summary>
        /// Highest-priority pool; FlushBooks2UI queues its work here.
        /// </summary>
        public SmartThreadPool ThreadPool;

        public SmartThreadPool LowPriThreadPool;

        /// <summary>
        /// Raised with the current SDID when a shelf-change push carries a higher counter than any
        /// seen before.
        /// </summary>
        public Action<string> UserShelfUpdated;

        /// <summary>
        /// Highest shelf-change counter seen in a push; static, so it outlives CleanUserConfig and
        /// a change of SDID.
        /// </summary>
        private static int lastShelfGetTimes = 0;

        /// <summary>
        /// Double-checked lock: the outer check avoids locking once the instance exists, and the
        /// inner check stops two threads that both saw null from each creating one.
        /// </summary>
        public static BookShelfManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new BookShelfManager();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion

        #region public method

        #region ctor

        private BookShelfManager()
        {
            // The main pool starts running at once with threads at Highest priority.
            STPStartInfo startInfo = new STPStartInfo();
            startInfo.StartSuspended = false;
            startInfo.ThreadPriority = ThreadPriority.Highest;
            ThreadPool = new SmartThreadPool(startInfo);

            // The second pool runs at Normal priority.
            STPStartInfo startInfo2 = new STPStartInfo();
            startInfo2.StartSuspended = false;
            startInfo2.ThreadPriority = ThreadPriority.Normal;
            startInfo.MaxWorkerThreads = 2;
            LowPriThreadPool = new SmartThreadPool(startInfo2);
            // The caches and view model must exist before InitFileMoniter, which passes ViewModel
            // and LocalBooksCache.Values to the file monitor.
            UserBooksCache = new Dictionary<string, Book>();
            LocalBooksCache = new Dictionary<string, LocalBookEx>();
            ViewModel = new ShelfPageViewModel();
            InitFileMoniter();
		}
        #endregion

        /// <summary>
        /// Stores the filter and lets it act on the visible list itself; UserBooksCache is left as
        /// it is, so ClearFilter can rebuild from it.
        /// </summary>
        public void ApplyFilter(IShelfFilter filter)
        {
            this.currentFilter = filter;
            filter.Filter(ViewModel.UserBooks);
        }

        /// <summary>
        /// Rebuilds the visible list only from UserBooksCache, so local books are not put back
        /// here; UserBooksDict is not touched.
        /// </summary>
        public void ClearFilter()
        {
            currentFilter = null;
            this.ViewModel.UserBooks.Clear();
            foreach(var book in UserBooksCache)
            {
                ViewModel.UserBooks.Add(book.Value);
            }
        }

        /// <summary>
        /// The modify handler reads the first pair of the event data: its key is the book's old
        /// path and its value the book, whose URI is the new key.
        /// </summary>
        public void InitFileMoniter()
        {
            fileMonitor = new FileMonitor();
            fileMonitor.RegisterBookData(ViewModel, LocalBooksCache.Values);
            fileMonitor.RegisterModifyAction((data) =>
            {
                // The old key is removed from both the cache and UserBooksDict, and the same book
                // is added again under its URI, so later lookups by path find it.
                var entry = data.ElementAt(0);
                if (this.LocalBooksCache.ContainsKey(entry.Key))
                {
                    this.LocalBooksCache.Remove(entry.Key);
                }

                this.LocalBooksCache.Add(entry.Value.URI, entry.Value);
                this.ViewModel.UserBooksDict.Remove(entry.Key);
                this.ViewModel.UserBooksDict.Add(entry.Value.URI, entry.Value);
            });
        }

        /// <summary>
        /// Applies a shelf diff from sync: adds new cloud books, removes dropped ones, and flags
        /// books with new chapters. Each collection may be null, and a null collection is skipped.
        /// </summary>
        internal void UpdateShelfBooks(ICollection<BookExt> removedBooks, ICollection<BookExt> addedBooks, ICollection<BookExt> updatedBooks)
        {
            // The lock is held during the synchronous UI call, so the caches stay unchanged until
            // the UI thread has finished the whole diff.
            lock (this)
            {
                UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {
                    #region add book
                    if (addedBooks != null)
                    {
                        foreach (var item in addedBooks)
                        {
                            var key = item.RpId + "_" + item.BookId;
                            Book temp = null;
                            // A key already in UserBooksDict is skipped, so a duplicate add leaves
                            // the existing Book object as it is.
                            if (!this.ViewModel.UserBooksDict.TryGetValue(key, out temp))
                            {
                                var book = new Book();
                                book.Update(item);

                                GetPinYin(book);
                                this.ViewModel.UserBooksDict.Add(key, book);
                                this.ViewModel.UserBooks.Add(book);
                                this.UserBooksCache[key] = book;
								// While a shelf sync is running, a new book is queued at once at
								// highest priority and moved to the front of the sync queue, with
								// its download state reset to queued at 0%.
								if (this.ViewModel.SyncState == SyncState.Syncing)
								{
									book.DownloadError = false;
									book.BookStatus = BookStatus.InQueue;
									book.DownloadPercent = 0;
									var work = new SyncBook(book.RpId, book.BookId, ApiPoolData.Instance.SDID);
									work.Priority = WorkItemPriority.Highest;
									work.SubmitBySyncShelf = true;
									// The key is removed from UpdateBookKeys so that the count
									// shown when the work ends before download leaves this book
									// out.
									BookShelfManager.Instance.UpdateBookKeys.Remove(book.RpId + "_" + book.BookId);
									work.EndedBeforeDownload += (object s, WorkEventArgs args) =>
									{
										StatusBarManager.Instance.SetBookUpdateCount(BookShelfManager.Instance.UpdateBookKeys.Count);
									};
									SyncWorkQueue.SyncWorksSingleton.AddSyncWork(work);
									SyncWorkQueue.SyncWorksSingleton.MoveUpWork(work.RpId, work.BookId, work.SDID);
								}
							}
                        }
                    }
                    #endregion add book

                    #region remove book
                    if (removedBooks != null)
                    {
                        foreach (var item in removedBooks)
                        {
                            var key = item.RpId + "_" + item.BookId;
                            Book temp = null;
                            // The book is removed from the search and update views, the
                            // pending-update keys, the visible list, the dictionary and the cache,
                            // so no view keeps a stale reference.
                            if (this.ViewModel.UserBooksDict.ContainsKey(key))
                            {
                                if (this.ViewModel.UserBooksDict.TryGetValue(key, out temp))
                                {
                                    this.ViewModel.SearchResult.Remove(temp);
                                    this.ViewModel.UpdateResult.Remove(temp);
                                    this.UpdateBookKeys.Remove(key);
                                    this.ViewModel.UserBooks.Remove(temp);
                                    this.ViewModel.UserBooksDict.Remove(key);
                                    this.UserBooksCache.Remove(key);
                                }
                            }
                        }
                    }
                    #endregion remove book

                    #region update book
                    if (updatedBooks != null)
                    {
                        foreach (var item in updatedBooks)
                        {
                            var key = item.RpId + "_" + item.BookId;
                            Book temp = null;

                            // Only books on the shelf that are not already flagged are handled, so
                            // a repeated update for the same key adds no second UpdateResult
                            // entry.
                            if (this.ViewModel.UserBooksDict.ContainsKey(key) && !this.UpdateBookKeys.Any(k => k == key))
                            {
                                if (this.ViewModel.UserBooksDict.TryGetValue(key, out temp))
                                {
                                    temp.HasUpdate = true;
                                    // The Book keeps the chapter time and name from the server
                                    // data so the shelf can show the newest chapter.
                                    temp.LastUpdateTime = item.LastUpdateChapterts;
                                    temp.LastUpdateChapterName = item.LastUpdateChapterName;
                                    this.ViewModel.UpdateResult.Add(temp);


                                    this.UpdateBookKeys.Add(key);
                                }
                            }
                        }
                    }
                    #endregion update book

                    // The status bar count is taken from UpdateResult after all three passes, so
                    // it includes this call's additions and removals.
                    StatusBarManager.Instance.SetBookUpdateCount(this.ViewModel.UpdateResult.Count);

                    UpdateBooksCount(Constants.DownloadItemType.Update);
                }));
            }
        }



        /// <summary>
        /// 从数据库中加载书架信息
        /// </summary>
        internal void LoadBookFromDB()
        {
			// Update keys are rebuilt from the HasUpdate flags read below, so keys from an earlier
			// user or load do not carry over.
			UpdateBookKeys.Clear();
			
			// load local books
            if (this.LocalBooksCache.Count == 0)
            {
                // Local books are read from the database only while the local cache is empty; on
                // later calls the cached objects are kept.
                var localBooks = DBService.FetchAllLocalBook().ToList();
                // Newest read first; when two records share a FilePath, the first one added wins,
                // so the most recently read record is kept.
                localBooks = localBooks.OrderByDescending(b => b.LastReadTime).ToList();
                lock (this)
                {
                    foreach (var book in localBooks)
                    {
                        var b = new LocalBookEx(book);
                        b.IsLocalBook = true;
                        // Fills the view fields and then pinyin initials, and watches the folder
                        // so moves and deletes of the file can be noticed.
                        UpdateLocalBookEx(book, b);

                        GetpinYin(book, b);

                        MonitorFile(b.URI);

                        LocalBookEx temp = null;
                        if (!this.LocalBooksCache.TryGetValue(book.FilePath, out temp))
                            this.LocalBooksCache.Add(book.FilePath, b);
                    }
                }
            }

            //load user books;
            var userBooksEx = DBService.UserBooksExt(ApiPoolData.Instance.SDID, withReserved: true).OrderByDescending(b => b.UpdateShelfStatusTime).ToList();
            // LINQ ordering is stable, so books are ordered by last read time, and books with the
            // same read time keep the newer-shelf-status-first order from the first sort.
            userBooksEx = userBooksEx.OrderByDescending(b => b.LastReadTime).ToList();

            lock (this)
            {
                foreach (var bookEx in userBooksEx)
                {
                    var book = new Book();
                    book.Update(bookEx);
                    // Reserved books are marked as having chapter info on both the new Book and
                    // the source record.
                    if (bookEx.IsReserved)
                    {
                        book.IsChapterInfoExists = true;
                        bookEx.IsChapterInfoExists = true;
                    }

                    Book temp = null;
                    var key = book.RpId + "_" + book.BookId;
                    // An existing cached Book is updated in place rather than replaced, so view
                    // collections that already hold that object see the new values.
                    if (this.UserBooksCache.TryGetValue(key, out temp))
                    {
                        temp.Update(bookEx);
                    }
                    else
                    {
                        this.UserBooksCache[key] = book;
                    }


					//添加需要更新图书的KEY
					if (book.HasUpdate && !this.UpdateBookKeys.Any(k => k == key))
					{
						this.UpdateBookKeys.Add(key);
					}

                    GetPinYin(book);
                }
            }

        }

        /// <summary>
        /// Watches the book's folder and that folder's parent. Example: "D:\Shelf\Novels\a.txt"
        /// watches "D:\Shelf\Novels" and "D:\Shelf"; a path with no backslash adds no watcher, and
        /// a folder that does not exist is skipped.
        /// </summary>
        private void MonitorFile(string filePath)
        {
            var i = filePath.LastIndexOf(@"\");
            if (i > -1)
            {
                var dirPath = filePath.Substring(0, i);
                if (Directory.Exists(dirPath))
                {
                    fileMonitor.AddFileSystemWatcher(filePath.Substring(0, i));
                }

                var k = dirPath.LastIndexOf(@"\");
                if (k > -1)
                {
                    // Because dirPath is a prefix of filePath, cutting filePath at the index found
                    // in dirPath gives the parent folder.
                    var rootPath = filePath.Substring(0, k);
                    if (Directory.Exists(rootPath))
                    {
                        fileMonitor.AddFileSystemWatcher(filePath.Substring(0, k));
                    }
                }

            }
        }

        /// <summary>
        /// Copies the stored local record into the shelf item. Local books always appear fully
        /// downloaded with no updates, auto-buy or subscription.
        /// </summary>
        private static void UpdateLocalBookEx(LocalBook book, LocalBookEx b)
        {
            b.Id = book.Id;
            b.BookName = book.BookName;
            b.CoverImgUrl = book.CoverImageLocalURL;
            b.DeleteLocalCoverUrl = book.DeleteCoverImageLocalURL;
            b.DownloadPercent = 1.0;
            b.BookStatus = BookStatus.Success;
            b.IsChapterInfoExists = true;
            b.HasUpdate = false;
            b.IsAutoBuy = false;
            b.IsSubscribled = false;
            b.LastReadTime = book.LastReadTime;

            b.ShowOverlayer = false;
            b.ReadPercent = book.ReadProgress;
            // Whether the file is still on disk decides both IsBookExist, which FlushBooks2UI
            // counts as invalid, and which cover is shown.
            b.IsBookExist = File.Exists(book.FilePath);
            // Stored as a "yyyy-MM-dd HH:mm:ss" text, with 24-hour time, matching the text format
            // used by AddBook.
            b.UpdateShelfStatusTime = book.AddedTime.ToString("yyyy-MM-dd HH:mm:ss");


            b.UpdateCover(b.IsBookExist ? b.CoverImgUrl : b.DeleteLocalCoverUrl);
        }

        /// <summary>
        /// Takes the first entry of the queue of name initials; the author initials are a fixed
        /// placeholder because local books have no author data.
        /// </summary>
        private static void GetpinYin(LocalBook book, LocalBookEx b)
        {
            var namePy = SearchBookHelper.GetFirstNames(book.BookName);
            b.BookNamePinyin = namePy.Dequeue();
            //暂无
            b.AuthorNamePinyin = "WZ";
        }

        /// <summary>
        /// Takes the first queued initials for title and author; a null or empty queue leaves that
        /// pinyin field as it was.
        /// </summary>
        private static void GetPinYin(Book book)
        {

            var namePy = SearchBookHelper.GetFirstNames(book.BookName);
            if (namePy != null && namePy.Count > 0)
            {
                book.BookNamePinyin = namePy.Dequeue();
            }
            var authorPy = SearchBookHelper.GetFirstNames(book.AuthorName);
            if (authorPy != null && authorPy.Count > 0)
            {
                book.AuthorNamePinyin = authorPy.Dequeue();
            }
        }

        #region flush ui

        /// <summary>
        /// InvalidateCount is reset on the calling thread before the work is queued, and the pool
        /// thread then counts missing local files into it again.
        /// </summary>
        public void FlushBooks2UI()
        {
            this.ViewModel.InvalidateCount = 0;
            this.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
            {

                try
                {
                    // Collects every key that should stay on the shelf, so the removal pass below
                    // can tell which visible entries are no longer cached.
                    var sb = new StringBuilder();
                    lock (this)
                    {
                        #region local books
                        foreach (var item in LocalBooksCache.Values)
                        {
                            if (item != null && !item.IsBookExist)
                            {
                                ViewModel.InvalidateCount++;
                            }
                            // Local books are keyed by file path in UserBooksDict; only local
                            // books newly added to the view have their path put into the key text.
                            if (!ViewModel.UserBooksDict.ContainsKey(item.LocalBookEntity.FilePath))
                            {
                                // The view-model collections are changed on the UI thread, while
                                // this loop reads the caches under the manager lock on the pool
                                // thread.
                                UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                                {
                                    ViewModel.UserBooks.Add(item);
                                    ViewModel.UserBooksDict.Add(item.LocalBookEntity.FilePath, item);
                                }));

                                sb.Append(item.LocalBookEntity.FilePath);
                            }

                        }

                        #endregion local books

                        #region user books

                        foreach (var item in UserBooksCache.Values)
                        {
                            Book temp = null;
                            var key = item.RpId + "_" + item.BookId;
                            if (!ViewModel.UserBooksDict.TryGetValue(key, out temp))
                            {
                                UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                                {
                                    ViewModel.UserBooksDict.Add(key, item);
                                    ViewModel.UserBooks.Add(item);
                                }));
                            }

                            // Every cached cloud key is added, whether it was just added or was
                            // already visible.
                            sb.Append(key);
                        }
                        #endregion user books
                    }

                    #region remove invalid books

                    // Keys are joined with no separator, and a book stays when its key appears
                    // anywhere inside this text.
                    var cachedKeys = sb.ToString();
                    List<string> toDelete = new List<string>();
                    // The visible list is copied to an array first, so the loop does not enumerate
                    // a collection that the UI thread may change.
                    var books = new Book[ViewModel.UserBooks.Count];
                    ViewModel.UserBooks.CopyTo(books, 0);
                    foreach (var book in books)
                    {
                        var key = book.RpId + "_" + book.BookId;
                        if (!cachedKeys.Contains(key))
                        {
                            toDelete.Add(key);
                        }
                    }

                    foreach (var item in toDelete)
                    {
                        Book temp = null;
                        if (ViewModel.UserBooksDict.ContainsKey(item))
                        {
                            // The key is looked up again on the UI thread because the entry may
                            // have been removed since the check on the pool thread.
                            UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                            {
                                if (this.ViewModel.UserBooksDict.TryGetValue(item, out temp)) // 如果书架里面本来就没有他 则直接跳过
                                {
                                    this.ViewModel.SearchResult.Remove(temp);
                                    this.ViewModel.UpdateResult.Remove(temp);

                                    ViewModel.UserBooks.Remove(temp);
                                    ViewModel.UserBooksDict.Remove(item);
                                }
                            }));
                        }
                    }

                    #endregion remove invalid books
                }
                catch (InvalidOperationException e)
                {
                    GlobalTrace.CommonLog.Error(e);
                }
                UpdateBooksCount(Constants.DownloadItemType.Update);

                // UpdateResult is rebuilt from UpdateBookKeys, and the status bar count shown
                // afterwards is based on that rebuilt list.
                FindUpdateBooks(this.UpdateBookKeys);
                //将表示更新的数字放在状态栏中
                StatusBarManager.Instance.SetBookUpdateCount(this.ViewModel.UpdateResult.Count);
            }));
        }

        #endregion

        /// <summary>
        /// Removes one local book by path from the cache, the view and the database; a path not in
        /// LocalBooksCache does nothing. It runs on the caller's thread with no dispatcher.
        /// </summary>
        internal void DeleteBook(string path)
        {
            LocalBookEx book = null;
            if (this.LocalBooksCache.TryGetValue(path, out book))
            {
                this.LocalBooksCache.Remove(path);
                this.ViewModel.UserBooksDict.Remove(path);
                this.ViewModel.UserBooks.Remove(book);
                if (this.ViewModel.SearchResult.Contains(book))
                {
                    this.ViewModel.SearchResult.Remove(book);
                }
                DBService.RemoveLocalUserBook(path);
                this.UpdateBooksCount(Constants.DownloadItemType.Update);
            }
        }

        /// <summary>
        /// 清除无效书籍: takes off the shelf every local book whose file is gone.
        /// </summary>
        public void DeleteInvalideBooks()
        {
            // The matching paths are copied into a list first, because DeleteBook removes entries
            // from LocalBooksCache and changing a dictionary while it is being enumerated throws.
            var invalidPaths = this.LocalBooksCache.Where(p => p.Value != null && !p.Value.IsBookExist).Select(p => p.Key).ToList();
            foreach (var path in invalidPaths)
            {
                DeleteBook(path);
            }
            // Every invalid book has been removed, so the invalid count is set back to zero.
            this.ViewModel.InvalidateCount = 0;
        }

        /// <summary>
        /// The key is checked on the calling thread, and all removals are then done on the UI
        /// thread; a key not in UserBooksDict does nothing.
        /// </summary>
        internal void DeleteBook(int rpid, int bookid, string sdid)
        {
            var key = rpid + "_" + bookid;
            Book temp = null;
            if (this.ViewModel.UserBooksDict.TryGetValue(key, out temp))
            {
                UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {

                    this.ViewModel.UserBooksDict.Remove(key);
                    this.ViewModel.UserBooks.Remove(temp);
                    if (this.ViewModel.SearchResult.Contains(temp))
                    {
                        this.ViewModel.SearchResult.Remove(temp);
                    }
					if (this.UpdateBookKeys.Contains(key))
					{
						this.UpdateBookKeys.Remove(key);
					}
					if (this.ViewModel.UpdateResult.Contains(temp))
					{
						this.ViewModel.UpdateResult.Remove(temp);
					}
					this.UserBooksCache.Remove(key);


                    // After the shelf state is cleared locally, a DeleteBook work item for the
                    // same rpid, bookid and sdid is queued on the common pool.
                    var work = new DeleteBook(rpid, bookid, sdid);
                    ThreadPoolUtils.AddToCommon(work);

                    StatusBarManager.Instance.SetBookUpdateCount(this.ViewModel.UpdateResult.Count);
                    this.UpdateBooksCount(Constants.DownloadItemType.Update);
                }));
            }

        }

        /// <summary>
        ///通过rpid和bookid找到对应的book信息
        /// </summary>
        /// <param name="rpId"></param>
        /// <param name="bookId"></param>
        /// <returns></returns>
        public Book FindBook(int rpId, int bookId)
        {
            // Returns null when the key is absent; otherwise reads through the view model's
            // indexer with the same "RpId_BookId" key.
            var key = rpId + "_" + bookId;
            if (!this.ViewModel.UserBooksDict.ContainsKey(key))
                return null;
            return this.ViewModel[key];
        }

        /// <summary>
        /// 清空内存中的用户设置信息
        /// </summary>
        /// <param name="sdid"></param>
        public void CleanUserConfig(string sdid = null)
        {
            // The view collections are cleared on the UI thread first, and then the cache under
            // the manager lock.
            UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {
                    this.ViewModel.UserBooksDict.Clear();
                    this.ViewModel.UserBooks.Clear();
                }));
            lock (this) { this.UserBooksCache.Clear(); }
            // Forces a garbage collection after the shelf objects are dropped.
            System.GC.Collect();
        }
        #endregion

        #region private method

        /// <summary>
        /// 查找字符串是否存在
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public bool Search(string keyword)
        {
            this.ViewModel.SearchResult.Clear();

            if (this.ViewModel.SearchResult.Count != 0)
                return true;
            return false;
        }


        /// <summary>
        /// 更新书架的回调函数
        /// </summary>
        /// <param name="msg"></param>
        public void UpdateShelfCallback(PushMessage msg)
        {
            if (msg.sdid != ApiPoolData.Instance.SDID)
            {
                return;
            }
            var item = (PushMessage.PushType)msg.type;
            if (item == PushMessage.PushType.PUSH_SYNC_UPDATE_BOOKCHAPTER)
            {
                #region 更新章节
                // Expects "rpid_bookid_chapterid", for example "3_1024_77", which gives rpid 3 and
                // bookId 1024. An empty value, a missing part or a part that is not a number
                // returns without action; the chapter id is parsed only to check its form.
                var rpid_bookid = PushMessage.getRpidBookidChapterid(msg);
                if (string.IsNullOrEmpty(rpid_bookid))
                {
                    return;
                }
                int rpid = 0, bookId = 0;

                try
                {
                    rpid = int.Parse(rpid_bookid.Split('_')[0]);
                    bookId = int.Parse(rpid_bookid.Split('_')[1]);
                    int.Parse(rpid_bookid.Split('_')[2]);

                }
                catch (Exception)
                {
                    return;
                }
                Book book = null;
                var key = rpid + "_" + bookId;
                // A book already in UpdateResult or UpdateBookKeys, or not on the shelf, is
                // skipped, so repeated pushes do not start repeated checks.
                if (this.ViewModel.UpdateResult.Any(b => b.RpId == rpid && b.BookId == bookId))
                {
                    //书已经在更新列表之中
                }
                else if (this.UpdateBookKeys.Any(k => k == key))
                { }
                else if (this.ViewModel.UserBooksDict.TryGetValue(key, out book))
                {
                    // The update is confirmed by a CheckBookUpdate work item on the sync pool;
                    // only a Success result flags the book, and that is done on the UI thread.
                    var r = new CheckBookUpdate(rpid, bookId, ApiPoolData.Instance.SDID);
                    r.Ended += delegate(object s,WorkEventArgs args)
                    {
                        if(args.Status == WorkStatus.Success)
                            UIDispatcher.Invoke_Syn(new ThreadStart(()=>{
                                book.HasUpdate = true;
								// As in UpdateShelfBooks, while a shelf sync is running the
								// flagged book is also queued at highest priority and moved to the
								// front of the sync queue.
								if (this.ViewModel.SyncState == SyncState.Syncing)
								{
									book.DownloadError = false;
									book.BookStatus = BookStatus.InQueue;
									book.DownloadPercent = 0;
									var work = new SyncBook(book.RpId, book.BookId, ApiPoolData.Instance.SDID);
									work.Priority = WorkItemPriority.Highest;
									work.SubmitBySyncShelf = true;
									BookShelfManager.Instance.UpdateBookKeys.Remove(book.RpId + "_" + book.BookId);
									work.EndedBeforeDownload += (object workSender, WorkEventArgs workArgs) =>
						{
							StatusBarManager.Instance.SetBookUpdateCount(BookShelfManager.Instance.UpdateBookKeys.Count);
						};
									SyncWorkQueue.SyncWorksSingleton.AddSyncWork(work);
									SyncWorkQueue.SyncWorksSingleton.MoveUpWork(work.RpId, work.BookId, work.SDID);
								}
								// After a confirmed update the book is added to UpdateResult and
								// its key to UpdateBookKeys, so later pushes for it are skipped.
								this.ViewModel.UpdateResult.Add(book);
								this.UpdateBookKeys.Add(key);

								StatusBarManager.Instance.SetBookUpdateCount(this.ViewModel.UpdateResult.Count);

                                UpdateBooksCount(Constants.DownloadItemType.Update);
                            }));
                    };
                    ThreadPoolUtils.AddToSync(r);
                }

                #endregion 更新章节
            }
           //通知客户端，有书架改变
            else if (item == PushMessage.PushType.PUSH_SYNC_UPDATE_SHELF)
            {
                //将获取次数进行缓存
                int shelfGetTimes = 0;
                // The extend field holds a counter; text that cannot be parsed gives 0, which is
                // never greater than the stored value.
                int.TryParse(msg.extend, out shelfGetTimes);
                // Only a strictly higher counter raises UserShelfUpdated. Example: stored 4, push
                // "5" raises it and stores 5, and a second "5" is ignored.
                if (lastShelfGetTimes<shelfGetTimes)
                {
                    lastShelfGetTimes = shelfGetTimes;
                    if (this.UserShelfUpdated != null)
                    {
                        this.UserShelfUpdated(ApiPoolData.Instance.SDID);
                    }
                }
            }


        }

        /// <summary>
        /// On the UI thread, removes cached cloud books from the search results and then empties
        /// UserBooksCache.
        /// </summary>
        internal void ClearSearchIndex()
        {
            UIDispatcher.Invoke_Syn(new ThreadStart(() =>
            {
                foreach (var book in UserBooksCache.Values)
                {
                    ViewModel.SearchResult.Remove(book);
                }
                UserBooksCache.Clear();
            }));
        }

        /// <summary>
        /// Rebuilds UpdateResult from keys: it is cleared first, then each key found in
        /// UserBooksCache flags its Book and adds it once. A key not in the cache is skipped.
        /// </summary>
        internal void FindUpdateBooks(IList<string> updateBookKeys)
        {
            UIDispatcher.Invoke_Syn(new ThreadStart(
                this.ViewModel.UpdateResult.Clear
                ));
            foreach (var k in updateBookKeys)
            {
				if (this.UserBooksCache.ContainsKey(k))
				{
					Book bex = this.UserBooksCache[k];
					UIDispatcher.Invoke_Syn(new System.Threading.ThreadStart(delegate()
					{
						bex.HasUpdate = true;
						// Matches on RpId and BookId so that a key listed twice still gives only
						// one UpdateResult entry.
						if (!this.ViewModel.UpdateResult.Any(b => b.RpId == bex.RpId && b.BookId == bex.BookId))
						{
							this.ViewModel.UpdateResult.Add(bex);
						}
					}));
				}
            }
            StatusBarManager.Instance.SetBookUpdateCount(this.ViewModel.UpdateResult.Count);
        }

        /// <summary>
        /// Same rebuild as the key overload, with each key built from RpId and BookId in the same
        /// "RpId_BookId" form used elsewhere.
        /// </summary>
        internal void FindUpdateBooks(IList<BookExt> updateBooks)
        {
            UIDispatcher.Invoke_Syn(new ThreadStart(this.ViewModel.UpdateResult.Clear));

            foreach (var bex in updateBooks)
            {
                // 对比数据
                var key = string.Format("{0}_{1}", bex.RpId, bex.BookId);
                if (this.UserBooksCache.ContainsKey(key))
                {
                    Book book = this.UserBooksCache[key];
                    UIDispatcher.Invoke_Syn(new System.Threading.ThreadStart(delegate()
                    {
                        book.HasUpdate = true;
                        if (!this.ViewModel.UpdateResult.Any(b => b.RpId == book.RpId && b.BookId == book.BookId))
                        {
                            this.ViewModel.UpdateResult.Add(book);
                        }
                    }));
                }

            }
            StatusBarManager.Instance.SetBookUpdateCount(this.ViewModel.UpdateResult.Count);
        }

        /// <summary>
        /// Adds one local book: optionally saves it to the database, builds its shelf item, caches
        /// it under its file path, watches its folders, and shows it if the local shelf is open. A
        /// null book does nothing.
        /// </summary>
        internal void AddBook(LocalBook book, bool isAddToDB = true)//还得重新拼装下Book数据，存入书架显示数据集，刷新书架
        {
            if (book == null)
            {
                return;
            }
            if (isAddToDB)
                DBService.AddLocalBook(book);
            // The first queued initials become the title pinyin; the author is set to a
            // placeholder with matching fixed initials.
            var namePy = SearchBookHelper.GetFirstNames(book.BookName);
            LocalBookEx bre = new LocalBookEx(book);
            bre.BookName = book.BookName;
            bre.BookNamePinyin = namePy.Dequeue();
            bre.AuthorName = "未知";
            //暂无
            bre.AuthorNamePinyin = "WZ";
            bre.CoverImgUrl = book.CoverImageLocalURL;
            bre.DeleteLocalCoverUrl = book.DeleteCoverImageLocalURL;
            bre.UpdateCover(bre.CoverUrl);
            bre.DownloadPercent = 1;
            bre.UpdateShelfStatusTime = book.AddedTime.ToString("yyyy-MM-dd HH:mm:ss"); 
            bre.BookStatus = BookStatus.Success;
            bre.IsChapterInfoExists = true;
            bre.HasUpdate = false;
            bre.IsAutoBuy = false;
            bre.LastReadTime = book.LastReadTime;
            bre.ShowOverlayer = false;
            bre.ReadPercent = book.ReadProgress;
            bre.IsBookExist = File.Exists(book.FilePath);
            bre.IsLocalBook = true;
            // Dictionary.Add throws when the path is already cached, so adding the same file twice
            // fails here after the database step has run.
            this.LocalBooksCache.Add(bre.LocalBookEntity.FilePath, bre); // 拼装好的Book数据，存入一地本数据集
            var url = bre.URI;//书本的路径
            // Same watching as MonitorFile: the book's folder and its parent, each only when it
            // exists.
            var index = url.LastIndexOf(@"\", StringComparison.Ordinal);
            if (index > -1)
            {
                var dirPath = url.Substring(0, index);//本地书籍的文件夹
                if (Directory.Exists(dirPath))
                {
                    fileMonitor.AddFileSystemWatcher(url.Substring(0, index));
                }

                var index2 = dirPath.LastIndexOf(@"\", StringComparison.Ordinal);
                if (index2 > -1)
                {
                    var rootPath = url.Substring(0, index2);//书架所在盘符的文件夹
                    if (Directory.Exists(rootPath))
                    {
                        fileMonitor.AddFileSystemWatcher(url.Substring(0, index2));
                    }
                }

            }
            // Queued on the UI thread without waiting; the book is put first in the list only when
            // the local shelf is showing, and the indexer overwrites any entry with the same path.
            UIDispatcher.Invoke_Asyn(new ThreadStart(() =>
            {
                if (this.ViewModel.ShelfType == ShelfType.LocalBook)
                {//刷新书架列表
                    this.ViewModel.UserBooks.Insert(0, bre);
                    this.ViewModel.UserBooksDict[bre.LocalBookEntity.FilePath]=bre;
                }
            }));
            this.UpdateBooksCount(Constants.DownloadItemType.Update);

        }

        /// <summary>
        /// Writes the shelf summary to the status bar. Update picks the has-update or no-update
        /// text by whether UpdateBookKeys is empty, filled with the shelf count; Sync also adds the
        /// downloaded count; "cancel" shows a canceling text; any other value does nothing.
        /// </summary>
        public void UpdateBooksCount(string msgType)
        {
            switch (msgType)
            {
                case Constants.DownloadItemType.Update:
                    if (BookShelfManager.Instance.UpdateBookKeys.Count > 0)
                    {
                        BookShelfManager.Instance.SetStatusBar(StatusIcon.None, string.Format(StringUtils.GetStringByID("SID_Status_Update_HasUpdate"), this.ViewModel.UserBooks.Count), true);
                    }
                    else
                    {
                        BookShelfManager.Instance.SetStatusBar(StatusIcon.None, string.Format(StringUtils.GetStringByID("SID_Status_Update_NoUpdate"), this.ViewModel.UserBooks.Count), true);
                    }
                    break;
                case Constants.DownloadItemType.Sync:
                    BookShelfManager.Instance.SetStatusBar(StatusIcon.None, string.Format(StringUtils.GetStringByID("SID_Status_Sync"), this.ViewModel.UserBooks.Count, this.ViewModel.DownloadedCount), true);
                    break;
                case "cancel":
                    BookShelfManager.Instance.SetStatusBar(StatusIcon.None, StringUtils.GetStringByID("SID_Status_Canceling"), true);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Wraps the message as a set-status control message and sends it to the status bar control
        /// through the UI master.
        /// </summary>
        public void SetStatusBar(StatusMessage msg)
        {
            ControlMsg controlMsg = new ControlMsg(CONTROL_MESSAGE_TYPE.STATUSBAR_SET_STATUS, msg);
            UIMaster.GetUIMaster().SendMessageToControl(CONTROL.STATUSBAR, controlMsg);
        }


        /// <summary>
        /// stay is passed into the StatusMessage; every call from this class passes true.
        /// </summary>
        public void SetStatusBar(StatusIcon icon, string msg, bool stay = false)
        {
            this.SetStatusBar(new StatusMessage(icon, msg, stay));
        }
        #endregion

    }
}
