/*
 * Code-behind for the book shelf page. One CollectionViewSource shows one of three view-model
 * collections: the user's books, search results or books with updates. The page turns StateManager
 * work events (chapter checks, downloads, update checks, cover downloads, whole-shelf sync) into
 * changes on shared Book items, mostly through UIDispatcher because those events arrive off the UI
 * thread. It starts shelf sync and whole-shelf download jobs and drives the sync button through
 * IDLE, SYNCING, DOWNLOADING and CANCELING. It also opens and deletes books, imports local text
 * files from a dialog or by drag and drop, cycles an ad bar on a timer, and positions a hover tip
 * over the tile list. The page keeps BookShelfManager.Instance.UpdateBookKeys, a list of
 * "RpId_BookId" keys, in step with ViewModel.UpdateResult and the status bar count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Threading;
using System.Collections.ObjectModel;
using MessageBox = System.Windows.MessageBox;
using System.IO;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.BizModel.ViewModel;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using ZalnoVel.Common;
using ZalnoVel.Common.Misc;
using System.Windows.Controls.Primitives;
using ZalnoVel.UI.Common;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.Push;
using ZalnoVel.BizService.APIWorks.Common;
using static ZalnoVel.BizService.APIWorks.SyncWorkQueue;
using ZalnoVel.UI.Native;
using static ZalnoVel.UI.StatusBar;
using System.Windows.Data;
using ZalnoVel.UI.Native.Dialogs;
using System.Collections;
using Book = ZalnoVel.BizModel.DataModel.Book;

namespace ZalnoVel.UI
{
    /// <summary>
    /// ShelfPage.xaml 的交互逻辑
    /// </summary>
    public partial class ShelfPage : CommonLayoutPage
    {
        /// <summary>
        /// View model owned by BookShelfManager, not by this page; the manager fills and changes
        /// the same UserBooks, SearchResult and UpdateResult collections that the page binds to.
        /// </summary>
        ShelfPageViewModel m_viewModel = null;
        /// <summary>
        /// Taken from the page resources; ChangeView swaps its Source between the three collections
        /// and ChangeSortMethod rewrites its SortDescriptions, which apply to whichever collection
        /// is current.
        /// </summary>
        CollectionViewSource m_listingDataView = null;
        /// <summary>
        /// Stays true until the first navigation's worker item sets it false on the UI thread, so
        /// the last-read sort, LoadAD and InitUserData run only on the first visit.
        /// </summary>
        bool m_bFirstNavigated = true;

        //广告
        private System.Timers.Timer showAdTimer = null;

        // 获取书籍Grid的边界值，根据该值设置BookInfoTip的Margin
        private double _hoveredBookItemX;
        /// <summary>
        /// Top-left of the hovered tile in page coordinates, with Y measured from below the
        /// toolbar, ad and sort bars. BookItem_MouseEnter sets both values, and
        /// Scrollviewer_ScrollChanged shifts Y so the tip follows the tile.
        /// </summary>
        private double _hoveredBookItemY;
        /// <summary>
        /// DataContext of the hover tip panel; it is created Hidden in the constructor and the
        /// mouse handlers toggle its visibility.
        /// </summary>
        private BookinfoTipVM _bookInfoTipVM;
        /// <summary>
        /// Found in the tile ListView's visual tree only after the page has loaded; null until
        /// Page_Loaded succeeds.
        /// </summary>
        VirtualizingTilePanel m_VTP;

        /// <summary>
        /// Wiring order matters: InitializeComponent must run before the resource lookup and the
        /// named controls are used, and the listing view starts on UserBooks. The BookItem class
        /// handlers, StateManager and login events, push callbacks and search box handlers are all
        /// attached here, once per page instance.
        /// </summary>
        public ShelfPage()
            : base(PAGE.SHELF_PAGE, true)
        {
            // Insert code required on object creation below this point.
            InitializeComponent();
            // The page adopts the manager's shared view model as DataContext, so bindings see
            // changes the manager makes from elsewhere.
            m_viewModel = BookShelfManager.Instance.ViewModel;
            this.DataContext = m_viewModel;

            // The resource must exist and be a CollectionViewSource; its Source is then set with
            // no null check.
            m_listingDataView = this.Resources["listingDataView"] as CollectionViewSource;
            m_listingDataView.Source = m_viewModel.UserBooks;

            // Passing true for handledEventsToo makes these handlers run even when a BookItem
            // marks the routed event handled. ReadEvent is routed to the same handler as a click.
            EventManager.RegisterClassHandler(typeof(ShelfPage), BookItem.BookItemClickedEvent, new RoutedEventHandler(BookItem_OnBookItemClicked), true);
            EventManager.RegisterClassHandler(typeof(ShelfPage), BookItem.DownloadRequestedEvent, new RoutedEventHandler(BookItem_OnDownloadRequested), true);
            EventManager.RegisterClassHandler(typeof(ShelfPage), BookItem.ReadEvent, new RoutedEventHandler(BookItem_OnBookItemClicked), true);
            EventManager.RegisterClassHandler(typeof(ShelfPage), BookItem.DeleteEvent, new RoutedEventHandler(BookItem_OnDeleteRequested), true);

            // These StateManager events fire when work items end; handlers that touch controls or
            // bound collections marshal through UIDispatcher.
            StateManager.Instance.BookChapterInfoSyncEnded += new WorkEventHandler(Instance_BookChapterInfoSyncEnded);
            StateManager.Instance.ChapterDownloadEnded += new WorkEventHandler(Instance_ChapterDownloadEnded);
            StateManager.Instance.BookSyncEnded += new WorkEventHandler(Instance_BookSyncEnded);
            StateManager.Instance.AllBookInfoSyncEnded += new WorkEventHandler(Instance_AllBookInfoSyncEnded);
            StateManager.Instance.CheckUpdateEnded += new WorkEventHandler(Instance_CheckUpdateEnded);
            StateManager.Instance.WholeShelfSyncEnded += new WorkEventHandler(Instance_WholeShelfSyncEnded);
            StateManager.Instance.BooksDetailInfoSyncEnded += new WorkEventHandler(Instance_BooksDetailInfoSyncEnded);
            StateManager.Instance.CoverDownloadEnded += new WorkEventHandler(Instance_CoverDownloadEnded);
            StateManager.Instance.BookForceDeleted += new WorkEventHandler(Instance_BookForceDeleted);

            StatusBarManager.Instance.LoginSucceed += new EventHandler(Instance_LoginSucceed);
            StatusBarManager.Instance.OnLogout += new EventHandler(Instance_Logout);

            // The "shelf" guide label is registered here, shown in OnNavigateToOverride, and
            // closed and unregistered in OnDestroy.
            UserGuideManager.Instance.RegisterLabel("shelf", Application.Current.Resources["ShelfGuide"] as UIElement, Application.Current.MainWindow.FindName("PART_LayoutRoot") as UIElement);

            #region 书架推送
            // Both real-time push types go to the manager's shelf update callback, which reaches
            // UpdateShelf through UserShelfUpdated below.
            PushService.GetInstance().AddCallback(PushMessage.PushType.REAL_TIME_NEW_CATAGROUP, BookShelfManager.Instance.UpdateShelfCallback);
            PushService.GetInstance().AddCallback(PushMessage.PushType.REAL_TIME_NEW_BOOK, BookShelfManager.Instance.UpdateShelfCallback);
            #endregion

            // Assigned with '=' rather than '+=', so this page becomes the only UserShelfUpdated
            // handler and replaces any earlier one.
            BookShelfManager.Instance.UserShelfUpdated = new Action<string>(UpdateShelf);

            AttachSearchHandler();

            // The tip starts Hidden; BookItem_MouseEnter fills it and makes it visible.
            _bookInfoTipVM = new ZalnoVel.BizModel.ViewModel.BookinfoTipVM();
            _bookInfoTipVM.BookInfoTipVisibility = Visibility.Hidden;
            StackPanel_BookInfoTip.DataContext = _bookInfoTipVM;
        }

        /// <summary>
        /// ON_PRE_KEY_DOWN_HANDLER carries a List&lt;object&gt; holding [sender, KeyEventArgs],
        /// which is forwarded to OnPreviewKeyDown. SHELF_PAGE_SHOW_UPDATE switches the page to the
        /// update list. Other message types are ignored.
        /// </summary>
        public override void OnReceiveMessage(ZalnoVel.UI.UIManagement.DataStruct.PageMsg message)
        {
            switch (message.MessageType)
            {
                case PAGE_MESSAGE_TYPE.ON_PRE_KEY_DOWN_HANDLER:
                    // Assumes the list holds at least two items, in sender-then-args order.
                    List<object> list = message.MessageData as List<object>;
                    object sender = list[0];
                    KeyEventArgs e = list[1] as KeyEventArgs;
                    OnPreviewKeyDown(sender, e);
                    break;
                case PAGE_MESSAGE_TYPE.SHELF_PAGE_SHOW_UPDATE:
                    // ShowUpdateBooks sets ShelfType to UPDATE before ShowToolbar runs ChangeView,
                    // so the listing switches to UpdateResult; reversing these two calls would
                    // leave the old source bound.
                    ShowUpdateBooks();
                    ShowToolbar("Update");
                    break;
            }
        }

        public override void OnLeave()
        {
        }

        public override void OnDestroy()
        {
            // Removes the search box handlers and the guide label; the other subscriptions made in
            // the constructor are left as they are.
            base.OnDestroy();
            DetachSearchHandler();

            UserGuideManager.Instance.CloseLabel("shelf", true);
            UserGuideManager.Instance.UnRegisterLabel("shelf");
        }

        /// <summary>
        /// Clears SearchResult first, so an empty keyword leaves the list empty and returns false.
        /// A keyword whose lowercased first character is an ASCII letter goes through
        /// SearchBookHelper over UserBooks, using the original casing. Any other keyword is matched
        /// as a case-insensitive substring of the book name or author name in both the online and
        /// local book caches. Results are added through UIDispatcher.Invoke_Asyn, and the return
        /// value reports SearchResult.Count at the moment of return.
        /// </summary>
        public bool Search(string keyword)
        {
            m_viewModel.SearchResult.Clear();
            if (string.IsNullOrEmpty(keyword))
                return false;
            string kw = keyword.ToLower();
            // Example: "wang" starts with 'w' and takes the helper path; "3体" starts with '3' and
            // takes the substring path over both caches.
            if (kw[0] >= 'a' && kw[0] <= 'z')
            {
                var searchResult = SearchBookHelper.FindBookInCollection(keyword, m_viewModel.UserBooks);
                UIDispatcher.Invoke_Asyn(() =>
                    {
                        foreach (Book book in searchResult)
                        {
                            m_viewModel.SearchResult.Add(book);
                        }
                    }
                );
            }
            else
            {


                foreach (Book book in BookShelfManager.Instance.UserBooksCache.Values)
                {
                    if (book.BookName.ToLower().Contains(kw) || book.AuthorName.ToLower().Contains(kw))
                    {
                        // Since C# 5 each foreach iteration has its own loop variable, so every
                        // queued lambda adds the book it captured and not the last one.
                        UIDispatcher.Invoke_Asyn(() => m_viewModel.SearchResult.Add(book));
                    }
                }

                // Local books found here go into the same SearchResult as online books, so search
                // shows both kinds together.
                foreach (LocalBookEx local in BookShelfManager.Instance.LocalBooksCache.Values)
                {
                    if (local.BookName.ToLower().Contains(kw) || local.AuthorName.ToLower().Contains(kw))
                    {
                        UIDispatcher.Invoke_Asyn(() => m_viewModel.SearchResult.Add(local));
                    }
                }

            }
            return m_viewModel.SearchResult.Count != 0;
        }

        /// <summary>
        /// Returns the page to the shelf view and puts the placeholder tip text back into the
        /// search box.
        /// </summary>
        private void BtnReturnClicked(object sender, EventArgs e)
        {
            ReturnImp();
            RecoverSearchBox();
        }

        private void ReturnImp()
        {
            // Runs synchronously on the UI thread, so it can be called from the TextChanged
            // handler or from other threads. ShowToolbar("Shelf") makes BtnSync visible, and the
            // loading canvas then copies that visibility.
            UIDispatcher.Invoke_Syn(() =>
            {
                BtnReturn.Visibility = System.Windows.Visibility.Collapsed;
                m_viewModel.ShelfType = BizModel.ViewModel.ShelfType.USER_BOOKS;
                ShowToolbar("Shelf");
                PART_CanvasLoading.Visibility = BtnSync.Visibility;
            });
        }

        private void AttachSearchHandler()
        {
            PART_TxtSearch.GotFocus += new RoutedEventHandler(PART_TxtSearch_GotFocus);
            PART_TxtSearch.TextChanged += new TextChangedEventHandler(PART_TxtSearch_TextChanged);
            PART_TxtSearch.LostFocus += new RoutedEventHandler(PART_TxtSearch_LostFocus);
        }

        /// <summary>
        /// The localized SID_Shelf_SearchTip text acts as a placeholder, and text equal to it is
        /// treated as empty throughout. BeginInvoke clears it after the focus change has finished.
        /// </summary>
        void PART_TxtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            this.PART_TxtSearch.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (this.PART_TxtSearch.Text == StringUtils.GetStringByID("SID_Shelf_SearchTip"))
                {
                    this.PART_TxtSearch.Text = "";
                }
            }), null);
        }

        /// <summary>
        /// When the box loses focus while empty, the placeholder is put back, again deferred
        /// through BeginInvoke.
        /// </summary>
        void PART_TxtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            this.PART_TxtSearch.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (string.IsNullOrEmpty(this.PART_TxtSearch.Text))
                {
                    RecoverSearchBox();
                }
            }), null);
        }

        /// <summary>
        /// Writing the placeholder also raises TextChanged, and the placeholder check keeps that
        /// from starting a search. Text made only of spaces, such as "  ", trims to "", so Search
        /// clears the results and returns false while the view still switches to SEARCH. Fully
        /// empty text returns to the shelf.
        /// </summary>
        void PART_TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(PART_TxtSearch.Text)
                && PART_TxtSearch.Text != StringUtils.GetStringByID("SID_Shelf_SearchTip"))
            {
                Search(PART_TxtSearch.Text.Trim());
                m_viewModel.ShelfType = BizModel.ViewModel.ShelfType.SEARCH;
                ShowToolbar("Search");
                PART_CanvasLoading.Visibility = BtnSync.Visibility;
            }
            else if (string.IsNullOrEmpty(PART_TxtSearch.Text))
            {
                ReturnImp();
            }
        }

        /// <summary>
        /// Writes the placeholder through BeginInvoke; the TextChanged event this raises is ignored
        /// by the placeholder check.
        /// </summary>
        private void RecoverSearchBox()
        {
            this.PART_TxtSearch.Dispatcher.BeginInvoke(new ThreadStart((() =>
                {
                    PART_TxtSearch.Text = StringUtils.GetStringByID("SID_Shelf_SearchTip");
                })), null);
        }

        private void DetachSearchHandler()
        {
            // Removing with a new delegate instance works because delegates compare equal when
            // their target and method match.
            PART_TxtSearch.GotFocus -= new RoutedEventHandler(PART_TxtSearch_GotFocus);
            PART_TxtSearch.TextChanged -= new TextChangedEventHandler(PART_TxtSearch_TextChanged);
            PART_TxtSearch.LostFocus -= new RoutedEventHandler(PART_TxtSearch_LostFocus);
        }

        #region StateManager
        /// <summary>
        /// Order on logout: cancel running sync work and clear StateManager before touching the UI.
        /// Then reset the sync button and mask, clear the search index and user config, reload
        /// books from the database into the UI, and zero the update count on both the status bar
        /// and the manager.
        /// </summary>
        void Instance_Logout(object sender, EventArgs e)
        {
            ThreadPoolUtils.CancelSync();
            StateManager.Instance.Clear();
            GlobalUtil.ForceGC();

            SetSyncBtnStatus(BizModel.DataModel.SyncState.IDLE);
            LoadingShelfMask.Visibility = Visibility.Collapsed;
            BookShelfManager.Instance.ClearSearchIndex();
            BookShelfManager.Instance.CleanUserConfig(null);
            BookShelfManager.Instance.LoadBookFromDB();

            BookShelfManager.Instance.FlushBooks2UI();
            StatusBarManager.Instance.SetBookUpdateCount(0);
            BookShelfManager.Instance.UpdateBooksCount("update");
        }

        void Instance_LoginSucceed(object sender, EventArgs e)
        {
            // The outer block runs synchronously on the UI thread. The database reload and UI
            // flush are queued on the manager's thread pool, and RaiseSync is called straight
            // after queueing without waiting for the reload to finish.
            GlobalUtil.ForceGC();

            UIDispatcher.Invoke_Syn(() =>
            {
                BookShelfManager.Instance.ClearSearchIndex();

                BookShelfManager.Instance.ThreadPool.QueueWorkItem(() =>
                {
                    BookShelfManager.Instance.CleanUserConfig(null);
                    BookShelfManager.Instance.LoadBookFromDB();

                    BookShelfManager.Instance.FlushBooks2UI();

                    BookShelfManager.Instance.UpdateBooksCount("update");
                });

                RaiseSync();
            });
        }

        void Instance_AllBookInfoSyncEnded(object sender, WorkEventArgs args)
        {
            // Results are tagged with the SDID they were fetched for; a result for a different
            // account, for example one that ended after a logout, is dropped.
            StateManager.BookInfoSyncResult result = args.Result as StateManager.BookInfoSyncResult;
            if (result.SDID != ApiPoolData.Instance.SDID)
            {
                return;
            }

            UIDispatcher.Invoke_Asyn(() =>
            {
                LoadingShelfMask.Visibility = Visibility.Collapsed;
            });

        }

        /// <summary>
        /// Handles the result of an update check. Each returned book that is on the shelf and whose
        /// key is not yet in UpdateBookKeys gets HasUpdate and the latest chapter info, is added to
        /// UpdateResult, and has its key recorded. If a whole-shelf download is running
        /// (DOWNLOADING), the book is also queued for download. Locking BookShelfManager.Instance
        /// serializes this with other code that locks the same object, and needSync is read inside
        /// the lock before the UI dispatch.
        /// </summary>
        void Instance_CheckUpdateEnded(object sender, WorkEventArgs args)
        {
            StateManager.BookInfoSyncResult result = args.Result as StateManager.BookInfoSyncResult;
            if (result.SDID != ApiPoolData.Instance.SDID)
            {
                return;
            }

            lock (BookShelfManager.Instance)
            {
                bool needSync = m_viewModel.SyncState == SyncState.DOWNLOADING;
                UIDispatcher.Invoke_Syn(() =>
                {
                    if (result.Books != null)
                    {
                        foreach (ZalnoVel.BizModel.Entity.Book book in result.Books)
                        {
                            // Keys take the form RpId_BookId; RpId 3 with BookId 1024 gives
                            // "3_1024", the same string that String.Concat(RpId, "_", BookId)
                            // builds elsewhere.
                            string key = "{0}_{1}".Format(book.RpId, book.BookId);
                            Book bookFound = null;
                            // The UpdateBookKeys check keeps a book that already has a recorded
                            // update from being added to UpdateResult a second time.
                            if (m_viewModel.UserBooksDict.ContainsKey(key)
                                && !BookShelfManager.Instance.UpdateBookKeys.Any(k => k == key)
                                && m_viewModel.UserBooksDict.TryGetValue(key, out bookFound))
                            {
                                bookFound.HasUpdate = true;
                                bookFound.LastUpdateTime = book.LastUpdateChapterts;
                                bookFound.LastUpdateChapterName = book.LastUpdateChapterName;

                                if (needSync)
                                {
                                    bookFound.DownloadError = false;//保证下次发生中断可以正常下载，为了移除任务可以执行取消动作。
                                    bookFound.BookStatus = BookStatus.Downloading;
                                    bookFound.DownloadPercent = 0;

                                    // Same job setup as SyncBook(Book): AboveNormal priority, and
                                    // SubmitBySyncShelf set so that Instance_BookSyncEnded
                                    // processes its result. MoveUpWork then puts the job ahead of
                                    // other queued jobs.
                                    SyncBook sb = new SyncBook(bookFound.RpId, bookFound.BookId, ApiPoolData.Instance.SDID);
                                    sb.Priority = Amib.Threading.WorkItemPriority.AboveNormal;
                                    sb.SubmitBySyncShelf = true;
                                    // The key is removed here and added again a few lines down, so
                                    // after this pass the key is present. EndedBeforeDownload
                                    // later refreshes the status bar from the key count.
                                    BookShelfManager.Instance.UpdateBookKeys.Remove("{0}_{1}".Format(bookFound.RpId, bookFound.BookId));
                                    sb.EndedBeforeDownload += (object s, WorkEventArgs a) =>
                                    {
                                        StatusBarManager.Instance.SetBookUpdateCount(BookShelfManager.Instance.UpdateBookKeys.Count);
                                    };

                                    SyncWorksSingleton.AddSyncWork(sb);
                                    SyncWorksSingleton.MoveUpWork(sb.RpId, sb.BookId, sb.SDID);
                                }

                                // 防止更新的书籍在阅读器里面还是最新的（hasupdate还为true），今天检测的时候检测到的书hasupdate是true（检测更新之前读了这本书），更新结束hasupdate仍为true（这时候已经读了一会，实际上不能再更新完显示未读。
                                if (m_viewModel.UpdateResult.Count >= 0)
                                {
                                    // The book and its key are added together so that UpdateResult
                                    // and UpdateBookKeys describe the same set of books.
                                    m_viewModel.UpdateResult.Add(bookFound);
                                    BookShelfManager.Instance.UpdateBookKeys.Add(key);
                                }
                            }
                        }
                    }
                    // The status bar shows UpdateResult.Count, which covers every book marked in
                    // this and earlier checks that has not been cleared.
                    StatusBarManager.Instance.SetBookUpdateCount(m_viewModel.UpdateResult.Count);
                    BookShelfManager.Instance.UpdateBooksCount("update");
                });
            }
        }

        /// <summary>
        /// Copies status, last chapter, billing type and the DetailLoaded flag onto books already
        /// on the shelf; books not on the shelf are skipped. There is no UI dispatch here, so bound
        /// properties change on the event's thread.
        /// </summary>
        void Instance_BooksDetailInfoSyncEnded(object sender, WorkEventArgs args)
        {
            StateManager.BookInfoSyncResult result = args.Result as StateManager.BookInfoSyncResult;
            if (result.SDID != ApiPoolData.Instance.SDID)
            {
                return;
            }

            foreach (ZalnoVel.BizModel.Entity.Book book in result.Books)
            {
                string key = "{0}_{1}".Format(book.RpId, book.BookId);
                Book existBook = null;
                if (m_viewModel.UserBooksDict.TryGetValue(key, out existBook))
                {
                    existBook.Status = book.BookStatus;
                    existBook.LastUpdateTime = book.LastUpdateChapterts;
                    existBook.LastUpdateChapterName = book.LastUpdateChapterName;
                    existBook.BillingType = book.BillingType;
                    existBook.DetailLoaded = true;
                }
            }
        }

        void Instance_CoverDownloadEnded(object sender, WorkEventArgs args)
        {
            CoverDownloadResult result = args.Result as CoverDownloadResult;
            // An empty local path means no cover file was saved, and nothing changes; only books
            // still on the shelf get the new cover.
            if (!string.IsNullOrEmpty(result.CoverLocalPath))
            {
                string key = "{0}_{1}".Format(result.RpId, result.BookId);
                Book bookFound = null;
                if (m_viewModel.UserBooksDict.TryGetValue(key, out bookFound))
                {
                    bookFound.UpdateCover(result.CoverLocalPath);
                }
            }

        }

        /// <summary>
        /// 全部书籍详情同步结束
        /// </summary>
        /// <param name="args"></param>
        void Instance_WholeShelfSyncEnded(object sender, WorkEventArgs args)
        {
            // The whole-shelf job has finished, so the button returns to IDLE and the manager
            // recounts updates.
            UIDispatcher.Invoke_Syn(() =>
            {
                SetSyncBtnStatus(BizModel.DataModel.SyncState.IDLE);
                BookShelfManager.Instance.UpdateBooksCount("update");
            });
        }

        /// <summary>
        /// 单本书同步(下载)结束
        /// </summary>
        void Instance_BookSyncEnded(object sender, WorkEventArgs args)
        {
            // Only jobs created with SubmitBySyncShelf, which are those from SyncBook and the
            // update-check path, are handled here. Clearing HasUpdate and removing the book from
            // UpdateResult and UpdateBookKeys happen together on the UI thread; the book then goes
            // back to ClickToDownload, and a Faulted status marks it with DownloadError. The
            // "sync" recount is skipped while a cancel is in progress.
            SyncBookResult result = args.Result as SyncBookResult;
            if (result == null || !result.SubmitBySyncShelf)
            {
                return;
            }

            ZalnoVel.BizModel.DataModel.Book book = BookShelfManager.Instance.FindBook(result.RpId, result.BookId);
            if (book == null)
            {
                return;
            }

            if (book.HasUpdate)
            {
                UIDispatcher.Invoke_Syn(() =>
                {
                    book.HasUpdate = false;
                    m_viewModel.UpdateResult.Remove(book);
                    BookShelfManager.Instance.UpdateBookKeys.Remove(String.Concat(book.RpId, "_", book.BookId));
                });
                // The count is read after the synchronous dispatch, so it already reflects the
                // removal.
                StatusBarManager.Instance.SetBookUpdateCount(m_viewModel.UpdateResult.Count);
            }
            book.BookStatus = BookStatus.ClickToDownload;
            book.DownloadError = (args.Status == WorkStatus.Faulted);

            // DownloadedCount is read again from the sync queue after every finished book, rather
            // than being incremented.
            m_viewModel.DownloadedCount = SyncWorksSingleton.GetDownloadedCount();
            if (m_viewModel.SyncState != SyncState.CANCELING)
            {
                BookShelfManager.Instance.UpdateBooksCount("sync");
            }
        }

        /// <summary>
        /// 单本书下载章节
        /// </summary>
        void Instance_ChapterDownloadEnded(object sender, WorkEventArgs args)
        {
            // Progress counts chapters tried, not chapters stored: 45 tried out of 180 gives 45 *
            // 100.0 / 180 = 25.0. A ChapterCount of 0 is shown as 100 percent so there is no
            // division by zero, and the 100.0 literal forces floating-point division.
            ChapterDownloadResult result = args.Result as ChapterDownloadResult;
            ZalnoVel.BizModel.DataModel.Book book = BookShelfManager.Instance.FindBook(result.RpId, result.BookId);
            if (book != null)
            {
                book.LocalChapterCount = result.LocalChapterCount;
                book.ChapterCount = result.ChapterCount;
                if (result.ChapterCount == 0)
                {
                    book.DownloadPercent = 100;
                }
                else
                {
                    book.DownloadPercent = result.ChapterCountHasTried * 100.0 / result.ChapterCount;
                }
            }
        }

        /// <summary>
        /// 单本书检查章节结束
        /// </summary>
        void Instance_BookChapterInfoSyncEnded(object sender, WorkEventArgs args)
        {
            // A failed chapter-info check marks the book with an error and resets it to
            // ClickToDownload so the user can retry. The success flag is written to the database
            // from the calling thread and may land before the queued UI update.
            SyncChapterInfoResult result = args.Result as SyncChapterInfoResult;
            ZalnoVel.BizModel.DataModel.Book book = BookShelfManager.Instance.FindBook(result.RpId, result.BookId);
            if (book != null)
            {
                UIDispatcher.Invoke_Asyn(
                    () =>
                    {
                        book.IsChapterInfoExists = result.IsSuccess;
                        book.DownloadError = !result.IsSuccess;
                        if (book.DownloadError)
                        {
                            book.BookStatus = BookStatus.ClickToDownload;
                        }
                    }
                );
                DBService.UpdateBookChapterExitsStatus(book.RpId, book.BookId, result.IsSuccess);
            }
        }

        void Instance_BookForceDeleted(object sender, WorkEventArgs args)
        {
            SyncBookResult result = args.Result as SyncBookResult;
            // Deletes the book for the currently active SDID, not for an SDID taken from the
            // result, and then shows the fixed notice through the dispatcher.
            BookShelfManager.Instance.DeleteBook(result.RpId, result.BookId, ApiPoolData.Instance.SDID);
            ShowMessage("书籍已被强制删除");
        }

        #endregion

        /// <summary>
        /// Ignored while a cancel is in progress. The download starts first; if the book had an
        /// update, the flag is cleared and the book is removed from UpdateResult at once. The key
        /// cleanup and the database HasUpdate reset are queued on the manager's pool so the click
        /// does not wait for the database.
        /// </summary>
        private void BookItem_OnDownloadRequested(object sender, RoutedEventArgs e)
        {
            if (m_viewModel.SyncState == SyncState.CANCELING)
            {
                return;
            }

            Book book = e.OriginalSource as Book;
            SyncBook(book);

            if (book.HasUpdate)
            {
                book.HasUpdate = false;
                m_viewModel.UpdateResult.Remove(book);
                BookShelfManager.Instance.ThreadPool.QueueWorkItem(() =>
                {
                    string key = String.Concat(book.RpId, "_", book.BookId);
                    if (BookShelfManager.Instance.UpdateBookKeys.Any(k => k == key))   //为了保证可以取消下载的时候能正确恢复update的数量
                    {
                        BookShelfManager.Instance.UpdateBookKeys.Remove(key);
                        StatusBarManager.Instance.SetBookUpdateCount(BookShelfManager.Instance.UpdateBookKeys.Count);

                        UserBook ubInDb = DBService.UserUBook(ApiPoolData.Instance.SDID, book.RpId, book.BookId);
                        if (ubInDb != null && ubInDb.HasUpdate)
                        {
                            ubInDb.HasUpdate = false;
                            DBService.UpdateUserBook(ubInDb);
                        }
                    }
                });
                // This count comes from UpdateResult, which the removal above has already reduced.
                StatusBarManager.Instance.SetBookUpdateCount(m_viewModel.UpdateResult.Count);
            }
        }

        /// <summary>
        /// Resets the book's error, status and progress, then queues a single-book sync. The key is
        /// dropped from UpdateBookKeys, and EndedBeforeDownload refreshes the status bar count from
        /// the keys. MoveUpWork finds the job by RpId, BookId and SDID, so it has to run after
        /// AddSyncWork.
        /// </summary>
        private void SyncBook(Book book)
        {
            if (m_viewModel.SyncState == SyncState.CANCELING)
            {
                return;
            }
            book.DownloadError = false;
            book.BookStatus = BookStatus.Downloading;
            book.DownloadPercent = 0;

            SyncBook sb = new SyncBook(book.RpId, book.BookId, ApiPoolData.Instance.SDID);
            sb.Priority = Amib.Threading.WorkItemPriority.AboveNormal;
            sb.SubmitBySyncShelf = true;
            BookShelfManager.Instance.UpdateBookKeys.Remove("{0}_{1}".Format(book.RpId, book.BookId));
            sb.EndedBeforeDownload += (object s, WorkEventArgs a) =>
            {
                StatusBarManager.Instance.SetBookUpdateCount(BookShelfManager.Instance.UpdateBookKeys.Count);
            };
            SyncWorksSingleton.AddSyncWork(sb);
            SyncWorksSingleton.MoveUpWork(sb.RpId, sb.BookId, sb.SDID);
        }

        private void ShowMessage(string msg, string title = "")
        {
            // Uses BeginInvoke, so worker-thread handlers can call this; the dialog is owned by
            // the main window with a fixed width of 310, the title defaults to empty, and the
            // dialog result is ignored.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CommonMessageDialog dialog = new CommonMessageDialog();
                dialog.Width = 310;
                dialog.Owner = Application.Current.MainWindow;
                dialog.SetMessageContent(msg, title);
                dialog.ShowWindowAnimation(true);
            }));
        }

        private void BookItem_OnBookItemClicked(object sender, RoutedEventArgs e)
        {
            // The book object arrives as the routed event's OriginalSource.
            object dataSource = e.OriginalSource;

            if (dataSource == null)
                return;
            // LocalBookEx is tested first, so an item that is a LocalBookEx always goes to the
            // local reader even if it would also cast to Book.
            LocalBookEx lbook = dataSource as LocalBookEx;
            if (lbook != null)
            {
                OpenLocalTextBook(lbook);
                return;
            }
            Book book = dataSource as Book;
            if (book != null)
            {
                OpenZalnovelBook(book);
            }
        }

        /// <summary>
        /// The per-user "ShowDelAgain" setting defaults to "True". Once it reads "False", books are
        /// deleted without a dialog. Otherwise the dialog's result decides, and after a confirm the
        /// dialog's TipAgain choice is stored for next time.
        /// </summary>
        private void BookItem_OnDeleteRequested(object sender, RoutedEventArgs e)
        {
            object dataSource = e.OriginalSource;

            if (dataSource == null)
                return;
            LocalBookEx localBook = dataSource as LocalBookEx;
            Book zalnovelBook = dataSource as Book;

            bool confirmed = false;
            // Compares the strings produced by bool.ToString(), "True" and "False", so only an
            // exact "False" skips the dialog.
            if (UserConfig.Instance.GetItem(ApiPoolData.Instance.SDID, "ShowDelAgain", true.ToString()) == false.ToString())
            {
                confirmed = true;
            }
            else
            {
                var dialog = new DeleteConfirmDialog();
                dialog.Owner = Application.Current.MainWindow;
                // The local branch shows the formatted SID_SHELF_DELETECONFIRM text and hides the
                // first message line; the online branch shows the book name with the find-back
                // tip.
                if (localBook != null)
                {
                    dialog.SetTipContent(String.Format(StringUtils.GetStringByID("SID_SHELF_DELETECONFIRM"), zalnovelBook.BookName));
                    dialog.SetMessageContent1Visibility(false);
                }
                else
                {
                    dialog.SetBookName(zalnovelBook.BookName);
                    dialog.SetTipContent(StringUtils.GetStringByID("SID_SHELF_FINDBACKTIP"));
                }
                // ShowWindowAnimation(true) returns whether the user confirmed; a cancel returns
                // before anything is deleted.
                confirmed = dialog.ShowWindowAnimation(true);
                if (confirmed)
                {
                    UserConfig.Instance.SetItem(ApiPoolData.Instance.SDID, "ShowDelAgain", dialog.TipAgain.ToString());
                }
            }
            if (!confirmed)
                return;
            // Local books are deleted by file path, online books by RpId, BookId and the current
            // SDID.
            if (localBook != null)
            {
                BookShelfManager.Instance.DeleteBook(localBook.LocalBookEntity.FilePath);
            }
            else
            {
                BookShelfManager.Instance.DeleteBook(zalnovelBook.RpId, zalnovelBook.BookId, ApiPoolData.Instance.SDID);
            }
        }

        /// <summary>
        /// 打开在线书籍
        /// </summary>
        /// <param name="book"></param>
        private void OpenZalnovelBook(Book book)
        {
            //未下载到本地，但是已经checkox出来章节信息成功，此时点击可以阅读。
            if (!book.IsChapterInfoExists)
            {
                // Without chapter info the book cannot be opened, so a click starts a download
                // when online and shows a network message when offline; either way the reader page
                // is not opened.
                if (GlobalData.NetworkConnected)
                    SyncBook(book);
                else
                    ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED_DOWNLOADFAILED"));
                return;
            }

            // After the reader is opened, the book's read time, update state and shelf position
            // are brought up to date.
            UIMaster.GetUIMaster().GotoPage(PAGE.READ_PAGE, book);
            RecoverSearchBox();

            //更新dirty
            DateTime now = DateTime.Now;
            // The same timestamp goes on the Book and on its database row so the two agree.
            book.LastReadTime = now;
            UserBook ubInDb = DBService.UserUBook(ApiPoolData.Instance.SDID, book.RpId, book.BookId);
            // Without a database row the method stops here, so the update-key cleanup, the
            // reordering and the database write are all skipped.
            if (ubInDb == null)
                return;
            ubInDb.LastReadTime = now;
            if (book.HasUpdate)
            {
                string key = String.Concat(book.RpId, "_", book.BookId);
                // Only a key still present in UpdateBookKeys triggers the cleanup, so the status
                // bar count is not changed twice for the same book.
                if (BookShelfManager.Instance.UpdateBookKeys.Any(k => k == key))   //点进去有更新需要阅读的时候，需要将这本书从更新里面拿走，而不是调用onmouseenter 的时候。
                {
                    BookShelfManager.Instance.UpdateBookKeys.Remove(key);

                    book.HasUpdate = false; ubInDb.HasUpdate = false;//同步UI状态和数据库, 包括m_viewModel.UpdateResult's item's HasUpdate is false.
                    m_viewModel.UpdateResult.Remove(book);
                    StatusBarManager.Instance.SetBookUpdateCount(BookShelfManager.Instance.UpdateBookKeys.Count);//同步更新项的总数
                }
            }
            //提升阅读过的书籍到bookshelf的前面
            m_viewModel.UserBooks.Remove(book);
            // Remove-then-Add moves the book to the end of UserBooks and raises collection change
            // notifications; the order on screen still follows the CollectionViewSource sort.
            m_viewModel.UserBooks.Add(book);

            // The database write is queued on the low-priority pool after the UI changes, so
            // opening the book does not wait for it.
            BookShelfManager.Instance.LowPriThreadPool.QueueWorkItem(() =>
            {
                DBService.UpdateUserBook(ubInDb);
            });

        }

        /// <summary>
        /// 打开本地书籍
        /// </summary>
        /// <param name="book"></param>
        private void OpenLocalTextBook(LocalBookEx book)
        {

            //处理文件已经被删的情况
            if (book != null && !File.Exists(book.LocalBookEntity.FilePath))
            {
                // The file behind this local book is gone. The per-user "ShowDelLocal" setting
                // decides whether to ask, with "False" meaning delete at once. Otherwise a dialog
                // with a repeat-tip option decides, and after a confirm the choice is stored. The
                // method returns either way without opening anything.
                book.IsBookExist = false;
                {
                    //藏到review list 不显示
                    var result = false;
                    if (UserConfig.Instance.GetItem(ApiPoolData.Instance.SDID, "ShowDelLocal", true.ToString()) == false.ToString())
                    {
                        result = true;
                    }
                    else
                    {
                        var dialog = new DeleteConfirmDialog();
                        dialog.Owner = Application.Current.MainWindow;
                        dialog.SetTipContent(StringUtils.GetStringByID("SID_Shelf_NOBOOKTIP"));

                        // 这里只显示"已删除的本地书籍", 不显示文件路径
                        dialog.SetMessageContent2Visibility(true);
                        dialog.SetMessageContent1Visibility(false);

                        dialog.ShowTipAgain(true);
                        result = dialog.ShowWindowAnimation(true);
                        if (result)
                        {
                            UserConfig.Instance.SetItem(ApiPoolData.Instance.SDID, "ShowDelLocal", dialog.TipAgain.ToString());
                        }
                    }
                    if (result)
                    {
                        BookShelfManager.Instance.DeleteBook(book.LocalBookEntity.FilePath);
                    }
                }

                return;
            }

            //本地文件存在，可以打开
            book.IsBookExist = true;
            // The file exists, so it opens in the local reader and the same read-time and reorder
            // steps as for online books follow.
            UIMaster.GetUIMaster().GotoPage(PAGE.LOCAL_READ_PAGE, book);
            RecoverSearchBox();

            //更新dirty
            DateTime now = DateTime.Now;
            book.LastReadTime = now;
            // The database row is found by file path; a missing row returns before the reorder and
            // the database write.
            LocalBook ubInDb = DBService.LocalBook(book.LocalBookEntity.FilePath);
            if (ubInDb == null)
                return;
            ubInDb.LastReadTime = now;

            m_viewModel.UserBooks.Remove(book);
            m_viewModel.UserBooks.Add(book);


            BookShelfManager.Instance.LowPriThreadPool.QueueWorkItem(() =>
            {
                DBService.UpdateLocalTextBook(ubInDb);
            });
        }

        /// <summary>
        /// Called through BookShelfManager.UserShelfUpdated after a push. Only a notice for the
        /// active SDID starts a Normal-priority shelf sync, and its removed, added and updated
        /// books are applied only if the result still belongs to the active SDID when the job ends.
        /// </summary>
        public void UpdateShelf(string sdid)
        {
            if (sdid == ApiPoolData.Instance.SDID)
            {
                SyncShelf work = new SyncShelf(ApiPoolData.Instance.SDID);
                work.Priority = Amib.Threading.WorkItemPriority.Normal;
                work.Ended += (object s, WorkEventArgs a) =>// 收到更新书架服务器通知后执行书架更新
                {
                    // Reads the result from work.Args inside the handler, the same job that raised
                    // Ended.
                    SyncShelfResult result = work.Args.Result as SyncShelfResult;
                    if (result != null && result.SDID == ApiPoolData.Instance.SDID)
                    {
                        BookShelfManager.Instance.UpdateShelfBooks(result.RemovedBooks, result.AddedBooks, result.UpdateBooks);
                    }
                };
                ThreadPoolUtils.AddToCommon(work);
            }
        }

        public static void OnLoginSuccess()
        {
            // Updates the status bar on the UI thread; the nickname is set only when it is
            // non-empty, and the login label is refreshed either way.
            UIDispatcher.Invoke_Asyn(() =>
            {
                if (!string.IsNullOrEmpty(ApiPoolData.Instance.NickName))
                {
                    StatusBarManager.Instance.SetCurrentUserNick(ApiPoolData.Instance.NickName);
                }
                StatusBarManager.Instance.SetLoginLabelContent();
            });
        }

        public override void OnNavigateToOverride(object sender, object parameters)
        {
            // A null or empty-string parameter becomes "Shelf". The rest runs on the manager's
            // pool: the first visit does its UI setup synchronously and then InitUserData on the
            // worker. The parameter picks the view, an unknown value is treated as "Shelf", and
            // ShowToolbar receives the final value. ShowWelcomePage runs on the calling thread
            // right after the work is queued, without waiting for it.
            UserGuideManager.Instance.ShowLabel("shelf");    //EVENT	指示浮标
            if (parameters == null || (parameters != null && string.IsNullOrEmpty((string)parameters)))
            {
                parameters = "Shelf";
            }

            BookShelfManager.Instance.ThreadPool.QueueWorkItem(() =>
            {
                if (m_bFirstNavigated)
                {
                    UIDispatcher.Invoke_Syn(() =>
                    {
                        // Selects the last-read sort button, and ads are requested on this first
                        // visit only.
                        PART_RBtnLastRead.IsChecked = true;
                        LoadAD();
                        m_bFirstNavigated = false;
                    });

                    InitUserData();
                }

                if (parameters == null)
                {
                    parameters = "";
                }
                switch (parameters.ToString())
                {
                    case "Search":
                        // Search view: the sync button and loading canvas are hidden on the UI
                        // thread.
                        UIDispatcher.Invoke_Syn(() =>
                        {
                            this.m_viewModel.ShelfType = BizModel.ViewModel.ShelfType.SEARCH;

                            PART_CanvasLoading.Visibility = BtnSync.Visibility = Visibility.Collapsed;
                        });
                        break;
                    case "Update":
                        ShowUpdateBooks();
                        break;
                    case "Shelf":
                        // "Shelf" and any other value both show UserBooks and refill the UI from
                        // the manager. For example "Foo" is rewritten to "Shelf" so that
                        // ShowToolbar gets a known target.
                        this.m_viewModel.ShelfType = BizModel.ViewModel.ShelfType.USER_BOOKS;
                        BookShelfManager.Instance.FlushBooks2UI();
                        break;
                    default:
                        parameters = "Shelf";
                        this.m_viewModel.ShelfType = BizModel.ViewModel.ShelfType.USER_BOOKS;
                        BookShelfManager.Instance.FlushBooks2UI();
                        break;
                }
                ShowToolbar((string)parameters);
            });

            ShowWelcomePage();
        }

        /// <summary>
        /// Gives keyboard focus to the tile list so ListView_PreviewKeyDown receives paging keys.
        /// The tile panel only exists in the visual tree after load, and when it is found it is
        /// given PanelItemCallback for cover cleanup and reset.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            PART_ListView_TileMode.Focus();
            m_VTP = UIUtil.GetVisualChild<VirtualizingTilePanel>(PART_ListView_TileMode);
            if (m_VTP != null)
                m_VTP.m_callback = PanelItemCallback;
        }

        private static void ShowWelcomePage()
        {
            // The key includes the version. On a first run GetItem returns its default "True", the
            // modal window shows, and "false" is stored. Later runs read "false", which is not
            // "True", so the window is skipped until the version changes.
            if (UserConfig.Instance.GetItem("Userguide", "WelcomePage" + ApiPoolData.Version, true.ToString()) == true.ToString())
            {
                var welcomeWindow = new WelcomeWindow();
                welcomeWindow.Owner = Application.Current.MainWindow;
                welcomeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                welcomeWindow.ShowDialog();

                // 保证弹出一次
                UserConfig.Instance.SetItem("Userguide", "WelcomePage" + ApiPoolData.Version, "false");
            }
        }

        private static void InitUserData()
        {
            // Does nothing once an SDID exists. With auto-login on, the online and offline checks
            // cover both network states, so the method always returns after AutoLogin or
            // OfflineLogin. Only with auto-login off does it run the default-user login
            // synchronously on this worker, then update the status bar, load books from the
            // database and start the push service.
            if (string.IsNullOrEmpty(ApiPoolData.Instance.SDID))
            {
                bool autologin = DBService.GetAutoLoginStatus();
                if (GlobalData.NetworkConnected)
                {
                    if (autologin)
                    {
                        StatusBarManager.Instance.AutoLogin();
                        return;
                    }
                }
                if (!GlobalData.NetworkConnected)
                {
                    if (autologin)
                    {
                        StatusBarManager.Instance.OfflineLogin();
                        return;
                    }
                }

                DefaultUserLogin work = new DefaultUserLogin();
                work.Execute();
                OnLoginSuccess();
                BookShelfManager.Instance.LoadBookFromDB();

                // 推送
                PushService.GetInstance().StartPushService();
            }
        }

        private void ShowUpdateBooks()
        {
            // ShelfType is set to UPDATE on the UI thread before the manager fills the update list
            // from UpdateBookKeys.
            UIDispatcher.Invoke_Syn(() =>
            {
                this.m_viewModel.ShelfType = BizModel.ViewModel.ShelfType.UPDATE;
                PART_CanvasLoading.Visibility = BtnSync.Visibility = Visibility.Collapsed;
            });
            BookShelfManager.Instance.FindUpdateBooks(BookShelfManager.Instance.UpdateBookKeys);
        }

        private void LoadAD()
        {
            // Skipped once ads have been closed. The ad list is stored only when the job completes
            // with an ICollection<AdItemExt>; the 'is' check also rules out a null result. The bar
            // is shown only if at least one item has IsShow set.
            if (!ApiPoolData.Instance.AdClosed)
            {
                GetAd work = new GetAd();
                work.Ended += (object s, WorkEventArgs a) =>
                {
                    if (a.Status == WorkStatus.Completed && a.Result != null && a.Result is ICollection<AdItemExt>)
                    {
                        BookShelfManager.Instance.ViewModel.AdList = a.Result as ICollection<AdItemExt>;
                        ShowAd(m_viewModel.AdList != null && m_viewModel.AdList.Any(ad => ad.IsShow));
                    }
                };
                ThreadPoolUtils.AddToCommon(work);
            }
        }

        private void ShowToolbar(string target)
        {
            // Target mapping: "Shelf" shows the sync and add-local buttons, "Search" and "Update"
            // show only the return button, and any other value hides all of them. ChangeView reads
            // the current ShelfType, so callers must set ShelfType before calling this. The
            // loading canvas always mirrors BtnSync.
            UIDispatcher.Invoke_Syn(() =>
            {
                bool showReturn = false;
                bool showSync = false;
                bool showFindBack = false;
                bool showAddLocal = false;

                switch (target)
                {
                    case "Shelf":
                        showSync = true;
                        showAddLocal = true;
                        break;
                    case "Search":
                        showReturn = true;
                        break;
                    case "Update":
                        showFindBack = true;
                        break;
                }

                BtnReturn.Visibility = showReturn || showFindBack ? Visibility.Visible : Visibility.Collapsed;
                PART_CanvasLoading.Visibility = BtnSync.Visibility = showSync ? Visibility.Visible : Visibility.Collapsed;
                btnAddLocalFile.Visibility = showAddLocal ? Visibility.Visible : Visibility.Collapsed;

                ChangeView(m_viewModel.ShelfType);
            });
        }

        private void ChangeView(BizModel.ViewModel.ShelfType shelfType)
        {
            // A ShelfType outside these three leaves the current source in place.
            switch (shelfType)
            {
                case BizModel.ViewModel.ShelfType.USER_BOOKS:
                    m_listingDataView.Source = m_viewModel.UserBooks;
                    break;
                case BizModel.ViewModel.ShelfType.SEARCH:
                    m_listingDataView.Source = m_viewModel.SearchResult;
                    break;
                case BizModel.ViewModel.ShelfType.UPDATE:
                    m_listingDataView.Source = m_viewModel.UpdateResult;
                    break;
            }
        }

        private void RenewLocalBookReadProgress()
        {
            // Split always returns at least one element, so items[0] exists even for an empty
            // setting. The shelf book is matched by cover image path, and only the read percentage
            // is copied from the database record.
            string value = UserConfig.Instance.GetItem("LocalBook", "Text", "");
            string[] items = value.Split(';');
            string bookPath = items[0];
            LocalBook lb = DBService.GetLocalBook(bookPath);
            if (m_viewModel != null && lb != null)
            {
                var target = m_viewModel.UserBooks.Where(f => f.CoverImgUrl == lb.CoverImageLocalURL).FirstOrDefault();
                if (target != null)
                    target.ReadPercent = lb.ReadProgress;
            }
        }

        /// <summary>
        /// 发起一个同步全部数据请求
        /// </summary>
        public void RaiseSync()
        {
            // Does nothing offline. An SDID equal to "000000" opens the login prompt instead of
            // syncing. Otherwise a BelowNormal shelf sync is queued with its own update check done
            // inline, the button goes to SYNCING and the mask is shown; shelf_Ended handles the
            // result.
            if (GlobalData.NetworkConnected)
            {
                if (ApiPoolData.Instance.SDID == "000000")
                {
                    UIDispatcher.Invoke_Syn(() => StatusBarManager.Instance.Login());
                    return;
                }

                SyncShelf shelfWork = new SyncShelf(ApiPoolData.Instance.SDID);
                shelfWork.Priority = Amib.Threading.WorkItemPriority.BelowNormal;//自动调整优先级
                shelfWork.AsyncCheckUpdates = false;       //不需要单独作检查更新的任务再额外开异步了，本任务直接进行了检查更新的这一环节
                SetSyncBtnStatus(SyncState.SYNCING);
                UIDispatcher.Invoke_Syn(() =>
                {
                    LoadingShelfMask.Visibility = Visibility.Visible;
                });
                shelfWork.Ended += new WorkEventHandler(shelf_Ended);
                ThreadPoolUtils.AddToCommon(shelfWork);
            }
        }

        void shelf_Ended(object sender, WorkEventArgs args)
        {
            // On success the shelf changes are applied only if they belong to the active SDID, and
            // the button returns to IDLE.
            if (args.Status == WorkStatus.Completed)
            {
                SyncShelfResult result = args.Result as SyncShelfResult;
                if (result.SDID == ApiPoolData.Instance.SDID)
                {
                    BookShelfManager.Instance.UpdateShelfBooks(result.RemovedBooks, result.AddedBooks, result.UpdateBooks);
                }

                SetSyncBtnStatus(SyncState.IDLE);
            }
            else
            {
                // An offline failure shows only the network message and returns before the UI
                // block that hides the mask and resets the button.
                if (!GlobalData.NetworkConnected)
                {
                    // 未联网情况下不作处理，退出同步请求
                    ShowMessage(StringUtils.GetStringByID("SID_Shelf_SyncFailedNetDisconnected"));
                    return;
                }
                UIDispatcher.Invoke_Syn(() =>
                {
                    LoadingShelfMask.Visibility = Visibility.Collapsed;
                    SetSyncBtnStatus(SyncState.IDLE);
                    ShowMessage(StringUtils.GetStringByID("SID_Shelf_SyncFailed"));
                });
            }
        }

        /// <summary>
        /// Handler for the SyncShelf job queued by RaiseWholeSync. A successful result for the
        /// active SDID applies the shelf changes, zeroes DownloadedCount, enters DOWNLOADING and
        /// queues a SyncWholeShelf job. When that job ends, every listed book that is in the cache
        /// and not reserved is shown as downloading from 0 percent. A failure shows a message that
        /// depends on the network state, hides the mask and returns to IDLE.
        /// </summary>
        void syncwholeshelf_Begin(object sender, WorkEventArgs args)
        {
            if (args.Status == WorkStatus.Completed)
            {
                SyncShelfResult result = args.Result as SyncShelfResult;
                if (result.SDID == ApiPoolData.Instance.SDID)
                {
                    BookShelfManager.Instance.UpdateShelfBooks(result.RemovedBooks, result.AddedBooks, result.UpdateBooks);
                    m_viewModel.DownloadedCount = 0;
                    SetSyncBtnStatus(SyncState.DOWNLOADING);

                    SyncWholeShelf work = new SyncWholeShelf(ApiPoolData.Instance.SDID);
                    // 这里一定要采用异步的线程池，因为当前任务是在队列线程池，调用同步无法加入
                    ThreadPoolUtils.AddToCommon(work);
                    work.Ended += (object s, WorkEventArgs a) =>
                    {
                        List<UserBook> dirties = a.Result as List<UserBook>;
                        foreach (var book in dirties)
                        {
                            // The keys are built from the UserBook fields in the same RpId_BookId
                            // form as UserBooksCache uses.
                            string key = "{0}_{1}".Format(book.RpID, book.BookId);
                            if (BookShelfManager.Instance.UserBooksCache.ContainsKey(key))
                            {
                                Book bookFound = BookShelfManager.Instance.UserBooksCache[key];
                                if (!bookFound.IsReserved)
                                {
                                    bookFound.DownloadError = false;//保证下次发生中断可以正常下载，为了移除任务可以执行取消动作。
                                    bookFound.BookStatus = BookStatus.Downloading;
                                    bookFound.DownloadPercent = 0;
                                }
                            }
                        }
                        // After the books have been marked, the downloaded count is read again
                        // from the queue and the manager recounts updates.
                        m_viewModel.DownloadedCount = SyncWorksSingleton.GetDownloadedCount();
                        BookShelfManager.Instance.UpdateBooksCount("update");
                    };
                }
            }
            else
            {
                UIDispatcher.Invoke_Syn(() =>
                {
                    if (!GlobalData.NetworkConnected)
                    {
                        // 未联网情况下不作处理，退出同步请求
                        ShowMessage(StringUtils.GetStringByID("SID_Shelf_SyncFailedNetDisconnected"));
                    }
                    else
                    {
                        ShowMessage(StringUtils.GetStringByID("SID_Shelf_SyncFailed"));
                    }
                    LoadingShelfMask.Visibility = Visibility.Collapsed;
                    SetSyncBtnStatus(SyncState.IDLE);
                });
            }
        }

        protected override void RequestPageData()
        {
        }

        protected override void GotPageData()
        {
        }

        private void SetSyncBtnStatus(SyncState state)
        {
            // Runs synchronously on the UI thread, so it can be called from any thread. The
            // animation plays only while SYNCING. The button stays enabled during DOWNLOADING
            // because a click in that state cancels the download; during SYNCING and CANCELING it
            // is disabled.
            UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {
                    m_viewModel.SyncState = state;
                    PART_TranJobAnimateGifImage.IsEnabled = state == SyncState.SYNCING;
                    PART_TranJobAnimateGifImage.IsPlayAnimation = state == SyncState.SYNCING;
                    ZalnoVel.UI.StatusBar.StatusBarManager.Instance.SetSyncing(state);
                    if (state == SyncState.CANCELING || state == SyncState.SYNCING)
                        BtnSync.IsEnabled = false;
                    else
                        BtnSync.IsEnabled = true;
                }
            ));
        }

        private void RBtnSortMethodChanged(object sender, RoutedEventArgs e)
        {
            var sortIndex = 0;
            // Maps the radio button name to a sort index; a name not listed keeps index 0, the
            // last-read order.
            switch ((sender as RadioButton).Name)
            {
                case "PART_RBtnLastRead":
                    sortIndex = 0;
                    break;
                case "PART_RBtnBookName":
                    sortIndex = 1;
                    break;
                case "PART_RBtnAuthor":
                    sortIndex = 2;
                    break;
                case "PART_RBtnLastAdd":
                    sortIndex = 3;
                    break;
            }
            ChangeSortMethod(sortIndex, m_listingDataView);
        }

        private void ChangeSortMethod(int selectIndex, CollectionViewSource CVS)
        {
            if (CVS == null)
            {
                return;
            }
            // Existing sort keys are cleared first, so an index outside 0 to 3 leaves the list
            // unsorted. The second key in each case breaks ties between items with the same first
            // key.
            CVS.SortDescriptions.Clear();

            switch (selectIndex)
            {
                case 0://最近阅览
                    CVS.SortDescriptions.Add(new SortDescription("LastReadTime", ListSortDirection.Descending));
                    //防止多次升序排列打乱书架。
                    CVS.SortDescriptions.Add(new SortDescription("UpdateShelfStatusTime", ListSortDirection.Descending));
                    break;
                case 1://书籍名称
                    CVS.SortDescriptions.Add(new SortDescription("BookNamePinyin", ListSortDirection.Ascending));
                    break;
                case 2://作者名称
                    CVS.SortDescriptions.Add(new SortDescription("AuthorNamePinyin", ListSortDirection.Ascending));
                    CVS.SortDescriptions.Add(new SortDescription("BookNamePinyin", ListSortDirection.Ascending));
                    break;
                case 3://最近加入
                    CVS.SortDescriptions.Add(new SortDescription("UpdateShelfStatusTime", ListSortDirection.Descending));
                    CVS.SortDescriptions.Add(new SortDescription("BookNamePinyin", ListSortDirection.Ascending));
                    break;
                default:
                    break;
            }
        }

        private void BtnSync_Clicked(object sender, RoutedEventArgs e)
        {
            // The button works as a state switch: an SDID of "000000" prompts login, DOWNLOADING
            // starts a cancel, IDLE or NONE starts a full sync, and SYNCING or CANCELING does
            // nothing.
            if (ApiPoolData.Instance.SDID == "000000")
            {
                UIDispatcher.Invoke_Syn(() => StatusBarManager.Instance.Login());
                return;
            }
            if (m_viewModel.SyncState == SyncState.DOWNLOADING)
            {
                SetSyncBtnStatus(SyncState.CANCELING);

                RaiseCancelWorks();
                return;
            }

            if (m_viewModel.SyncState == SyncState.IDLE || m_viewModel.SyncState == SyncState.NONE)
            {
                RaiseWholeSync();
            }
        }

        private void RaiseWholeSync()
        {
            // Runs from the button click on the UI thread, so the mask is set directly. The job's
            // Ended event goes to syncwholeshelf_Begin, which starts the whole-shelf download.
            SyncShelf shelfWork = new SyncShelf(ApiPoolData.Instance.SDID);
            shelfWork.Priority = Amib.Threading.WorkItemPriority.BelowNormal;
            shelfWork.AsyncCheckUpdates = false; // 正动用整套流程更新书架内容，不需要在这里检查一次
            SetSyncBtnStatus(SyncState.SYNCING);
            LoadingShelfMask.Visibility = Visibility.Visible;
            shelfWork.Ended += new WorkEventHandler(syncwholeshelf_Begin);

            // 不会touch modelUI
            ThreadPoolUtils.AddToCommon(shelfWork);
        }

        private void RaiseCancelWorks()
        {
            // The manager's "cancel" recount runs before the queued jobs are cancelled.
            BookShelfManager.Instance.UpdateBooksCount("cancel");

            SyncWorksSingleton.CancelWorks();

            // 线程取消结束后，那些上次没结束就要结束的书籍退回到中断状态，可以继续
            foreach (Book book in BookShelfManager.Instance.UserBooksCache.Values)
            {
                // Reserved books are skipped. For the rest the error flag is cleared, and a book
                // still marked Downloading whose work is no longer registered with StateManager
                // goes back to ClickToDownload. Books whose work is still registered keep their
                // status until Instance_BookSyncEnded resets it.
                if (!book.IsReserved)
                {
                    book.DownloadError = false;//保证下次发生中断可以正常下载，为了移除任务可以执行取消动作。
                    if (book.BookStatus == BookStatus.Downloading
                        && !StateManager.Instance.IsRegistered(book.RpId, book.BookId))
                    {
                        book.BookStatus = BookStatus.ClickToDownload;
                    }
                }
            }
        }

        private void btnAddLocalFile_Click(object sender, RoutedEventArgs e)
        {
            AddFileDialog dlg = new AddFileDialog();
            dlg.Owner = Application.Current.MainWindow;

            // A cancelled dialog changes nothing. An empty selection only switches to the
            // last-added sort. Otherwise enabled files become LocalBook entries on the manager's
            // pool and are written to the database in one batch, while the last-added sort is
            // selected straight away without waiting.
            if (!dlg.ShowWindowAnimation(true))
            {
                return;
            }
            ObservableCollection<LocalFile> data = dlg.FileCollection;
            if (data == null || data.Count == 0)
            {
                PART_RBtnLastAdd.IsChecked = true;
                return;
            }

            BookShelfManager.Instance.ThreadPool.QueueWorkItem(() =>
            {
                List<LocalBook> newbies = new List<LocalBook>(data.Count);
                foreach (var item in data)
                {
                    if (item.IsEnabled)
                    {
                        var localbook = makeLocalBook(0, item.FilePath);
                        newbies.Add(localbook);
                        BookShelfManager.Instance.AddBook(localbook, false); // 批量导入，减少数据流量操作
                    }
                }
                DBService.AddLocalBook(newbies);
            });

            PART_RBtnLastAdd.IsChecked = true;
        }



        /// <summary>
        /// 导入书籍
        /// </summary>
        /// <param name="FileNames"></param>
        private void ScanBooks(string[] FileNames)
        {
            // Files already in the database, matched by exact path, are skipped; new ones are
            // added to the manager one by one and written to the database in a single batch.
            BookShelfManager.Instance.ThreadPool.QueueWorkItem(() =>
                {
                    List<LocalBook> newbies = new List<LocalBook>(FileNames.Length);

                    foreach (var file in FileNames)
                    {
                        var tmp = DBService.GetLocalBook(file);
                        if (tmp == null)
                        {
                            var localbook = makeLocalBook(0, file);
                            newbies.Add(localbook);
                            BookShelfManager.Instance.AddBook(localbook, false);
                        }
                    }
                    DBService.AddLocalBook(newbies);
                }
            );
        }

        /// <summary>
        /// 递归扫描本地Text文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="floor"></param> 
        /// <param name="maxFloor"></param>
        private List<LocalBook> ScanBooks(string path, int floor, int maxFloor = 999999999)
        {
            // Depth is counted from floor, which callers start at 0, and subfolders are entered
            // only while floor + 1 < maxFloor. With maxFloor 3, floors 0, 1 and 2 are scanned and
            // nothing deeper. Each folder contributes only its own *.txt files that are not
            // already in the database. Any exception returns the books collected so far.
            List<LocalBook> newbies = new List<LocalBook>();
            if (floor >= maxFloor || !Directory.Exists(path))
            {
                return newbies;
            }
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                if (floor + 1 < maxFloor)
                {
                    DirectoryInfo[] dirinfos = dir.GetDirectories();
                    foreach (var dirinfo in dirinfos)
                    {
                        // Each child's list is copied into this folder's list and then cleared;
                        // the copies remain in newbies.
                        var tmp = ScanBooks(path + "\\" + dirinfo.Name, floor + 1, maxFloor);
                        newbies.AddRange(tmp);
                        tmp.Clear();
                    }
                }

                FileInfo[] fileinfos = dir.GetFiles("*.txt", SearchOption.TopDirectoryOnly);
                foreach (FileInfo fileinfo in fileinfos)
                {
                    LocalBook toAdd = DBService.GetLocalBook(fileinfo.DirectoryName + "\\" + fileinfo.Name);
                    if (toAdd == null)
                    {
                        toAdd = MakeLocalBook(0, fileinfo.Name, fileinfo.DirectoryName);
                        newbies.Add(toAdd);
                        BookShelfManager.Instance.AddBook(toAdd, false);
                        // ScanCount counts newly found books for the drop hint; DropFileToApp sets
                        // it back to 0.
                        m_viewModel.ScanCount++;
                    }
                }
                return newbies;
            }
            catch (Exception)
            {
                return newbies;
            }
        }

        private LocalBook makeLocalBook(int bookFormat, string file)
        {
            LocalBook toAdd = new LocalBook();
            toAdd.BookFormat = bookFormat;
            // The book name is the file name with its extension text removed, so "novel.txt"
            // becomes "novel". A cover and a deleted-book cover are generated from the name and
            // path.
            toAdd.BookName = Path.GetFileName(file).Replace(Path.GetExtension(file), string.Empty);
            toAdd.FilePath = file;
            //2012-11-21 新扫描导入的本地书设添加时间为扫描时间
            toAdd.AddedTime = DateTime.Now;
            toAdd.CoverImageLocalURL = ImageUtil.CreateCover(toAdd.BookName, toAdd.FilePath, null);
            toAdd.DeleteCoverImageLocalURL = ImageUtil.CreateDeleteCover(toAdd.BookName, toAdd.FilePath, null);
            return toAdd;
        }

        private LocalBook MakeLocalBook(int bookFormat, string fileName, string fileDirectoryName)
        {
            LocalBook toAdd = new LocalBook();
            toAdd.BookFormat = bookFormat;
            toAdd.BookName = fileName;
            // The path is built with a backslash separator. A file with no extension is treated as
            // ".txt" when the name is trimmed, so "novel.txt" still gives the name "novel".
            toAdd.FilePath = fileDirectoryName + "\\" + fileName;
            string extension = System.IO.Path.GetExtension(toAdd.FilePath);
            if (string.IsNullOrEmpty(extension))
                extension = ".txt";
            toAdd.BookName = fileName.Replace(extension, string.Empty);
            //2012-11-21 新扫描导入的本地书设添加时间为扫描时间
            toAdd.AddedTime = DateTime.Now;
            toAdd.CoverImageLocalURL = ImageUtil.CreateCover(toAdd.BookName, toAdd.FilePath, null);
            toAdd.DeleteCoverImageLocalURL = ImageUtil.CreateDeleteCover(toAdd.BookName, toAdd.FilePath, null);
            return toAdd;
        }

        private void CleanInvalidateBooks_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BookShelfManager.Instance.DeleteInvalideBooks();
        }

        private void TxtAdClicked(object sender, MouseButtonEventArgs e)
        {
            // CurrentAdIndex is -1 when no item is showing, so a click opens a URL only for an
            // index within the list.
            if (m_viewModel.AdList != null
                && m_viewModel.CurrentAdIndex < m_viewModel.AdList.Count
                && m_viewModel.CurrentAdIndex != -1)
            {
                GlobalUtil.OpenURLbyDefaultBrowser(m_viewModel.AdList.ElementAt(m_viewModel.CurrentAdIndex).Url);
            }
        }

        public void ShowAd(bool show)
        {
            // Showing requires that ads were not closed; it sets ad row 2 to 28 pixels and starts
            // cycling. Hiding sets the shared AdClosed flag, so later LoadAD calls skip the
            // request, collapses the row and stops the timer. A show request after the ads were
            // closed does nothing.
            if (show && !ApiPoolData.Instance.AdClosed)
            {
                UIDispatcher.Invoke_Syn(() =>
                {
                    PageRoot.RowDefinitions[2].Height = new GridLength(28);
                    PART_AD.Visibility = Visibility.Visible;
                    StartAdCircle(true);
                });
            }
            else if (!show)
            {
                ApiPoolData.Instance.AdClosed = true;
                UIDispatcher.Invoke_Syn(() =>
                {
                    PageRoot.RowDefinitions[2].Height = new GridLength(0);
                    PART_AD.Visibility = Visibility.Collapsed;
                });
                StartAdCircle(false);
            }
        }

        public void StartAdCircle(bool start)
        {
            // The timer is created once, with AutoReset so it fires repeatedly. Its Elapsed event
            // is raised on a thread-pool thread, so the ad change is dispatched synchronously to
            // the UI thread.
            if (showAdTimer == null)
            {
                showAdTimer = new System.Timers.Timer(Constants.AD_CHANGE_INTERVAL);
                showAdTimer.AutoReset = true;
                showAdTimer.Elapsed += (object sender, System.Timers.ElapsedEventArgs e) =>
                {
                    UIDispatcher.Invoke_Syn(() => ShowNextAdItem());
                };
            }

            // The timer runs only when there is more than one ad; with a single ad, that ad is
            // shown once and stays. A stop request always disables the timer.
            if (m_viewModel.AdList != null && m_viewModel.AdList.Count > 1 && start != false)
            {
                showAdTimer.Enabled = start;
            }
            else if (!start)
            {
                showAdTimer.Enabled = start;
            }

            // Resetting to -1 makes ShowNextAdItem start again from the first item.
            m_viewModel.CurrentAdIndex = -1;
            if (start)
                ShowNextAdItem();
        }

        private void ShowNextAdItem()
        {
            AdItemExt adItemExt = null;
            do
            {
                // Moves past hidden items. With [A shown, B hidden, C shown] starting at -1, the
                // calls show A, then skip B and show C, then go past the end, reset to -1 and keep
                // C's text, and on the next tick show A again.
                m_viewModel.CurrentAdIndex++;
                if (m_viewModel.CurrentAdIndex >= m_viewModel.AdList.Count)
                {
                    m_viewModel.CurrentAdIndex = -1;
                    //下一轮从头开始的操作要交给timer 设置的时间间隔。
                    return;
                }
                adItemExt = m_viewModel.AdList.ElementAt(m_viewModel.CurrentAdIndex);
            }
            while (!adItemExt.IsShow);

            TxtAdContent.Text = m_viewModel.AdList.ElementAt(m_viewModel.CurrentAdIndex).Text;
        }

        private void BtnCloseAdClicked(object sender, RoutedEventArgs e)
        {
            ShowAd(false);
        }

        private void UIElement_OnDrop(object sender, DragEventArgs e)
        {
            // Only file drops are handled; any exception while reading the drop data is swallowed.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            try
            {
                Array FileNames = (Array)e.Data.GetData(DataFormats.FileDrop);
                DropFileToApp(FileNames);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 文件拖动到APP界面的处理
        /// </summary>
        /// <param name="FileNames"></param>
        private void DropFileToApp(Array FileNames)
        {
            // Runs on the manager's pool. A dropped folder is scanned three levels deep and its
            // new books are written at once. A dropped file is kept only if its extension is
            // ".txt" in any case, and such files go to ScanBooks(string[]), which queues its own
            // work item. After a one-second pause ScanCount is set back to 0 on the UI thread.
            if (FileNames == null || FileNames.Length == 0)
                return;

            BookShelfManager.Instance.ThreadPool.QueueWorkItem(() =>
            {
                List<string> filesWithoutDirectories = new List<string>(FileNames.Length + 1);
                foreach (string fileName in FileNames)
                {
                    if (Directory.Exists(fileName))
                    {
                        DBService.AddLocalBook(ScanBooks(fileName, 0, 3));
                    }
                    else
                    {
                        var extension = System.IO.Path.GetExtension(fileName);
                        if (!string.IsNullOrEmpty(extension) && extension.ToLower().Equals(".txt"))
                        {
                            filesWithoutDirectories.Add(fileName);
                        }
                    }
                }
                if (filesWithoutDirectories.Count > 0)
                {
                    ScanBooks(filesWithoutDirectories.ToArray());
                }
                System.Threading.Thread.Sleep(1000);        //这里是拖书且扫描文件夹时的提示，扫描成功1s后提示消失。
                UIDispatcher.Invoke_Syn(() => m_viewModel.ScanCount = 0);
            });
        }

        void PanelItemCallback(int nIndex, int nFlag)
        {
            // The panel passes an index into UserBooks and a flag: 1 releases the tile's cover,
            // and any other value restores it.
            Book book = m_viewModel.UserBooks[nIndex];
            if (book != null)
            {
                if (nFlag == 1)
                {
                    book.CleanUpCover();
                }
                else
                {
                    book.ResetCover();
                }
            }
        }

        private void BookItem_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)e.OriginalSource;
            if (element == null)
                return;

            // 重新获得一次被hover书籍的坐标
            Point point;
            // TransformToDescendant maps page coordinates into the tile's coordinates.
            // Transforming (0, barsHeight) and negating the result gives the tile's position below
            // the bars when the tile is only translated. For a tile at page (300, 250) with bars
            // 80 high, (0, 80) maps to (-300, -170), so the stored position is (300, 170).
            GeneralTransform transform = TransformToDescendant(element);
            if (transform != null)
            {
                double barsHeight = PART_GridTopToolBar.ActualHeight + PART_AD.ActualHeight + PART_Grid_SortBar.ActualHeight;
                point = transform.Transform(new Point(0, barsHeight));
                _hoveredBookItemX = -point.X;
                _hoveredBookItemY = -point.Y;
            }
            else
            {
                return;
            }

            Book book = element.DataContext as Book;

            SetGridBookInfoVM(book);
            // The layout is updated before the margin is computed so the tip's ActualHeight
            // reflects the new text; the above-tile placement depends on it.
            StackPanel_BookInfoTip.UpdateLayout();
            StackPanel_BookInfoTip.InvalidateMeasure();
            _bookInfoTipVM.BookInfoTipMargin = GetGridBookInfoMargin();
            _bookInfoTipVM.BookInfoTipVisibility = Visibility.Visible;
        }

        private void BookItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // A pointer outside the page hides the tip. A pointer still inside the stored tile
            // rectangle, after subtracting the bars height, keeps it visible; anywhere else hides
            // it.
            Point mousePosi = e.GetPosition(this);

            if (!IsPointInShelfPage(mousePosi.X, mousePosi.Y))
            {
                _bookInfoTipVM.BookInfoTipVisibility = Visibility.Hidden;
                return;
            }

            if (IsPointInBookItem(mousePosi.X, mousePosi.Y - GetBarsHeight()))
                return;

            _bookInfoTipVM.BookInfoTipVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// 防止访问停留在BookInfoTip上的时候屏幕闪烁
        /// </summary>
        private void StackPanel_BookInfoTip_MouseMove(object sender, MouseEventArgs e)
        {
            // Once the pointer moves over the tip and leaves the stored tile rectangle, the tip is
            // hidden.
            Point mousePosi = Mouse.GetPosition(this);

            if (IsPointInBookItem(mousePosi.X, mousePosi.Y - GetBarsHeight()))
                return;

            _bookInfoTipVM.BookInfoTipVisibility = Visibility.Hidden;
        }

        private void Scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_bookInfoTipVM.BookInfoTipVisibility != Visibility.Visible)
            {
                return;
            }
            // Only a visible tip is moved. Scrolling the content down by 40 lowers the stored Y by
            // 40 and moves the tip up with its tile.
            _hoveredBookItemY -= e.VerticalChange;
            _bookInfoTipVM.BookInfoTipMargin = GetGridBookInfoMargin();
        }

        private void GetGridBookInfoOffset(out double offsetX, out double offsetY)
        {
            double barsHeight = GetBarsHeight();
            // The content is measured at a width of 192 with unlimited height so DesiredSize gives
            // the tip width. Vertically, with ActualHeight 600 and bars 80, a Y of 300 passes the
            // test because 513 < 520, so the tip goes below at 467 with a top arrow; a Y of 310
            // fails it and goes above. Horizontally, a width of 180 at X 700 in a page 900 wide
            // fails 910 < 900, so offsetX is 700 + 136 - 180 = 656 with a right-aligned arrow.
            StackPanel_BookInfoContent.Measure(new Size(192, double.PositiveInfinity));
            double bookInfoTipWidth = StackPanel_BookInfoContent.DesiredSize.Width;
            if (_hoveredBookItemY + 213 < ActualHeight - barsHeight)
            {
                offsetY = _hoveredBookItemY + 167;
                _bookInfoTipVM.BottomArrorVisibility = Visibility.Collapsed;
                _bookInfoTipVM.TopArrorVisibility = Visibility.Visible;
            }
            else
            {
                offsetY = _hoveredBookItemY - StackPanel_BookInfoTip.ActualHeight + 13;
                _bookInfoTipVM.BottomArrorVisibility = Visibility.Visible;
                _bookInfoTipVM.TopArrorVisibility = Visibility.Collapsed;
            }

            if (_hoveredBookItemX + bookInfoTipWidth + 30 < ActualWidth)
            {
                offsetX = _hoveredBookItemX + 18;
                _bookInfoTipVM.ArrowHorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                offsetX = _hoveredBookItemX + 136 - bookInfoTipWidth;
                _bookInfoTipVM.ArrowHorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
        }

        private Thickness GetGridBookInfoMargin()
        {
            Double x, y;
            GetGridBookInfoOffset(out x, out y);
            // The offsets become the left and top of the margin; right and bottom stay 0.
            return new Thickness(x, y, 0, 0);
        }

        private void SetGridBookInfoVM(Book book)
        {
            // Local books hide the status area and details and get a wider name limit of 175.
            // Online books use a limit of 157 and show the status area, with Status 1 showing the
            // serializing marker and details and any other value showing the finished marker.
            if (book.IsLocalBook)
            {
                TextBlock_BookInfoTipBookName.MaxWidth = 175;
                Canvas_BookInfoTipBookStatus.Visibility = Visibility.Collapsed;
                _bookInfoTipVM.IsSerializingVisibility = Visibility.Collapsed;
                _bookInfoTipVM.IsFisishedVisibility = Visibility.Collapsed;
                _bookInfoTipVM.DetailVisibility = Visibility.Collapsed;
            }
            else
            {
                TextBlock_BookInfoTipBookName.MaxWidth = 157;
                Canvas_BookInfoTipBookStatus.Visibility = Visibility.Visible;
                if (book.Status == 1)
                {
                    _bookInfoTipVM.IsSerializingVisibility = Visibility.Visible;
                    _bookInfoTipVM.IsFisishedVisibility = Visibility.Collapsed;
                    _bookInfoTipVM.DetailVisibility = Visibility.Visible;
                }
                else
                {
                    _bookInfoTipVM.IsFisishedVisibility = Visibility.Visible;
                    _bookInfoTipVM.IsSerializingVisibility = Visibility.Collapsed;
                    _bookInfoTipVM.DetailVisibility = Visibility.Collapsed;
                }
            }
            _bookInfoTipVM.BookName = book.BookName;
            // An empty author name is replaced by fixed fallback text; the format strings add the
            // label text in front of each value.
            _bookInfoTipVM.AuthorName = string.Format("作者：{0}", book.AuthorName.Equals("") ? "未知" : book.AuthorName);
            _bookInfoTipVM.LastUpdateChapter = string.Format("最新章节：\n{0}", book.LastUpdateChapterName);
            _bookInfoTipVM.LastUpdateTime = string.Format("更新时间：\n{0}", book.LastUpdateTime);
        }

        private bool IsPointInBookItem(double x, double y)
        {
            // The rectangle is 158 wide and 215 high, bounds included, from the stored top-left.
            // Callers must subtract the bars height from Y first so the point is in the same
            // space.
            if (x >= _hoveredBookItemX && x <= _hoveredBookItemX + 158 &&
                y >= _hoveredBookItemY && y <= _hoveredBookItemY + 215)
                return true;
            else
                return false;
        }

        private bool IsPointInShelfPage(double x, double y)
        {
            // The bounds are exclusive and use the Width and Height properties, not ActualWidth
            // and ActualHeight.
            if (x > 0 && x < Width &&
                y > 0 && y < Height)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private double GetBarsHeight()
        {
            // Same sum as the one used in BookItem_MouseEnter; the two must stay equal so that
            // stored and tested coordinates match.
            return PART_GridTopToolBar.ActualHeight + PART_AD.ActualHeight + PART_Grid_SortBar.ActualHeight;
        }

        private void ListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Page Up (Prior), Page Down (Next), the arrow keys, Home and End scroll the
            // ScrollViewer named PART_ScrollViewer in the ListView template; all other keys pass
            // through untouched.
            if (e.Key == Key.Prior || e.Key == Key.Next || e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Home || e.Key == Key.End)
            {
                ListView view = sender as ListView;
                ScrollViewer scrollViewer = view.Template.FindName("PART_ScrollViewer", view) as ScrollViewer;
                switch (e.Key)
                {
                    case Key.Home:
                        scrollViewer.ScrollToHome();
                        break;

                    case Key.End:
                        scrollViewer.ScrollToEnd();
                        break;

                    case Key.Prior:
                        scrollViewer.PageUp();
                        break;

                    case Key.Next:
                        scrollViewer.PageDown();
                        break;

                    case Key.Up:
                        scrollViewer.LineUp();
                        break;

                    case Key.Down:
                        scrollViewer.LineDown();
                        break;
                }

                // 移动滚动条后设置Handled=true防止Listbox的默认处理方法
                e.Handled = true;
            }
        }
    }
}
