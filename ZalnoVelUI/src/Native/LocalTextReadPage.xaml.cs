/*
 * Shows a local plain-text book chapter by chapter in an AvalonEdit-based editor (PART_Editor),
 * with a chapter catalog, bookmarks, reading settings, auto-scroll and full screen.
 * OnNavigateToOverride works out which book to open, from the navigation parameter or else from
 * the last-read entry in UserConfig and the database. It then builds the view model and manager on
 * a pool thread, loads chapters and bookmarks, and calls GotoChapter to restore the saved chapter
 * and scroll position. Key, wheel and timer input move through the text. At a chapter edge they
 * cross into the next or previous chapter, at most once a second. Settings changes arrive as page
 * messages and are applied to the editor, saved to the per-SDID Configure and reported. The read
 * position is written back to the database on re-navigation and in OnDestroy.
 */
namespace ZalnoVel.UI.Native
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Amib.Threading;
    using ICSharpCode.AvalonEdit;
    using ICSharpCode.AvalonEdit.Document;
    using ICSharpCode.AvalonEdit.Editing;
    using ZalnoVel.BizModel.DataModel;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizModel.ViewModel;
    using ZalnoVel.Common.Datas;
    using ZalnoVel.Common.Utils;
    using ZalnoVel.BizService;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.DataCollect;
    using ZalnoVel.UI.Common;
    using ZalnoVel.UI.UIManagement;
    using ZalnoVel.UI.UIManagement.DataStruct;
    using log4net;

    /// <summary>
    /// LocalTextReadPage.xaml 的交互逻辑
    /// </summary>
    public partial class LocalTextReadPage : CommonLayoutPage
    {
        /// <summary>
        /// Singleton fetched in Initializer; on each book load it is handed the new chapter
        /// collection through SetGroupedObservableCollectionRef.
        /// </summary>
        private ReadPageUIManager _readPageUIManager = null;

        /// <summary>
        /// Null until the first book is loaded, then replaced for each newly opened book.
        /// KeepReadInfo, CalculateReadProgress, OnScrollContent and Root_OnSizeChanged all return
        /// early while it is null.
        /// </summary>
        private LocalTextReadPageViewModel _viewModel = null;
        /// <summary>
        /// Created together with _viewModel for each opened book; it fills the view model's
        /// chapters and bookmarks and returns a chapter's text by id.
        /// </summary>
        private LocalTextReadPageManager _manager = null;
        /// <summary>
        /// Settings control reference; this page works through the Part_ReadSetCtrl element from
        /// XAML instead.
        /// </summary>
        public ReadSetCtrl rsc;

        public static double DefWaitTime = 100;

        /// <summary>
        /// 自动滚屏开关
        /// </summary>
        public Boolean IsScrollSreen;

        /// <summary>
        /// Auto-scroll timer, created in Initializer with a 100 ms interval that SetAutoScroll
        /// later overwrites. System.Timers.Timer raises Elapsed on a thread-pool thread, so
        /// timer_Elapsed has to marshal editor access to the dispatcher.
        /// </summary>
        public System.Timers.Timer scrollTimer;

        /// <summary>
        /// Fade storyboards looked up from the page resources in Initializer; TurnPrevPage and
        /// TurnNextPage play them around a page move only when TurnPageStyle is FadeStyle.
        /// </summary>
        public Storyboard FadeOutAnimation;
        public Storyboard FadeInAnimation;

        /// <summary>
        /// Runs 1200 ms after a navigation and then stops itself; its one tick reapplies the scroll
        /// speed if auto-scroll is running. Opening the settings panel also stops it.
        /// </summary>
        private System.Timers.Timer popTimer;
        /// <summary>
        /// Set on the worker thread when a book is loaded. OnNavigateToOverride checks it to decide
        /// whether a save is needed and whether the requested file is already open.
        /// </summary>
        public LocalBookEx CurrentReadBook;
        /// <summary>
        /// Flipped only in BtnEnterFullScreen_Click; Escape and OnDestroy read it to decide whether
        /// full screen has to be left.
        /// </summary>
        private bool _isFullScreen;
        /// <summary>
        /// Bookmark the context menu currently acts on; set on right-click and cleared after delete
        /// or a left-click on another bookmark.
        /// </summary>
        private Bookmark_LocalText currentRightSelectedBookmark;
        /// <summary>
        /// Shared theme singleton: InitReadTheme fills it from the config, it is the DataContext of
        /// ContentScrollViewer, and OnDestroy clears it after the read position has been saved.
        /// </summary>
        public ReadPageTheme ReadTheme = ReadPageTheme.Instance;

        public string ReadingContent = string.Empty;
        /// <summary>
        /// Bound as DataContext of BackgroundController and rtbMask, so changing its image by name
        /// in UpdateReadTheme changes the page background.
        /// </summary>
        public BackGroundHelper Bghelper = new BackGroundHelper();

        /// <summary>
        /// The page registers as LOCAL_READ_PAGE. InitializeComponent must run before Initializer,
        /// because Initializer touches named XAML elements such as PART_Editor and
        /// Part_ReadSetCtrl.
        /// </summary>
        public LocalTextReadPage()
            : base(PAGE.LOCAL_READ_PAGE, false)
        {
            this.InitializeComponent();
            Initializer();
        }

        /// <summary>
        /// Entry point for messages routed to this page by the UI framework; message types not
        /// listed below are ignored.
        /// </summary>
        public override void OnReceiveMessage(PageMsg message)
        {
            switch (message.MessageType)
            {
                case PAGE_MESSAGE_TYPE.ON_PRE_KEY_DOWN_HANDLER://外部触发按键事件
                    {
                        // Forwarded key presses carry a two-item list: the original sender at
                        // index 0 and the KeyEventArgs at index 1.
                        List<object> obj = message.MessageData as List<object>;

                        KeyEventArgs args = obj[1] as KeyEventArgs;

                        OnPreviewKeyDown(obj[0], args);
                    }
                    break;
                case PAGE_MESSAGE_TYPE.READ_PAGE_UPDATE_READ_THEME:
                    {
                        // The payload is the name of the ReadPageTheme property that changed, such
                        // as "FontSize"; UpdateReadTheme switches on it.
                        UpdateReadTheme(message.MessageData.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies one changed theme property to the editor and layout, copies it into the
        /// Configure object for the current SDID, then saves the config and reports the property
        /// name and value. A name not matched by any case still causes a save and a report, with an
        /// empty value.
        /// </summary>
        private void UpdateReadTheme(string propertyName)
        {
            Configure conf = ReadConfig.Instance.GetConfig(ApiPoolData.Instance.SDID);
            string value = string.Empty;
            switch (propertyName)
            {
                case "PageWidth":
                    {
                        // Side columns and padding grow as PageWidth shrinks below the reference
                        // 100. PageWidth 100 gives offset 0: left column 80, padding 108/116,
                        // right column 105. PageWidth 60 gives offset 40: left column 120, padding
                        // 148/156, right column 145. So a larger PageWidth leaves a wider text
                        // area.
                        double ref_content_width = 100;
                        double offset_content_width = ref_content_width - ReadTheme.PageWidth;

                        double col_0_width = 80 + offset_content_width;
                        double col_1_left = 108 + offset_content_width;
                        double col_1_right = 116 + offset_content_width;
                        double col_2_width = 105 + offset_content_width;

                        // Only left and right padding depend on PageWidth; top 50 and bottom 40
                        // stay fixed.
                        this.PART_Editor.Padding = new Thickness(col_1_left, 50, col_1_right, 40);
                        // BackgroundController and ReadCtrlGrid get identical column widths so the
                        // background image and the control overlay stay aligned with the text.
                        this.BackgroundController.ColumnDefinitions[0].Width = new GridLength(col_0_width);
                        this.ReadCtrlGrid.ColumnDefinitions[0].Width = new GridLength(col_0_width);
                        this.BackgroundController.ColumnDefinitions[2].Width = new GridLength(col_2_width);
                        this.ReadCtrlGrid.ColumnDefinitions[2].Width = new GridLength(col_2_width);

                        conf.PageWidth = ReadTheme.PageWidth;
                        value = Convert.ToString(ReadTheme.PageWidth);
                    }
                    break;
                case "ScrollScreenSpeed":
                    {
                        // Has an effect only while auto-scroll is running; otherwise the new speed
                        // is used the next time SetAutoScroll starts the timer.
                        ReloadAutoScrollSpeed();
                        conf.AutoScrollSpeed = ReadTheme.ScrollScreenSpeed;
                        value = Convert.ToString(ReadTheme.ScrollScreenSpeed);
                    }
                    break;
                case "IsScrollScreenOpened":
                    {
                        // Only switching the option off acts at once, by stopping the scroll.
                        // Switching it on just allows Return or a double-click to start scrolling.
                        if (!ReadTheme.IsScrollScreenOpened)
                        {
                            SetAutoScroll(ReadTheme.IsScrollScreenOpened);
                        }
                        conf.IsScrollScreenOpened = ReadTheme.IsScrollScreenOpened;
                        value = Convert.ToString(ReadTheme.IsScrollScreenOpened);
                    }
                    break;
                case "FontSize":
                    {
                        this.PART_Editor.FontSize = ReadTheme.FontSize;
                        conf.FontSize = ReadTheme.FontSize;
                        // A new font size moves the text, so the editor is scrolled back to the
                        // ReadPosition captured when the settings panel was toggled.
                        SetReadPosition();
                        value = Convert.ToString(ReadTheme.FontSize);
                    }
                    break;
                case "LineSize":
                    {
                        // Line spacing is stored as a percentage of the font size: LineSize 150
                        // with FontSize 20 gives (150 * 20) / 100 = 30.
                        this.PART_Editor.LineSize = (ReadTheme.LineSize * ReadTheme.FontSize) / 100;
                        conf.LineSpace = ReadTheme.LineSize;
                        SetReadPosition();
                        value = Convert.ToString(ReadTheme.LineSize);
                    }
                    break;
                case "PageBackGroudName":
                    {
                        conf.PageBackGround = ReadTheme.PageBackGroudName;
                        // Bghelper is data-bound to the background elements, so setting its image
                        // by name is enough to redraw them.
                        Bghelper.SetImage(ReadTheme.PageBackGroudName);
                        value = ReadTheme.PageBackGroudName;
                    }
                    break;
                case "PageForeGroud":
                    {
                        // Colors are saved via ToString so that InitReadTheme can parse them back
                        // with ColorConverter on the next load.
                        conf.PageForeGround = ReadTheme.PageForeGroud.ToString();
                        value = ReadTheme.PageForeGroud.ToString();
                    }
                    break;
                case "TitleColor":
                    {
                        conf.TitleColor = ReadTheme.TitleColor.ToString();
                        value = ReadTheme.TitleColor.ToString();
                    }
                    break;
                case "TurnPageStyle":
                    {
                        conf.FlipStyle = ReadTheme.TurnPageStyle.ToString();
                        value = ReadTheme.TurnPageStyle.ToString();
                    }
                    break;
                case "FontFamily":
                    {
                        // The editor gets the FontFamily object, while the config keeps only its
                        // name for rebuilding the family in InitReadTheme.
                        this.PART_Editor.FontFamily = ReadTheme.GetFontFamily();
                        conf.FontFamily = ReadTheme.GetFontFamilyName();
                        value = ReadTheme.FontFamily.ToString();
                        SetReadPosition();
                    }
                    break;
            }
            // Runs after every case, so each settings change is persisted immediately.
            ReadConfig.Instance.SaveConfig(conf);
            DataCollectSDK.Instance.ReportReadSetting(ApiPoolData.Instance.SDID, propertyName, value);
        }

        /// <summary>
        /// Runs once from the constructor. It registers and shows the reader guide, binds the
        /// background helper, creates both timers, loads the saved theme and hooks the editor's
        /// scroll and size events.
        /// </summary>
        private void Initializer()
        {
            //用户引导
            UserGuideManager.Instance.RegisterLabel("reader", Application.Current.Resources["ReaderGuide"] as UIElement, Application.Current.MainWindow.FindName("PART_LayoutRoot") as UIElement);
            // The label registered here is unregistered in OnDestroy.
            UserGuideManager.Instance.ShowLabel("reader");

            _readPageUIManager = ReadPageUIManager.GetReadPageUIManagerInstance();

            BackgroundController.DataContext = Bghelper;
            rtbMask.DataContext = Bghelper;

            // Created here with Elapsed already attached; InitscrollTimer later finds it non-null
            // and leaves it alone.
            scrollTimer = new System.Timers.Timer(100);
            scrollTimer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);//到达时间的时候执行事件；

            popTimer = new System.Timers.Timer(1200);
            popTimer.Elapsed += new System.Timers.ElapsedEventHandler(popTimer_Elapsed);//到达时间的时候执行事件；

            // Either storyboard is null if the resource is not a Storyboard; they are only started
            // when TurnPageStyle is FadeStyle.
            FadeOutAnimation = this.FindResource("FadeOutAnimation") as Storyboard;
            FadeInAnimation = this.FindResource("FadeInAnimation") as Storyboard;

            InitReadTheme();

            // Any change of the editor's vertical offset re-checks which bookmarks are visible and
            // refreshes the progress text.
            PART_Editor.VerticalOffsetChanged += (s, e) =>
            {
                OnScrollContent();
            };

            // Passing true registers for events already marked handled, so wheel input reaches
            // Document_MouseWheel even after the editor's own handling.
            this.PART_Editor.AddHandler(PreviewMouseWheelEvent, new RoutedEventHandler(Document_MouseWheel), true);
            // Resizing changes which text is visible, so bookmarks and progress are checked again.
            this.PART_Editor.SizeChanged += (s, arg) => { OnScrollContent(); };
        }

        /// <summary>
        /// Copies the persisted per-SDID settings into the shared ReadTheme. Colors and the font
        /// family are rebuilt from their stored strings, and the turn-page style is parsed by
        /// ReadPageTheme.ParseTurnPageStyle.
        /// </summary>
        private void InitReadTheme()
        {
            Configure conf = ReadConfig.Instance.GetConfig(ApiPoolData.Instance.SDID);
            ReadTheme.PageWidth = conf.PageWidth;
            ReadTheme.FontSize = conf.FontSize;
            ReadTheme.FontFamily = new FontFamily(conf.FontFamily);
            ReadTheme.IsScrollScreenOpened = conf.IsScrollScreenOpened;
            ReadTheme.ScrollScreenSpeed = conf.AutoScrollSpeed;
            ReadTheme.LineSize = conf.LineSpace;
            ReadTheme.PageBackGroudName = conf.PageBackGround;
            ReadTheme.PageForeGroud = new SolidColorBrush((Color)ColorConverter.ConvertFromString(conf.PageForeGround));
            ReadTheme.TitleColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(conf.TitleColor));
            ReadTheme.TurnPageStyle = ReadPageTheme.ParseTurnPageStyle(conf.FlipStyle);

            // Binding the theme here lets the reading area pick up theme properties through XAML
            // bindings.
            ContentScrollViewer.DataContext = ReadTheme;

            // Called after ReadTheme is filled so the settings control starts out showing the
            // loaded values.
            Part_ReadSetCtrl.InitControlState();
        }

        public override void OnLeave()
        {
        }

        /// <summary>
        /// Undoes what navigation and reading changed. It shows the caption and status bars hidden
        /// in OnNavigateToOverride, leaves full screen, hides overlays, stops auto-scroll, saves
        /// the read position and clears the theme. KeepReadInfo must run before ReadTheme.Clear,
        /// while the editor still holds the chapter text.
        /// </summary>
        public override void OnDestroy()
        {
            UIMaster.GetUIMaster().SendMessageToControl(CONTROL.CAPTIONBAR, new ControlMsg(CONTROL_MESSAGE_TYPE.CAPTIONBAR_SHOW, null));
            UIMaster.GetUIMaster().SendMessageToControl(CONTROL.STATUSBAR, new ControlMsg(CONTROL_MESSAGE_TYPE.STATUSBAR_SHOW, null));

            Part_ReadSetCtrl.OnDestory();

            ButtonMaximize.UnRegisterStateChangedEvent();

            // Exits full screen and restores the buttons and catalog column so they match the
            // normal window layout.
            if (_isFullScreen)
            {
                PART_set_fullScreenButton.Visibility = Visibility.Visible;
                PART_set_exitFullScreenButton.Visibility = Visibility.Collapsed;
                CatalogWidth.Width = _catalogDefWidth;
                UIMaster.GetUIMaster().QuitFullScreen(false);
            }
            ShowLoadingMask(false);
            ShowWaitingDialog(false, "");
            UIMaster.GetUIMaster().ShowOverlayer(false, false);

            if (IsScrollSreen)
            {
                SetAutoScroll(false);
            }

            // Saves the current line and column to the database before the page goes away.
            KeepReadInfo();

            ReadTheme.Clear();

            //用户引导
            UserGuideManager.Instance.UnRegisterLabel("reader");
        }

        /// <summary>
        /// Stores the reading progress of the open book, keyed by file path: read percent, current
        /// chapter id, and the line and column of the text at the editor's top-left point. Does
        /// nothing before a chapter has been loaded.
        /// </summary>
        private void KeepReadInfo()
        {
            if (_viewModel == null || _viewModel.CurrentChapter == null)
            {
                return;
            }

            // Point (0, 1) is just inside the top edge of the editor, so the result is the first
            // visible line.
            var position = PART_Editor.GetPositionFromPoint(new Point(0, 1));

            if (!position.HasValue)
                position = new TextViewPosition(0, 0);

            //本地TXT的阅读记录
            DBService.UpdateLocalBookReadProgress(
                        _viewModel.CurrentBook.LocalBookEntity.FilePath,
                        _viewModel.CurrentBook.ReadPercent,
                        _viewModel.CurrentChapter.ChapterId,
                        position.Value.Line, position.Value.Column);
        }

        /// <summary>
        /// Hides the caption and status bars and saves the position of any book already open. It
        /// then picks the book: the navigation parameter if it is a LocalBookEx, otherwise the
        /// last-read text book from UserConfig. Loading runs on the bookshelf thread pool.
        /// </summary>
        public override void OnNavigateToOverride(object sender, object parameters)
        {
            UIMaster.GetUIMaster().SendMessageToControl(CONTROL.CAPTIONBAR, new ControlMsg(CONTROL_MESSAGE_TYPE.CAPTIONBAE_HIDE, null));
            UIMaster.GetUIMaster().SendMessageToControl(CONTROL.STATUSBAR, new ControlMsg(CONTROL_MESSAGE_TYPE.STATUSBAR_HIDE, null));
            if (CurrentReadBook != null)
            {
                KeepReadInfo();
            }
            GridNoIsReading.Visibility = Visibility.Collapsed;

            Configure conf = ReadConfig.Instance.GetConfig(ApiPoolData.Instance.SDID);
            var userConfig = UserConfig.Instance;
            // The stored value has the form "path;time", as written at the end of this method;
            // Split(';')[0] gives the file path.
            var LastReadBook = userConfig.GetItem("LocalBook", "Text", "", 255);
            userConfig.SetItem("ReadSection", "LastReadBookType", "Text");
            string filePath = LastReadBook == null ? string.Empty : LastReadBook.Split(';')[0];

            //本地TXT：
            LocalBookEx bk = parameters as LocalBookEx;

            // No book was passed and there is no last-read entry, or its file no longer exists on
            // disk: the "not reading" panel is shown instead.
            if (bk == null &&
                (string.IsNullOrEmpty(LastReadBook) ||
                !File.Exists(LastReadBook.Split(';')[0])))
            {
                GridNoIsReading.Visibility = Visibility.Visible;
                return;
            }
            // The last-read path is looked up in the database; a file without a database record
            // also ends on the "not reading" panel.
            if (bk == null && !string.IsNullOrEmpty(LastReadBook))
            {
                var result = DBService.GetLocalBook(filePath);
                if (result != null)
                {
                    bk = new LocalBookEx(result);
                }
                else
                {
                    GridNoIsReading.Visibility = Visibility.Visible;
                    return;
                }
            }

            // Work below runs on a pool thread. Editor and list changes are marshalled with
            // UIDispatcher.Invoke_Syn, and the mask and dialog helpers marshal themselves
            // asynchronously.
            BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
            {
                // filePath still holds the previous last-read entry, because the new one is only
                // written after this work item is queued. Re-opening the book that is already
                // loaded only resumes auto-scroll, and nothing is reloaded.
                if (this.CurrentReadBook != null && filePath.Equals(bk.LocalBookEntity.FilePath, StringComparison.OrdinalIgnoreCase))
                {
                    if (IsScrollSreen)
                    {
                        SetAutoScroll(true);
                    }
                    return;
                }

                UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {
                    // The old text is cleared synchronously before the view model is replaced, so
                    // the editor never shows one book's text under another book's models.
                    PART_Editor.LoadText("");
                }));

                if (IsScrollSreen)
                {
                    SetAutoScroll(false);
                }

                // The loading mask stays up until the chapter is shown or loading ends early.
                ShowLoadingMask(true);

                CurrentReadBook = bk;
                _viewModel = new LocalTextReadPageViewModel(bk);
                _manager = new LocalTextReadPageManager(_viewModel, bk);
                // The UI manager gets a reference to the new chapter collection, since _viewModel
                // is replaced for every book.
                _readPageUIManager.SetGroupedObservableCollectionRef(_viewModel.Chapters);

                UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {
                    CatalogList.ItemsSource = _viewModel.Chapters.NormalCollection;
                    BookmartList.ItemsSource = _viewModel.Bookmarks;
                    // The empty-bookmarks image is shown only when the bookmark list is the
                    // visible tab and holds no bookmarks; the same test is repeated wherever
                    // either condition changes.
                    PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible
                            && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

                    if (bk != null)
                    {
                        BookTitle.Text = bk.BookName;
                    }
                    PART_ChapterName.Text = string.Empty;

                    // The collections are emptied on the UI thread before LoadChapter fills them
                    // again.
                    _viewModel.Chapters.ResetCollection();
                    _viewModel.ChaptersDict.Clear();

                    this.BookmarkCanvas.DataContext = _viewModel;

                    // Each newly opened book starts on the catalog tab.
                    RBtnCatalog.IsChecked = true;
                }));

                // Chapters and bookmarks are loaded here on the worker thread; GotoChapter and the
                // progress code index into the chapter list this fills.
                _manager.LoadChapter();
                _manager.LoadBookmarks();

                // A book with no chapters leaves the editor empty and just removes the mask.
                if (_viewModel.Chapters.OrginalCollection.Count == 0)
                {
                    ShowLoadingMask(false);
                    return;
                }
                // A stored chapter id of 0 is treated as "never read", and the book opens at index
                // 0.
                if (_viewModel.CurrentBook.LastReadChapterId == 0)
                {
                    GotoChapter(0);
                    return;
                }
                else
                {
                    if (_viewModel.CurrentBook.LastReadChapterId == 0)
                    {
                        return;
                    }
                    // The saved chapter is looked up by id in the full list, group titles
                    // included, and converted to its index for GotoChapter.
                    var ch = _viewModel.Chapters.OrginalCollection.FirstOrDefault(c => c.ChapterId == _viewModel.CurrentBook.LastReadChapterId);
                    if (ch == null)
                    {
                        //没有匹配的章节无法阅读
                        ShowLoadingMask(false);
                        return;
                    }
                    var index = _viewModel.Chapters.OrginalCollection.IndexOf(ch);
                    GotoChapter(index >= 0 ? index : 0);

                    // The saved line and column are read back; a saved 0/0 is left alone because
                    // GotoChapter already shows the chapter from its start.
                    var readinfo = DBService.LocalBook(_viewModel.CurrentBook.LocalBookEntity.FilePath);
                    UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {
                    if (readinfo != null && readinfo.CountNum + readinfo.LineNum != 0)
                        PART_Editor.ScrollTo(readinfo.LineNum, readinfo.CountNum);
                }));
                }
                ShowLoadingMask(false);

            }));

            // Runs on the calling thread right after queueing, so the last-read entry is updated
            // before the worker finishes loading.
            userConfig.SetItem("LocalBook", "Text", string.Format("{0};{1}", bk.LocalBookEntity.FilePath, DateTime.Now));
            // Starts the one-shot 1200 ms timer that reapplies the auto-scroll speed.
            StartTimer(popTimer);
        }
        /// <summary>
        /// Shows the chapter at index in the full list, group titles included. It returns true when
        /// the chapter is shown or is already current, and false when only group titles lie in the
        /// search direction. It runs on worker or UI threads and marshals UI work with Invoke_Syn,
        /// so the text is loaded by the time it returns.
        /// </summary>
        private bool GotoChapter(int index)
        {
            //已经阅读
            if (index == _viewModel.CurrentChapterIndex)
            {
                // Re-selecting the current chapter only removes any loading or waiting overlays.
                UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {
                    ShowLoadingMask(false);
                    ShowWaitingDialog(false, "");
                    UIMaster.GetUIMaster().ShowOverlayer(false, false);
                }));
                return true;
            }
            var chapter = _viewModel.Chapters.OrginalCollection[index];
            // Group titles cannot be read, so the search steps away from the current chapter. With
            // current index 3, a title at 5 leads to 6, 7 and onward, and a title at 2 leads to 1,
            // then 0. Leaving the list ends the search with false.
            while (chapter.IsGroupTitle)
            {
                if (index > _viewModel.CurrentChapterIndex)
                {
                    index++;
                    if (index >= _viewModel.Chapters.OrginalCollection.Count)
                    {
                        return false;
                    }
                }
                else
                {
                    index--;
                    if (index < 0)
                    {
                        return false;
                    }
                }
                chapter = _viewModel.Chapters.OrginalCollection[index];
            }
            if (index < 0) //没有上一章时直接返回，否则点击上一章后APM会crash
            {
                return false;
            }

            // Switching chapters always ends auto-scroll, whether it was started by key,
            // double-click or timer.
            SetAutoScroll(false);
            UIDispatcher.Invoke_Syn(new ThreadStart(() =>
            {
                this.CatalogList.ScrollIntoView(_viewModel.Chapters.OrginalCollection[index]);
            }));

            //加载章节内容
            var result = _manager.GetReadingContent(chapter.ChapterId);

            // Kept so the previous chapter's highlight can be cleared after the index changes.
            int lastIndex = _viewModel.CurrentChapterIndex;

            _viewModel.CurrentChapterIndex = index;
            _viewModel.CurrentChapter = _viewModel.Chapters.OrginalCollection[index];
            _viewModel.CurrentContent = result;
            // Only bookmarks whose ChapterId matches the new chapter are kept; OnScrollContent and
            // RemoveBookmark work on this list.
            _viewModel.BookmarksInCurrentChapter = _viewModel.Bookmarks.Where(b => b.ChapterId == _viewModel.CurrentChapter.ChapterId).ToList();

            _viewModel.CurrentBook.LocalBookEntity.LastReadChapterId = index;

            UIDispatcher.Invoke_Syn(new ThreadStart(() =>
            {
                if (_viewModel.Chapters.OrginalCollection.Count >= lastIndex && lastIndex != -1)
                {
                    _viewModel.Chapters.OrginalCollection[lastIndex].IsCurrentChapter = false;
                }
                _viewModel.Chapters.OrginalCollection[index].IsCurrentChapter = true;
                this.PART_ChapterName.Text = _viewModel.Chapters.OrginalCollection[index].ChapterName;

                ShowLoadingMask(false);
                ShowWaitingDialog(false, "");
                UIMaster.GetUIMaster().ShowOverlayer(false, false);

                // The new text goes into the editor last, after the overlays are hidden and the
                // chapter name is set.
                PART_Editor.LoadString(result);
                _viewModel.CurrentBook.LastReadChapterId = _viewModel.Chapters.OrginalCollection[index].ChapterId;
            }));
            // Progress is recalculated asynchronously on the UI thread using the new index.
            CalculateReadProgress();

            // The database row is updated on the low-priority pool with line and column 0, marking
            // the start of the chapter; KeepReadInfo later stores the exact position.
            BookShelfManager.Instance.LowPriThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
            {
                DBService.UpdateLocalBookReadProgress(
                     _viewModel.CurrentBook.LocalBookEntity.FilePath,
                     _viewModel.CurrentBook.ReadPercent,
                     _viewModel.CurrentChapter.ChapterId, 0, 0);
            }));
            return true;
        }

        /// <summary>
        /// Dispatches asynchronously to the UI thread, so it can be called from worker threads;
        /// returns quietly if the dialog element does not exist. The message is set even when
        /// hiding.
        /// </summary>
        private void ShowWaitingDialog(Boolean show, string msg = "")
        {
            UIDispatcher.Invoke_Asyn(new ThreadStart(() =>
            {
                if (Part_WaitingDialog == null)
                {
                    return;
                }

                Part_WaitingDialog.SetContent(msg);

                if (show)
                {
                    Part_WaitingDialog.Show();
                }
                else
                {
                    Part_WaitingDialog.Hide();
                }
            }));
        }

        /// <summary>
        /// Same pattern as ShowWaitingDialog, with a fixed localized "opening" string as the
        /// content.
        /// </summary>
        private void ShowLoadingMask(Boolean show)
        {
            UIDispatcher.Invoke_Asyn(new ThreadStart(() =>
            {
                if (Part_LoadingDialog == null)
                {
                    return;
                }

                Part_LoadingDialog.SetContent(StringUtils.GetStringByID("SID_Reader_Opening"));

                if (show)
                {
                    Part_LoadingDialog.Show();
                }
                else
                {
                    Part_LoadingDialog.Hide();
                }
            }));
        }

        /// <summary>
        /// Time in milliseconds, counted from DateTime ticks, of the last chapter crossing that
        /// CanScroll allowed.
        /// </summary>
        public double WaitingTime = 0;
        /// <summary>
        /// Limits chapter crossings at the top or bottom edge to one per DefWaitTime1 (1000 ms).
        /// Example: a crossing allowed at 5000 ms stamps WaitingTime = 5000. A try at 5600 is
        /// refused and leaves the stamp as it is, and a try at 6100 is allowed and restamps. This
        /// stops key repeat or wheel bursts from skipping several chapters.
        /// </summary>
        public Boolean CanScroll()
        {
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks);
            double now = ts.TotalMilliseconds;
            if (now - WaitingTime < DefWaitTime1)
            {
                return false;
            }
            WaitingTime = now;
            return true;
        }

        public const double DefWaitTime1 = 1000;

        private void TurnPrevPage()
        {
            // At the top of the chapter a page-up becomes a move to the previous chapter, which
            // GotoPreviousChapter opens at its end.
            if (PART_Editor.IsTop())
            {
                if (!CanScroll())
                {
                    return;
                }
                GotoPreviousChapter();
                return;
            }
            else if (ReadTheme.TurnPageStyle == TurnPageStyleEnum.NoStyle)
            {
                PART_Editor.PageUp();
            }
            else if (ReadTheme.TurnPageStyle == TurnPageStyleEnum.FadeStyle)
            {
                // The storyboards are started and not awaited; the page moves at once while the
                // fade runs over it.
                FadeOutAnimation.Begin();
                PART_Editor.PageUp();
                FadeInAnimation.Begin();
            }
            else
            {
                PART_Editor.PageUp();
            }
        }

        /// <summary>
        /// Mirrors TurnPrevPage. At the bottom it moves to the next chapter, which opens at its
        /// start; otherwise it pages down and recalculates progress.
        /// </summary>
        private void TurnNextPage()
        {
            if (PART_Editor.IsBotton())
            {
                if (!CanScroll())
                {
                    return;
                }
                GotoNextChapter();
                return;
            }
            else if (ReadTheme.TurnPageStyle == TurnPageStyleEnum.NoStyle)
            {
                PART_Editor.PageDown();
            }
            else if (ReadTheme.TurnPageStyle == TurnPageStyleEnum.FadeStyle)
            {
                FadeOutAnimation.Begin();
                PART_Editor.PageDown();
                FadeInAnimation.Begin();
            }
            else
            {
                PART_Editor.PageDown();
            }
            CalculateReadProgress();
        }

        /// <summary>
        /// Single-line step down; crosses to the next chapter only from the bottom and under the
        /// same one-second limit.
        /// </summary>
        private void TurnNextLine()
        {
            if (PART_Editor.IsBotton())
            {
                if (!CanScroll())
                {
                    return;
                }
                GotoNextChapter();
                return;
            }

            PART_Editor.LineDown();
            CalculateReadProgress();
        }

        /// <summary>
        /// Single-line step up; crosses to the previous chapter only from the top.
        /// </summary>
        private void TurnPrevLine()
        {
            if (PART_Editor.IsTop())
            {
                if (!CanScroll())
                {
                    return;
                }
                GotoPreviousChapter();
                return;
            }

            PART_Editor.LineUp();
            CalculateReadProgress();
        }

        /// <summary>
        /// Marking the event handled keeps the editor from doing its own wheel scroll, so each
        /// notch moves exactly one line. A standard notch of +120 goes up a line and -120 goes
        /// down. Deltas from -100 to 100, as small touchpad steps give, move nothing but still
        /// refresh bookmarks and progress.
        /// </summary>
        private void Document_MouseWheel(object sender, RoutedEventArgs e)
        {
            MouseWheelEventArgs me;
            me = (MouseWheelEventArgs)e;
            e.Handled = true;
            double d = me.Delta;
            if (d > 100)
            {
                TurnPrevLine();
            }
            else if (d < -100)
            {
                TurnNextLine();
            }
            this.OnScrollContent();
        }

        /// <summary>
        /// Reading keys: PageDown, Right, D, S and Space go forward a page; PageUp, Left, A and W
        /// go back a page; Up and Down move a line. Return toggles auto-scroll when it is enabled;
        /// Escape leaves full screen or goes to the shelf; F11 toggles full screen. Escape and F11
        /// do not mark the event handled.
        /// </summary>
        public override void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.PageDown:
                case Key.Right:
                case Key.D:
                case Key.S:
                case Key.Space:
                    {
                        // Auto-scroll is paused around the page turn and then restarted, which
                        // also rebuilds the timer interval from the current speed.
                        var NeedAutoScroll = IsScrollSreen;
                        if (NeedAutoScroll)
                        {
                            SetAutoScroll(false);
                        }
                        TurnNextPage();

                        if (NeedAutoScroll)
                        {
                            SetAutoScroll(true);
                        }
                        e.Handled = true;
                        break;
                    }

                case Key.PageUp:
                case Key.Left:
                case Key.A:
                case Key.W:
                    {
                        var NeedAutoScroll = IsScrollSreen;
                        if (NeedAutoScroll)
                        {
                            SetAutoScroll(false);
                        }
                        TurnPrevPage();
                        if (NeedAutoScroll)
                        {
                            SetAutoScroll(true);
                        }
                        e.Handled = true;
                        break;
                    }
                case Key.Down:
                    {
                        TurnNextLine();
                        e.Handled = true;
                        break;
                    }
                case Key.Up:
                    {
                        TurnPrevLine();
                        e.Handled = true;
                        break;
                    }
                case Key.Return:
                    {
                        // Return only toggles auto-scroll when the option is switched on in the
                        // settings.
                        if (ReadTheme.IsScrollScreenOpened)
                        {
                            SetAutoScroll(!IsScrollSreen);
                        }
                        e.Handled = true;
                        break;
                    }
                case Key.Escape:
                    {
                        if (_isFullScreen)
                        {
                            BtnEnterFullScreen_Click(null, null);
                        }
                        else
                        {
                            UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, null);
                        }
                    }
                    break;
                case Key.F11:
                    {
                        BtnEnterFullScreen_Click(null, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Works out the chapter ordinal without group titles. Example: current index 5 with 2
        /// group titles before it gives 5 + 1 - 2 = chapter 4 of ItemCount, and 3 is passed to
        /// SetTotalReadPor as the completed chapters. The read percent and text update are queued
        /// to the UI thread.
        /// </summary>
        private void CalculateReadProgress()
        {
            if (_viewModel == null || _viewModel.Chapters == null)
            {
                return;
            }
            //初始化阅读进度条
            var tempGroupCountBeforeIndex = _viewModel.Chapters.GetGruopCountBeforeIndex(_viewModel.CurrentChapterIndex);
            UIDispatcher.Invoke_Asyn(new ThreadStart(() =>
            {
                // The clamped percentage is truncated to an int for the book's ReadPercent.
                _viewModel.CurrentBook.ReadPercent = (int)SetTotalReadPor(_viewModel.CurrentChapterIndex - tempGroupCountBeforeIndex, _viewModel.Chapters.ItemCount);
                TxtChapterProgress.Text = string.Format("{0}章/{1}章", _viewModel.CurrentChapterIndex + 1 - tempGroupCountBeforeIndex, _viewModel.Chapters.ItemCount);
            }));
        }

        /// <summary>
        /// A chapter item is loaded on the bookshelf pool with the loading mask shown. A group
        /// title instead toggles whether its chapters are shown. Clicks that miss every item do
        /// nothing.
        /// </summary>
        private void ListView_CatalogList_Left_Click(object sender, MouseButtonEventArgs e)
        {

            var chapter = GetElemFromPoint((ItemsControl)sender, e.GetPosition((ItemsControl)sender)) as ChapterData;

            if (chapter == null)
            {
                return;
            }

            if (!chapter.IsGroupTitle)
            {
                ShowLoadingMask(true);
                BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
                {
                    // The index is looked up in the full list, group titles included, since
                    // GotoChapter indexes that list and not the collapsed view.
                    int index = _viewModel.Chapters.OrginalCollection.IndexOf(chapter);
                    GotoChapter(index);
                    UIDispatcher.Invoke_Asyn(new ThreadStart(() =>
                    {
                        OnScrollContent();
                    }));
                }));
                return;
            }

            // Collapse runs while the flag is still set and expand runs after it is set, so the
            // collection sees the group's new state in both directions.
            if (chapter.IsGroupExpanded)
            {
                _viewModel.Chapters.CollapsedGroup(chapter);
                chapter.IsGroupExpanded = false;
            }
            else
            {
                chapter.IsGroupExpanded = true;
                _viewModel.Chapters.UnCollapsedGroup(chapter);
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance of this page. It is captured by
        /// GetReadPosition when the settings panel or full screen is toggled and reapplied by
        /// SetReadPosition after font, line spacing, font family or full-screen changes.
        /// </summary>
        public static TextViewPosition? ReadPosition = null;

        private void SetReadPosition()
        {
            // Nothing has been captured yet, so there is no position to restore.
            if (ReadPosition != null)
            {
                PART_Editor.ScrollTo(ReadPosition.Value.Line, ReadPosition.Value.Column);
            }
        }

        private void GetReadPosition()
        {
            // Records the first visible line, found the same way as in KeepReadInfo; it is null
            // when no text is under the point.
            ReadPosition = PART_Editor.GetPositionFromPoint(new Point(0.0, 1.0));
        }

        #region 阅读设置

        /// <summary>
        /// Shows or hides the settings panel and captures the current position, so setting changes
        /// that reflow the text can scroll back to it.
        /// </summary>
        private void PART_set_readButton_Click(object sender, RoutedEventArgs e)
        {
            if (ReadSettingGrid.Visibility == Visibility.Visible)
            {
                ReadSettingGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                ReadSettingGrid.Visibility = Visibility.Visible;
            }
            GetReadPosition();
            // Opening settings cancels the pending speed reload from navigation.
            StopTimer(popTimer);

        }
        #endregion

        #region 自动滚屏

        /// <summary>
        /// Runs on a timer thread. It stops its own timer so the reload happens once, even though
        /// StartTimer sets AutoReset.
        /// </summary>
        private void popTimer_Elapsed(object sender, EventArgs e)
        {
            StopTimer((System.Timers.Timer)sender);
            if (IsScrollSreen)
            {
                ReloadAutoScrollSpeed();//修改滚屏速度后调用一次此函数
            }
        }

        //开启时间
        private void StartTimer(System.Timers.Timer t)
        {
            // Setting Enabled starts the timer; with AutoReset true Elapsed keeps firing until
            // StopTimer.
            t.Enabled = true;//记得开启TIMER
            t.AutoReset = true;//设置为true即可循环出发事件处理方法

        }
        //暂停时间
        private void StopTimer(System.Timers.Timer t)
        {
            t.Stop();
        }
        //初始化
        public void InitscrollTimer()
        {
            if (scrollTimer != null)
            {
                return;
            }
            scrollTimer = new System.Timers.Timer(100);
            scrollTimer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);//到达时间的时候执行事件；
        }

        /// <summary>
        /// Each tick marshals synchronously to the page dispatcher, since the editor can only be
        /// touched on its own thread. There it advances the vertical offset by one unit and
        /// refreshes progress. Example: speed 20 gives a 100 ms interval, about 10 units per
        /// second. Reaching the bottom, or the flag being cleared, stops the timer and clears the
        /// flag.
        /// </summary>
        private void timer_Elapsed(object s, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (this.PART_Editor.IsBotton() || !this.IsScrollSreen)
                {
                    StopTimer(scrollTimer);
                    IsScrollSreen = false;
                }

                PART_Editor.ScrollToVerticalOffset(this.PART_Editor.VerticalOffset + 1);
                CalculateReadProgress();
            }));
        }


        /// <summary>
        /// Double-clicking toggles auto-scroll, but only when the option is switched on in the
        /// settings.
        /// </summary>
        public void MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ReadTheme.IsScrollScreenOpened)
            {
                SetAutoScroll(!IsScrollSreen);
            }
        }

        //设置自动滚屏开关
        private void SetAutoScroll(Boolean isScroll)
        {
            this.IsScrollSreen = isScroll;
            InitscrollTimer();
            scrollTimer.Interval = 120 - ReadTheme.ScrollScreenSpeed;
            if (isScroll)
            {
                StartTimer(scrollTimer);
            }
            else
            {
                StopTimer(scrollTimer);
            }
        }

        //修改滚屏速度后调用一次此函数
        private void ReloadAutoScrollSpeed()
        {
            if (!IsScrollSreen)
            {
                return;
            }
            StopTimer(scrollTimer);
            SetAutoScroll(true);
        }
        #endregion

        private void ListView_BookmartList_Left_Click(object sender, MouseButtonEventArgs e)
        {
            var mark = GetElemFromPoint((ItemsControl)sender, e.GetPosition((ItemsControl)sender)) as Bookmark_LocalText;
            if (mark != null)
            {
                OpenBookmark(mark);
            }
        }

        /// <summary>
        /// Opens the bookmark's chapter, looked up by ChapterId, and scrolls to the mark once it is
        /// shown. UpdateLayout first lets the editor lay out the newly loaded text so offsets map
        /// to real positions.
        /// </summary>
        private void OpenBookmark(Bookmark_LocalText mark)
        {
            int index = _viewModel.Chapters.OrginalCollection.IndexOf(_viewModel.Chapters.OrginalCollection.First(c => c.ChapterId == mark.ChapterId));
            if (GotoChapter(index))
            {
                this.PART_Editor.UpdateLayout();
                // A DocumentOffset of 0 means the bookmark holds only a fraction of the chapter
                // text: Offset 0.25 with 4000 characters gives offset 1000, converted to a line
                // and column.
                if (mark.DocumentOffset == 0)
                {

                    var offset = (int)(mark.Offset * this.PART_Editor.Text.Count());

                    var pos = PART_Editor.GetPositionFromDocumentOffset(offset);
                    PART_Editor.ScrollTo(pos.Line, pos.Column);
                }
                else
                    PART_Editor.ScrollTo(mark.LineNum, mark.CountNum);
            }
            // Runs even when GotoChapter fails, so the bookmark flag and progress still match the
            // visible text.
            OnScrollContent();
        }

        /// <summary>
        /// Checked can fire while the XAML is still being built, before both lists exist, so the
        /// handler returns early then.
        /// </summary>
        private void RBtnCatalog_Checked(object sender, RoutedEventArgs e)
        {
            if (BookmartList == null || CatalogList == null) { return; }
            BookmartList.Visibility = Visibility.Collapsed;
            CatalogList.Visibility = Visibility.Visible;
            PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible
                   && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void RbtnBookmark_Checked(object sender, RoutedEventArgs e)
        {
            if (BookmartList == null || CatalogList == null) { return; }
            BookmartList.Visibility = Visibility.Visible;
            CatalogList.Visibility = Visibility.Collapsed;
            PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible
                    && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Toggles the bookmark for the visible text. If one is shown, every bookmark in the
        /// visible range is deleted. Otherwise the slide-down animation plays and a bookmark is
        /// added at the first visible character.
        /// </summary>
        private void ImgAddmark_Clicked(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.ShowBookmark)
            {
                _viewModel.ShowBookmark = false;
                RemoveBookmark();
            }
            else
            {
                _viewModel.ShowBookmark = true;

                Storyboard ss = this.Resources["AddMarkSlidedown"] as Storyboard;
                if (ss != null)
                {
                    ss.Begin();
                }
                AddBookmark();
            }
            PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible
                   && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        #region 偏移量计算相关

        /// <summary>
        /// 获取开始偏移量
        /// </summary>
        /// <returns></returns>
        public int GetStarOffset()
        {
            // Document offset of the first visible character; 0 when there is no editor.
            if (this.PART_Editor != null)
            {
                return PART_Editor.GetStarOffset(0);
            }
            return 0;
        }

        /// <summary>
        /// 获取结束偏移量
        /// </summary>
        /// <returns></returns>
        public int GetEndOffset()
        {
            // Document offset of the last visible character; together with GetStarOffset it gives
            // the range used to test bookmarks.
            if (this.PART_Editor != null)
            {
                return PART_Editor.GetEndOffset();
            }
            return 0;
        }

        /// <summary>
        /// 由开始偏移量和比例计算完整章节的进度
        /// </summary>
        /// <param name="pro">开始偏移量</param>
        /// <param name="tot">比例</param>
        /// <returns></returns>
        public double SetTotalReadPor(int pro, int tot)
        {
            // Whole-book progress is (position in this chapter + chapters before it) * 100 /
            // chapter count. If the editor reported 0.5 with pro 3 and tot 10, that gives (0.5 +
            // 3) * 100 / 10 = 35. A zero count yields NaN or Infinity, which is reset to 0, and
            // results are clamped to 0..100.
            double percent = PART_Editor.GetChapterPercentage(50);

            double progress = (percent + pro) * 100 / tot;
            if (Double.IsNaN(progress) || Double.IsInfinity(progress))
            {
                progress = 0;
            }
            if (progress < 0)
            {
                progress = 0;
            }
            if (progress > 100)
            {
                progress = 100;
            }
            // Updates the progress label directly, so this must run on the UI thread, as the
            // dispatched call in CalculateReadProgress does.
            this.TextTotalProcess.Text = string.Format("({0:0.00}%)", progress);
            return progress;
        }
        #endregion
        #region 书签相关

        private void RemoveBookmark()
        {
            // A bookmark counts as visible when its offset lies within the inclusive start..end
            // range of visible text.
            var start = GetStarOffset();
            var end = GetEndOffset();
            var list = new List<Bookmark_LocalText>();
            foreach (var b in _viewModel.BookmarksInCurrentChapter)
            {
                // Bookmarks with zero offset, line and column have only a fractional Offset, which
                // is converted against the current text length before the range test.
                if (b.DocumentOffset == 0 && b.LineNum == 0 && b.CountNum == 0)
                {
                    var offset = (int)(b.Offset * this.PART_Editor.Text.Count());
                    if (offset >= start && offset <= end)
                    {
                        list.Add(b);
                    }
                }
                else
                {
                    if (b.DocumentOffset >= start && b.DocumentOffset <= end)
                    {
                        list.Add(b);
                    }
                }
            }
            // Matches are gathered into a separate list first, because removing items from
            // BookmarksInCurrentChapter while enumerating it would throw.
            DBService.DeleteBookmarks(list);
            foreach (var bk in list)
            {
                _viewModel.Bookmarks.Remove(bk);
                _viewModel.BookmarksInCurrentChapter.Remove(bk);
            }
            _viewModel.ShowBookmark = false;
        }

        private void AddBookmark()
        {
            // The bookmark is anchored at the first visible character, recording both its document
            // offset and its line and column.
            var docOffset = GetStarOffset();
            var pos = PART_Editor.GetPositionFromDocumentOffset(docOffset);
            string excerpt;
            // The excerpt is 70 characters plus an ellipsis when more than 69 remain: with 100
            // left it keeps 70 and adds "……", and with exactly 69 left it keeps all 69.
            if (PART_Editor.Document.Text.Length - docOffset > 69)
            {
                excerpt = PART_Editor.Document.Text.Substring(docOffset, 70) + "……";
            }
            else
            {
                excerpt = PART_Editor.Document.Text.Substring(docOffset);
            }


            //去掉标签和换行符,因为这部分可能会影响UI上的显示。
            excerpt = excerpt.Trim();
            // Line breaks become spaces before spaces are collapsed, so the excerpt shows as a
            // single line in the bookmark list.
            excerpt = excerpt.Replace("\r\n", " ").Replace("\n", " ");
            // Runs of two or more ideographic (full-width) spaces, used for indenting, become one
            // ordinary space; runs of ASCII spaces are collapsed next.
            excerpt = System.Text.RegularExpressions.Regex.Replace(excerpt, "　{2,}", " ");
            excerpt = System.Text.RegularExpressions.Regex.Replace(excerpt, " {2,}", " ");

            // The in-memory bookmark stores the same offset, line and column as the database row,
            // so it can be shown and tested at once.
            var bkmk = new Bookmark_LocalText()
            {
                AddTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                FilePath = _viewModel.CurrentBook.LocalBookEntity.FilePath,
                ChapterId = _viewModel.CurrentChapter.ChapterId,
                ChapterName = _viewModel.CurrentChapter.ChapterName,
                Excerpt = excerpt,
                DocumentOffset = docOffset,
                LineNum = pos.Line,
                CountNum = pos.Column
            };

            // The id returned by the database is kept on the object so that a later
            // DeleteBookmarks can find the row.
            bkmk.Id = DBService.AddLocalBookmark(
                _viewModel.CurrentBook.LocalBookEntity.FilePath,
                _viewModel.CurrentChapter.ChapterId,
                excerpt, _viewModel.CurrentChapter.ChapterName,
                docOffset,
                ReadTheme.SerializeTheme(),
                pos.Line, pos.Column);

            // The bookmark returned by SaveTheme is the one added to both lists.
            bkmk = bkmk.SaveTheme(ReadTheme);
            _viewModel.Bookmarks.Add(bkmk);
            _viewModel.BookmarksInCurrentChapter.Add(bkmk);
        }

        /// <summary>
        /// Right-clicking a bookmark item opens the context menu for that bookmark; right-clicks
        /// that miss every item fall through unhandled.
        /// </summary>
        private void BookmarkList_PreviewMouseRightBtnDown(object sender, MouseButtonEventArgs e)
        {
            var mark = GetElemFromPoint((ItemsControl)sender, e.GetPosition((ItemsControl)sender)) as Bookmark_LocalText;
            if (mark == null)
            {
                return;
            }
            e.Handled = true;
            this.currentRightSelectedBookmark = mark;
            BookmarkContextMenu.IsOpen = true;
        }

        /// <summary>
        /// 阻止光标的tunnel事件的进一步Bubble
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BookmarkCtxMenuPrevMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks inside the menu border pass through to its buttons. A click elsewhere is
            // swallowed. Over a bookmark, a left click closes the menu and a right click retargets
            // it and keeps it open. A click that misses every bookmark returns with the menu left
            // as it was.
            var pt = e.GetPosition(BookmarkCtxBd);
            var rect = new Rect(new Size(BookmarkCtxBd.ActualWidth, BookmarkCtxBd.ActualHeight));
            if (rect.Contains(pt))
            {
                e.Handled = false;
                return;
            }
            else
            {
                e.Handled = true;
                //检查是不是在书签列表上点击右键（实际上是Tunnel）
                var mark = GetElemFromPoint(BookmartList, e.GetPosition(BookmartList)) as Bookmark_LocalText;
                if (mark == null)
                {
                    return;
                }
                else if (e.LeftButton == MouseButtonState.Pressed)
                {
                    BookmarkContextMenu.IsOpen = false;
                    this.currentRightSelectedBookmark = null;
                    return;
                }
                else
                {
                    this.currentRightSelectedBookmark = mark;
                }
            }
            BookmarkContextMenu.IsOpen = true;
        }

        private object GetElemFromPoint(ItemsControl itemsControl, Point point)
        {
            // Walks up the visual tree from the hit element until it reaches an item container or
            // the ItemsControl itself. ItemFromContainer returns UnsetValue for anything that is
            // not a container, and reaching the control means the click was not on an item.
            for (var elem = itemsControl.InputHitTest(point) as UIElement; elem != null; elem = (UIElement)VisualTreeHelper.GetParent(elem))
            {
                if (object.Equals(elem, itemsControl))
                {
                    return null;
                }
                var item = itemsControl.ItemContainerGenerator.ItemFromContainer(elem);
                if (!item.Equals(DependencyProperty.UnsetValue))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the right-clicked bookmark, if any, and closes the menu either way.
        /// </summary>
        private void BtnCtxOpenClicked(object sender, RoutedEventArgs e)
        {
            if (this.currentRightSelectedBookmark != null)
            {
                OpenBookmark(this.currentRightSelectedBookmark);
            }

            BookmarkContextMenu.IsOpen = false;
        }
        /// <summary>
        /// Deletes the right-clicked bookmark from the database and both lists, then re-checks
        /// which bookmarks are visible and refreshes the empty-list image.
        /// </summary>
        private void BtnCtxDeleteClicked(object sender, RoutedEventArgs e)
        {
            if (this.currentRightSelectedBookmark != null)
            {
                DBService.DeleteBookmarks(new List<Bookmark_LocalText> { this.currentRightSelectedBookmark });
                _viewModel.Bookmarks.Remove(this.currentRightSelectedBookmark);
                _viewModel.BookmarksInCurrentChapter.Remove(this.currentRightSelectedBookmark);
                this.currentRightSelectedBookmark = null;

                OnScrollContent();
                PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            BookmarkContextMenu.IsOpen = false;
        }

        #endregion

        #region 文本滚动事件处理

        private void ContentScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Dependency-property change handler; it does the same work as the editor's
        /// VerticalOffsetChanged hook.
        /// </summary>
        public void OnVerticalOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            OnScrollContent();
        }

        /// <summary>
        /// Moves back one chapter and leaves the editor at its end, so reading backwards continues
        /// where it left off. ScrollToEnd is repeated with a layout pass each time until IsBotton
        /// reports the bottom, since one pass may not be enough right after the text is loaded.
        /// </summary>
        private void GotoPreviousChapter()
        {
            if (_viewModel.CurrentChapterIndex == 0)
            {
                return;
            }
            if (!GotoChapter(_viewModel.CurrentChapterIndex - 1))
            {
                return;
            }

            do
            {
                this.PART_Editor.UpdateLayout();
                this.PART_Editor.ScrollToEnd();
            } while (!this.PART_Editor.IsBotton());
        }

        /// <summary>
        /// Does nothing on the last entry of the full list; otherwise GotoChapter also skips group
        /// titles going forward.
        /// </summary>
        private void GotoNextChapter()
        {
            if (_viewModel.CurrentChapterIndex >= _viewModel.Chapters.OrginalCollection.Count - 1)
            {
                return;
            }
            GotoChapter(_viewModel.CurrentChapterIndex + 1);
        }

        /// <summary>
        /// Stops the timer without clearing IsScrollSreen; SetAutoScroll(true) starts it again.
        /// </summary>
        public void StopScroll()
        {
            if (ReadTheme.IsScrollScreenOpened)
            {
                StopTimer(scrollTimer);
            }
        }

        /// <summary>
        /// Sets ShowBookmark when any bookmark of the current chapter lies within the visible
        /// offset range, then recalculates progress. Fraction-only bookmarks are given a document
        /// offset, line and column here, which changes the bookmark objects. The loop stops at the
        /// first visible bookmark, so later fraction-only ones are converted on later calls.
        /// </summary>
        private void OnScrollContent()
        {
            if (_viewModel == null)
            {
                CalculateReadProgress();
                return;
            }
            //Change Bookmark
            int endOffset = GetEndOffset();
            int starOffset = GetStarOffset();
            foreach (var bk in _viewModel.BookmarksInCurrentChapter)
            {
                if (bk.DocumentOffset == 0 && bk.LineNum == 0 && bk.CountNum == 0)
                {
                    bk.DocumentOffset = (int)(bk.Offset * this.PART_Editor.Text.Count());
                    var pos = PART_Editor.GetPositionFromDocumentOffset(bk.DocumentOffset);
                    bk.LineNum = pos.Line;
                    bk.CountNum = pos.Column;

                    if (bk.DocumentOffset >= starOffset && bk.DocumentOffset <= endOffset)
                    {
                        _viewModel.ShowBookmark = true;
                        CalculateReadProgress();
                        return;
                    }
                }
                else
                {
                    if (bk.DocumentOffset >= starOffset && bk.DocumentOffset <= endOffset)
                    {
                        _viewModel.ShowBookmark = true;
                        CalculateReadProgress();
                        return;
                    }
                }
            }
            _viewModel.ShowBookmark = false;
            CalculateReadProgress();
        }
        #endregion

        #region 界面相关事件响应
        /// <summary>
        /// Catalog column width, toggled between this 300-pixel default and 0; full screen also
        /// sets it to 0 and leaving full screen restores it.
        /// </summary>
        private GridLength _catalogDefWidth = new GridLength(300);
        private void BtnShowCatalog_Clicked(object sender, RoutedEventArgs e)
        {
            CatalogWidth.Width = object.Equals(CatalogWidth.Width, _catalogDefWidth)
              ? new GridLength(0)
              : _catalogDefWidth;
        }

        private void ButtonMinimizeClick(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        private void ButtonCloseClick(object sender, RoutedEventArgs e)
        {
            UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, null);
        }

        /// <summary>
        /// Captures the read position, switches window, buttons, title bar and catalog between
        /// normal and full screen, then scrolls back to the captured position after the text
        /// reflows.
        /// </summary>
        private void BtnEnterFullScreen_Click(object sender, RoutedEventArgs e)
        {
            GetReadPosition();

            if (_isFullScreen == true)
            {
                PART_set_fullScreenButton.Visibility = Visibility.Visible;
                PART_set_exitFullScreenButton.Visibility = Visibility.Collapsed;
                CatalogWidth.Width = _catalogDefWidth;
                this.PART_TitleBar.Visibility = Visibility.Visible;
                UIMaster.GetUIMaster().QuitFullScreen(false);
            }
            else
            {
                PART_set_fullScreenButton.Visibility = Visibility.Collapsed;
                PART_set_exitFullScreenButton.Visibility = Visibility.Visible;
                CatalogWidth.Width = new GridLength(0);
                this.PART_TitleBar.Visibility = Visibility.Collapsed;
                UIMaster.GetUIMaster().EnterFullScreen(false);
            }
            _isFullScreen = !_isFullScreen;

            //进入或退出全屏后保存阅读位置，使正文停留在同一段落处
            SetReadPosition();
        }

        private void Button_Go_Back_OnClick(object sender, RoutedEventArgs e)
        {
            UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, null);
        }
        #endregion

        /// <summary>
        /// After a resize the bookmark list is brought back to its first entry. The catalog is
        /// scrolled to the top and then to the current chapter.
        /// </summary>
        private void Root_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_viewModel == null)
            {
                return;
            }

            if (BookmartList != null && _viewModel.Bookmarks != null && _viewModel.Bookmarks.Count > 0)
            {
                BookmartList.ScrollIntoView(_viewModel.Bookmarks[0]);
            }

            var index = _viewModel.CurrentChapterIndex;
            if (CatalogList != null && _viewModel.Chapters != null
                && index >= 0 && index < _viewModel.Chapters.OrginalCollection.Count)
            {
                CatalogList.ScrollIntoView(_viewModel.Chapters.OrginalCollection[0]);
                CatalogList.ScrollIntoView(_viewModel.Chapters.OrginalCollection[index]);
            }
        }

        #region 点击非ReadingSettingCtrl位置，隐藏设置面板
        /// <summary>
        /// While the settings panel is open, any left-click whose source is not the settings
        /// control or its toggle button closes the panel. Sources that are not Controls close it
        /// too.
        /// </summary>
        private void Root_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ReadSettingGrid.Visibility == Visibility.Visible)
            {  // use visual tree to check
                var ctrl = e.Source as Control;
                if (ctrl != null)
                {
                    if (ctrl.Name.Equals("Part_ReadSetCtrl") || ctrl.Name.Equals("PART_set_readButton"))
                    {
                        return;
                    }
                    ReadSettingGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ReadSettingGrid.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
    }
}
