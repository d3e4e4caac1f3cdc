/*
 * Code-behind of the reading page. It opens a book's chapters in an AvalonEdit editor, handles
 * paging, auto-scroll, bookmarks, reading settings and chapter purchases. On navigation, a pool
 * thread loads the chapters and bookmarks and calls GotoChapter. GotoChapter asks _manager for the
 * chapter text and branches on the returned code: show the text, download the chapter again, fetch
 * its key again, or start a purchase. Purchase steps query orders asynchronously, show dialogs on
 * the UI thread through synchronous dispatcher calls, place orders and then download chapters.
 * Each failure ends in RecoverLastState and each success in WorkSuccess; both reset the masks, the
 * overlay and the isbuyDialogPopout guard. Scrolling, paging and bookmark changes all go through
 * OnScrollContent, which updates the bookmark indicator and the progress display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Amib.Threading;
using ICSharpCode.AvalonEdit;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizModel.ViewModel;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.DataCollect;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI.Common;
using ZalnoVel.UI.Native;
using ZalnoVel.UI.Native.Dialogs;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.DataStruct;
using Action = System.Action;
using Book = ZalnoVel.BizModel.DataModel.Book;
using Timer = System.Timers.Timer;

namespace ZalnoVel.UI
{
	/// <summary>
	/// ReadPage展示阅读页面.
	/// </summary>
	public partial class ReadPage : CommonLayoutPage
	{
		/// <summary>
		/// 默认的读写数据的等待间隔
		/// </summary>
		public const double DefWaitTime1 = 1000;

		/// <summary>
		/// Static, so all ReadPage instances share it. GotoChapter and GotoChapterAgain set it to 0
		/// each time they start loading a chapter; nothing else in this class reads it.
		/// </summary>
		public static double scheight = 0;

		#region 阅读界面私有成员

		// 阅读界面背景颜色自定义类管理
		public ReadPageTheme readTheme = ReadPageTheme.Instance;

		/// <summary>
		/// 阅读页面UI管理类实例
		/// </summary>
		private ReadPageUIManager _readPageUIManager = null;

		/// <summary>
		/// 阅读页面ViewModel数据绑定变量
		/// </summary>
		private ReadPageViewModel _viewModel = null;

		/// <summary>
		/// LastChapterIndex 最近访问过的Chapter，用于下载结束之后，恢复界面和数据
		/// </summary>
		private int _lastChapterIndex = -1;

		/// <summary>
		/// Built again for each book in OnNavigateToOverride over the shared _viewModel. It stays
		/// null until a Book has been navigated to, and every chapter load and purchase path calls
		/// through it.
		/// </summary>
		private ReadPageManager _manager;

		/// <summary>
		/// 在滚动页面时用到的线程控制锁.
		/// </summary>
		public bool IsScrollSreen = false;

		/// <summary>
		/// scrollTimer，用于滚动阅读的Timer.
		/// </summary>
		public Timer scrollTimer;

		/// <summary>
		/// FadeOutAnimation 页面淡出效果.
		/// </summary>
		public Storyboard FadeOutAnimation;

		/// <summary>
		/// FadeInAnimation 页面淡入效果
		/// </summary>
		public Storyboard FadeInAnimation;

		/// <summary>
		/// 运营推广用的Timer.
		/// </summary>
		private Timer popTimer;

		/// <summary>
		/// Set from the navigation parameter. The purchase paths read IsReserved from it, and the
		/// navigation worker stores its RpId and BookId as the last book read.
		/// </summary>
		public Book CurrentReadBook = null;

		/// <summary>
		/// Background Image Processing Helper
		/// </summary>
		public BackGroundHelper Bghelper = new BackGroundHelper();

		/// <summary>
		/// onBぁ材-私密
		/// </summary>
		private Bookmark currentRightSelectedBookmark = null;

		/// <summary>
		/// 是否阅读页面全屏显示
		/// </summary>
		private bool isFullScreen = false;

		/// <summary>
		/// 弹出购买对话框.
		/// </summary>
		private bool isbuyDialogPopout = false;

		/// <summary>
		/// Together with buyTryCount, this limits repeated automatic purchase attempts on the same
		/// chapter index. -1 means no pending attempt, and GoToChapterOfSuccess sets it back to -1.
		/// </summary>
		private int lastBuyChapterIndex = -1;
		/// <summary>
		/// Counts repeated non-manual purchase attempts on lastBuyChapterIndex. Trace for index 5:
		/// the first call only records 5, the second sets the count to 1, the third to 2, and the
		/// fourth finds 2, shows the "try later" message, resets the count to 0 and gives up.
		/// </summary>
		private int buyTryCount = 0;

		/// <summary>
		/// Page等待时间
		/// </summary>
		public double WaitingTime = 0;

		/// <summary>
		/// 主题变化时暂存的阅读位置
		/// </summary>
		private static TextViewPosition? _readPosition;

		#endregion

		#region 阅读界面公用成员

		/// <summary>
		/// 阅读页面CatalogList默认宽度
		/// </summary>
		private readonly GridLength _catalogDefWidth = new GridLength(300);
		#endregion

		/// <summary>
		/// Sets up bindings, guide label, timers, animations, theme and editor events. No book is
		/// loaded here; that waits for OnNavigateToOverride.
		/// </summary>
		public ReadPage() : base(PAGE.READ_PAGE, false)
		{
			// Must run first, because every named element used below is created by it.
			InitializeComponent();

			// A single view model serves the page instance for its whole life. Later navigations
			// reuse it through SetCurrentBook instead of replacing it.
			_viewModel = new ReadPageViewModel();
			BookmarkCanvas.DataContext = _viewModel;

			//注册教程注册
			UserGuideManager.Instance.RegisterLabel("reader", Application.Current.Resources["ReaderGuide"] as UIElement,
				(Application.Current.MainWindow.FindName("PART_LayoutRoot") as UIElement));
			// The "reader" key must match the one OnDestroy closes and unregisters, or the guide
			// label outlives the page.
			UserGuideManager.Instance.ShowLabel("reader");

			// Kept for the page's lifetime. Each navigation hands it the new book's grouped
			// chapter collection.
			_readPageUIManager = ReadPageUIManager.GetReadPageUIManagerInstance();

			//3.0 动态设置阅读界面
			//数据绑定
			this.PART_BackgroundController.DataContext = Bghelper;
			// The background grid and the mask both bind to Bghelper, so one SetImage call in
			// UpdateReadTheme repaints both.
			this.rtbMask.DataContext = Bghelper;

			#region 初始化Timer
			// Created stopped. SetAutoScroll replaces the 100 ms interval with 120 -
			// ScrollScreenSpeed before starting it. Elapsed is raised on a pool thread, not the UI
			// thread.
			this.scrollTimer = new Timer(100);
			this.scrollTimer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);

			// Started with AutoReset at the end of each navigation. Its handler stops it on the
			// first tick and only restarts the scroll timer when auto-scroll is running.
			this.popTimer = new Timer(1200);
			this.popTimer.Elapsed += new ElapsedEventHandler(this.popTimer_Elapsed);
			#endregion

			//加载动画Readpage.xaml
			this.FadeOutAnimation = this.FindResource("FadeOutAnimation") as Storyboard;
			// Both storyboards are played only when TurnPageStyle is FadeStyle in TurnPrevPage and
			// TurnNextPage.
			this.FadeInAnimation = this.FindResource("FadeInAnimation") as Storyboard;


			//读取Readconfig.ini 文件，初始化页面
			InitReadTheme();

			// Any scroll of the editor re-checks which bookmarks are on screen and refreshes the
			// progress text.
			this.PART_Editor.VerticalOffsetChanged += delegate (object s, EventArgs e)
			{
				OnScrollContent();
			};

			//监听AvalonEdit的鼠标滚轮事件
			this.PART_Editor.AddHandler(TextEditor.PreviewMouseWheelEvent,
				new RoutedEventHandler(this.Document_MouseWheel), true);


			//监听AvalonEdit区域变化事件，响应后所有3.0写的必须响应AvalonEdit区域变化事件的功能放在这里
			this.PART_Editor.SizeChanged += delegate (object s, SizeChangedEventArgs arg)
			{
				// A resize changes which offsets are visible, so the bookmark indicator and
				// progress are recomputed as for a scroll.
				OnScrollContent();
			};
		}

		/// <summary>
		/// 根据数据库中的信息，初始化界面效果
		/// </summary>
		private void InitReadTheme()
		{
			// Settings are stored per user, keyed by SDID. Each stored value is copied into the
			// readTheme singleton before the settings control reads it.
			Configure confData = ReadConfig.Instance.GetConfig(ApiPoolData.Instance.SDID);
			this.readTheme.PageWidth = confData.PageWidth;
			this.readTheme.FontSize = confData.FontSize;
			this.readTheme.FontFamily = new FontFamily(confData.FontFamily);
			this.readTheme.IsScrollScreenOpened = confData.IsScrollScreenOpened;
			this.readTheme.ScrollScreenSpeed = confData.AutoScrollSpeed;
			this.readTheme.LineSize = confData.LineSpace;
			this.readTheme.PageBackGroudName = confData.PageBackGround;
			// ColorConverter.ConvertFromString throws when the stored text is not a recognised
			// color, so the constructor depends on valid stored color strings.
			readTheme.PageForeGroud = new SolidColorBrush((Color)ColorConverter.ConvertFromString(confData.PageForeGround));
			readTheme.TitleColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(confData.TitleColor));
			readTheme.TurnPageStyle = ReadPageTheme.ParseTurnPageStyle(confData.FlipStyle);

			// The content viewer binds to readTheme, so later changes to readTheme properties show
			// up through bindings without code here.
			this.ContentScrollViewer.DataContext = readTheme;

			// Runs last, once readTheme holds the stored values.
			this.Part_ReadSetCtrl.InitControlState();
		}

		/// <summary>
		/// 页面接收消息.
		/// </summary>
		public override void OnReceiveMessage(PageMsg message)
		{
			// Messages arrive from UIMaster. ON_PRE_KEY_DOWN_HANDLER expects a List<object> whose
			// element 0 is the sender and element 1 the KeyEventArgs.
			switch (message.MessageType)
			{
				case PAGE_MESSAGE_TYPE.ON_PRE_KEY_DOWN_HANDLER:
					List<object> data = message.MessageData as List<object>;
					object sender = data[0];
					KeyEventArgs e = data[1] as KeyEventArgs;
					OnPreviewKeyDown(sender, e);
					break;
				case PAGE_MESSAGE_TYPE.READ_PAGE_UPDATE_READ_THEME:
					UpdateReadTheme(message.MessageData.ToString());
					break;
				case PAGE_MESSAGE_TYPE.AUTO_BUY_CHAPTER:
					// Auto-buy is switched on only when MessageData is exactly the string "TRUE".
					// object.Equals is case-sensitive and any other value, null included, turns it
					// off.
					_viewModel.SetAutoBuy(object.Equals(message.MessageData, "TRUE"));
					break;
				case PAGE_MESSAGE_TYPE.GO_BACK_SHELF:
					// Clears the masks and the overlay before leaving, so none of them carry over
					// to the shelf page.
					WorkSuccess();
					UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, null);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// readTheme already holds the new value when this runs. Each case copies it into the
		/// stored config, applies it to the editor where needed, and sets valueStr for the report.
		/// An unknown name still saves the config unchanged and reports an empty value.
		/// </summary>
		private void UpdateReadTheme(string propertyName)
		{
			var confData = ReadConfig.Instance.GetConfig(ApiPoolData.Instance.SDID);
			var valueStr = string.Empty;
			//根据当前PropertyName 判断修改属性
			switch (propertyName)
			{
				//修改阅读页面宽度
				case "PageWidth":
					confData.PageWidth = readTheme.PageWidth;
					valueStr = readTheme.PageWidth.ToString();
					// The width is applied 100 ms later. The pool-thread overload sleeps first and
					// then queues the UI-thread overload.
					ThreadPool.QueueUserWorkItem(this.UpdatePageWidth);
					break;
				//修改自动翻页速度
				case "ScrollScreenSpeed":
					// Restarts the scroll timer with the new interval, but only if auto-scroll is
					// currently running.
					ReloadAutoScrollSpeed();
					confData.AutoScrollSpeed = readTheme.ScrollScreenSpeed;
					valueStr = readTheme.ScrollScreenSpeed.ToString();
					break;
				//修改自动翻页是否开启
				case "IsScrollScreenOpened":
					// Only switching the option off acts at once, by stopping scrolling. Switching
					// it on does not start scrolling; Enter or a double-click does, and both first
					// check IsScrollScreenOpened.
					if (!this.readTheme.IsScrollScreenOpened)
					{
						SetAutoScroll(this.readTheme.IsScrollScreenOpened);
					}
					confData.IsScrollScreenOpened = readTheme.IsScrollScreenOpened;
					valueStr = readTheme.IsScrollScreenOpened.ToString();
					break;

				//修改阅读界面字体大小
				case "FontSize":
					this.PART_Editor.FontSize = readTheme.FontSize;
					confData.FontSize = readTheme.FontSize;
					// Scrolls back to the position captured when the settings panel was opened,
					// because the new font size moves the text.
					SetReadPosition();
					valueStr = readTheme.FontSize.ToString();
					break;

				//修改阅读界面行距
				case "LineSize":
					// The line height is derived from the font size, so it is recomputed after a
					// delay on the UI thread, not stored directly.
					ThreadPool.QueueUserWorkItem(this.UpdateLineSize);
					confData.LineSpace = readTheme.LineSize;
					valueStr = readTheme.LineSize.ToString();
					break;

				//修改阅读界面背景图案
				case "PageBackGroudName":
					confData.PageBackGround = readTheme.PageBackGroudName;
					Bghelper.SetImage(readTheme.PageBackGroudName);
					valueStr = readTheme.PageBackGroudName;
					break;

				//修改阅读界面文字颜色
				case "PageForeGroud":
					confData.PageForeGround = readTheme.PageForeGroud.ToString();
					valueStr = readTheme.PageForeGroud.ToString();
					break;

				//修改阅读界面主题色
				case "TitleColor":
					confData.TitleColor = readTheme.TitleColor.ToString();
					valueStr = readTheme.TitleColor.ToString();
					break;

				//修改阅读界面翻页动画开启状态
				case "TurnPageStyle":
					confData.FlipStyle = readTheme.TurnPageStyle.ToString();
					valueStr = readTheme.TurnPageStyle.ToString();
					break;

				//修改阅读界面字体
				case "FontFamily":
					// An unusable font leaves both the editor and the stored font unchanged, and
					// the report then carries an empty value.
					if (CheckFontFamily())
					{
						this.PART_Editor.FontFamily = readTheme.GetFontFamily();
						confData.FontFamily = readTheme.GetFontFamilyName();
						valueStr = readTheme.FontFamily.ToString();
						SetReadPosition();
					}
					break;

				default:
					break;
			}
			// Saved after every message, even when no case matched.
			ReadConfig.Instance.SaveConfig(confData);
			DataCollectSDK.Instance.ReportReadSetting(ApiPoolData.Instance.SDID, propertyName, valueStr);
		}

		/// <summary>
		/// Measures a two-character sample string in the chosen typeface. Any exception while
		/// reading Width gives false; a width of zero or more gives true.
		/// </summary>
		public bool CheckFontFamily()
		{
			Typeface typeface = new Typeface(readTheme.GetFontFamilyName());
			bool ret = false;
			var test = new FormattedText("\u4e2d\u56fd", System.Globalization.CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight, typeface, readTheme.FontSize, readTheme.TitleColor);
			try
			{
				var result = test.Width;
				if (result >= 0)
				{
					ret = true;
				}
			}
			catch (Exception ex)
			{
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Pool-thread entry point: waits 100 ms, then queues the parameterless overload on the
		/// dispatcher without waiting for it to run.
		/// </summary>
		private void UpdateLineSize(Object state)
		{
			Thread.Sleep(100);
			this.Dispatcher.BeginInvoke(new Action(UpdateLineSize));
		}

		private void UpdatePageWidth(Object state)
		{
			Thread.Sleep(100);
			this.Dispatcher.BeginInvoke(new Action(UpdatePageWidth));
		}

		/// <summary>
		/// Line height scales with font size. For example, LineSize 150 and FontSize 20 give 150 *
		/// 20 / 100 = 30.
		/// </summary>
		private void UpdateLineSize()
		{
			this.PART_Editor.LineSize = readTheme.LineSize * readTheme.FontSize / 100;
		}

		/// <summary>
		/// A narrower page adds the same extra margin to both sides. For PageWidth 80, extraPadding
		/// is 20, giving left column 100, left padding 128, right padding 136 and right column 125.
		/// PageWidth 100 gives the base sizes.
		/// </summary>
		private void UpdatePageWidth()
		{
			var extraPadding = 100 - readTheme.PageWidth;
			var leftColWidth = 80 + extraPadding;
			var leftPadding = 108 + extraPadding;
			var rightPadding = 116 + extraPadding;
			var rightColWidth = 105 + extraPadding;
			this.PART_Editor.Padding = new Thickness(leftPadding, 50, rightPadding, 40);
			// Columns 0 and 2 of the background grid and of the control grid are set to the same
			// widths, so the overlays stay aligned with the padded text.
			this.PART_BackgroundController.ColumnDefinitions[0].Width = new GridLength(leftColWidth);
			this.ReadCtrlGrid.ColumnDefinitions[0].Width = new GridLength(leftColWidth);
			this.PART_BackgroundController.ColumnDefinitions[2].Width = new GridLength(rightColWidth);
			this.ReadCtrlGrid.ColumnDefinitions[2].Width = new GridLength(rightColWidth);
		}

		/// <summary>
		/// Undoes what navigation set up: shows the caption bar and status bar again, leaves full
		/// screen, closes dialogs, stops scrolling, and stores the reading position before the
		/// theme is cleared.
		/// </summary>
		public override void OnDestroy()
		{
			this.Part_ReadSetCtrl.OnDestory();
			this.ButtonMaximize.UnRegisterStateChangedEvent();
			ControlMsg msg = new ControlMsg(CONTROL_MESSAGE_TYPE.CAPTIONBAR_SHOW, null);
			UIMaster.GetUIMaster().SendMessageToControl(CONTROL.CAPTIONBAR, msg);

			ControlMsg statusMsg = new ControlMsg(CONTROL_MESSAGE_TYPE.STATUSBAR_SHOW, null);
			UIMaster.GetUIMaster().SendMessageToControl(CONTROL.STATUSBAR, statusMsg);

			if (this.isFullScreen)
			{
				PART_set_fullScreenButton.Visibility = Visibility.Visible;
				PART_set_exitFullScreenButton.Visibility = Visibility.Collapsed;
				RootFirstColumnDefinition.Width = this._catalogDefWidth;
				UIMaster.GetUIMaster().QuitFullScreen(false);
			}

			WorkSuccess();

			isbuyDialogPopout = false;
			this.ShowAutoBuying(false);

			if (this.IsScrollSreen)
			{
				SetAutoScroll(false);
			}

			// Reads positions from the editor, so it runs while the chapter text is still loaded.
			KeepReadInfo();

			readTheme.Clear();

			//UserGuide
			UserGuideManager.Instance.CloseLabel("reader", true);
			UserGuideManager.Instance.UnRegisterLabel("reader");
		}

		private void KeepReadInfo()
		{
			if (_viewModel == null || _viewModel.CurrentChapter == null)
			{
				return;
			}
			// The point (0, 1) lies at the editor's top-left edge, so this yields the first
			// visible text position, or null when no text is there.
			TextViewPosition? position = this.PART_Editor.GetPositionFromPoint(new Point(0, 1));
			if (position == null)
			{
				position = new TextViewPosition(0, 0);
			}
			int starOffset = this.GetStarOffset();
			DBService.UpdateUBookReadProgress(ApiPoolData.Instance.SDID,
				this._viewModel.RpId, this._viewModel.BookId,
				starOffset, this._viewModel.CurrentChapter.ChapterId,
				position.Value.Line, position.Value.Column, _viewModel.CurrentBook.ReadPercent);
		}

		/// <summary>
		/// Hides the caption and status bars at once. Everything else runs on a BookShelfManager
		/// pool thread, which sends each UI change through UIDispatcher.
		/// </summary>
		public override void OnNavigateToOverride(object sender, object parameters)
		{
			ControlMsg captionMsg = new ControlMsg(CONTROL_MESSAGE_TYPE.CAPTIONBAE_HIDE, null);
			UIMaster.GetUIMaster().SendMessageToControl(CONTROL.CAPTIONBAR, captionMsg);

			ControlMsg statusMsg = new ControlMsg(CONTROL_MESSAGE_TYPE.STATUSBAR_HIDE, null);
			UIMaster.GetUIMaster().SendMessageToControl(CONTROL.STATUSBAR, statusMsg);

			//记录上次阅读书籍的类型,以便开始菜单中快速启动程序时进入阅读界面
			BookShelfManager.Instance.ThreadPool.QueueWorkItem(() =>
			{
				UserConfig config = UserConfig.Instance;
				// Recorded before the parameter is checked, so it is written even when no book was
				// passed.
				config.SetItem("ReadSection", "LastReadBookType", "Zalnovel");
				var bk = parameters as Book;
				if (bk == null)
				{
					UIDispatcher.Invoke_Asyn(delegate { this.GridNoIsReading.Visibility = Visibility.Visible; });
					return;
				}
				UIDispatcher.Invoke_Asyn(delegate
				{
					this.GridNoIsReading.Visibility = Visibility.Hidden;
					this.PartToast.IsChecked = false;
					// The subscription toggle is cleared and is enabled only when the book's
					// Status equals 1.
					this.PartToast.IsEnabled = bk.Status == 1;
				});
				if (this.IsScrollSreen)
				{
					SetAutoScroll(false);
				}
				CurrentReadBook = bk;
				// The view model must hold the new book before the manager is built over it and
				// before the catalog list is bound to its collections.
				_viewModel.SetCurrentBook((Book)parameters);
				_manager = new ReadPageManager(this._viewModel);
				this._readPageUIManager.SetGroupedObservableCollectionRef(_viewModel.Chapters);

				UIDispatcher.Invoke_Asyn(delegate
				{
					this.CatalogList.ItemsSource = this._viewModel.Chapters.NormalCollection;
					this.BookmartList.ItemsSource = this._viewModel.Bookmarks;
					this.PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

					this.BookTitle.Text = bk.BookName;
					this.PART_ChapterName.Text = string.Empty;
					
					//设置Loading图标无效，等待阅读界面初始化章节目录、加载并跳转页面后，由主线程Dispatcher再设置为有效状态
					this._viewModel.Chapters.ResetCollection();
					this._viewModel.ChaptersDict.Clear();
					ShowLoadingMask(true);
					// Switches the side panel back to the catalog tab. A null IsChecked is left as
					// it is.
					if (this.RBtnCatalog.IsChecked != null)
					{
						if (!(bool)this.RBtnCatalog.IsChecked)
						{
							this.RBtnCatalog.IsChecked = true;
						}
					}
				});
				// Order matters: GotoChapter needs the chapters loaded, and GoToChapterOfSuccess
				// filters the loaded bookmarks for the chapter it opens.
				this._manager.LoadChaptersFromDB();
				this._manager.LoadBookmarks();
				this.WorkOfGotoChapter();

				// The last-read ids are stored only after the chapter open has been attempted.
				Configure data = ReadConfig.Instance.GetConfig(ApiPoolData.Instance.SDID);
				data.LastReadBookRpID = CurrentReadBook.RpId;
				data.LastReadBookBookId = CurrentReadBook.BookId;
				ReadConfig.Instance.SaveConfig(data);

				//更新单本书信息
				ReSyncChapters(bk);

				//启动运营推广的Timer
				this.StartTimer(this.popTimer);
			});
		}

		/// <summary>
		/// Picks the chapter to open. With no chapters it shows the "not reading" panel. With no
		/// stored chapter id, or one missing from the catalog, it opens index 1. A found index of 0
		/// is also raised to 1; for example, a stored chapter at index 7 opens index 7.
		/// </summary>
		private void WorkOfGotoChapter()
		{
			if (_viewModel.Chapters.OrginalCollection.Count == 0)
			{
				RecoverLastState();
				UIDispatcher.Invoke_Asyn(delegate { this.GridNoIsReading.Visibility = Visibility.Visible; });
				return;
			}

			int lastReadChapter = _viewModel.CurrentBook.LastReadChapterId;
			if (lastReadChapter <= 0)
			{
				GotoChapter(1, true);
				return;
			}
			var info = _viewModel.Chapters.OrginalCollection.FirstOrDefault(c => c.ChapterId == (lastReadChapter));
			if (info == null)
			{
				GotoChapter(1, true);
				return;
			}
			int indx = _viewModel.Chapters.OrginalCollection.IndexOf(info);
			GotoChapter(indx >= 1 ? indx : 1, true);

			#region 跳转至书签
			// Only the found-chapter path reaches this point. It reads the stored line and column
			// and queues the scroll after the content load that GoToChapterOfSuccess queued.
			var readProcess = DBService.UserUBook(ApiPoolData.Instance.SDID, _viewModel.RpId, _viewModel.BookId);
			Thread.Sleep(100);
			UIDispatcher.Invoke_Asyn(delegate
			{
				// A line and column that are both 0 mean no stored position, so the view stays at
				// the top of the chapter.
				if (readProcess != null && (readProcess.CountNum + readProcess.LineNum) != 0)
				{
					PART_Editor.ScrollTo(readProcess.LineNum, readProcess.CountNum);
				}
			});
			#endregion
		}

		/// <summary>
		/// 更新单本书信息
		/// </summary>
		private void ReSyncChapters(Book book)
		{
			// Queues a sync of this book's chapter list at AboveNormal priority and moves it up
			// the queue by the same RpId, BookId and SDID key, so it runs ahead of other queued
			// syncs.
			SyncBook sync = new SyncBook(book.RpId, book.BookId, ApiPoolData.Instance.SDID, BOOK_FORMAT.SNB)
			{
				SubmitBySyncShelf = false
			};
			sync.Priority = WorkItemPriority.AboveNormal;
			SyncWorkQueue.SyncWorksSingleton.AddSyncWork(sync);
			SyncWorkQueue.SyncWorksSingleton.MoveUpWork(sync.RpId, sync.BookId, sync.SDID);
		}

		/// <summary>
		/// 跳转章节，如果不是VIP章节或者免费书籍，跳转
		/// </summary>
		/// <param name="index">章节位置</param>
		private bool GotoChapter(int index, bool manual = false)
		{
			#region 检查合法性

			//判断是否要重复加载已经读取的章节
			if (index == _viewModel.CurrentChapterIndex)
			{
				// The same index as the current chapter reloads nothing; WorkSuccess only clears
				// the masks. The comparison uses the index as passed, before
				// GetIndexViaVisualIndex adjusts it.
				WorkSuccess();
				return true;
			}

			//检查index是否合法
			index = this.GetIndexViaVisualIndex(index);
			// An out-of-range index gives -1 from GetIndexViaVisualIndex and restores the previous
			// catalog selection.
			if (index < 0)
			{
				RecoverLastState();
				return false;
			}
			#endregion

			#region 取消自动翻页
			// Any chapter change stops auto-scroll first, so the timer cannot act on text that is
			// being replaced.
			SetAutoScroll(false);
			#endregion

			//隐藏书架弹窗
			ShowWaitingDialog(false, "");

			// Runs synchronously on the UI thread, so the catalog has scrolled before the content
			// is fetched on this thread.
			UIDispatcher.Invoke_Syn(delegate { this.CatalogList.ScrollIntoView(this._viewModel.Chapters.OrginalCollection[index]); });

			ReadPage.scheight = 0;

			string result = string.Empty;
			int ret = 0;
			try
			{
				// GetReadingContent fills result and returns a code. Codes 0 to -5 are handled
				// below. An exception is reported as a decode failure, logged, and sent to
				// DataCollectSDK when the index is inside the collection.
				ret = this._manager.GetReadingContent(ref result, index);
			}
			catch (Exception ex)
			{
				this.ShowMessage(StringUtils.GetStringByID("SID_Reader_SNBDecodeFailed"), StringUtils.GetStringByID("SID_Public_Error"));
				GlobalTrace.CommonLog.Error(ex);
				if (this._viewModel.Chapters.OrginalCollection.Count >= index + 1)
					DataCollectSDK.Instance.ReportSnbDecode(ApiPoolData.Instance.SDID, false, 1, this._viewModel.RpId,
						this._viewModel.BookId, this._viewModel.Chapters.OrginalCollection[index].ChapterId, this._viewModel.Chapters.OrginalCollection[index].MD5Valid);
				RecoverLastState();
				return false;
			}

			// 0 shows the text; -1 means the chapter is missing from the database; -2 and -5
			// download the chapter file again; -3 starts a purchase; -4 fetches the key again. Any
			// other code restores the previous state.
			switch (ret)
			{
				case 0:
					GoToChapterOfSuccess(index, result);
					break;
				case -1:
					ShowMessage("打开失败，出现数据库不存在的章节");
					RecoverLastState();
					break;
				case -2:
					//SNB解码失败，重新下载
					GoToChapterOfSnbUnDown(index, manual);
					break;
				case -3:
					//版权限制
					GoToChapterOfNoBuy(index, manual);
					break;
				case -4:
					//二级密钥错误
					GoToChapterOfKeyError(index, manual);
					break;
				case -5:
					//SNB解码失败，重新下载
					GoToChapterOfSnbUnDown(index, manual);
					break;
				default:
					RecoverLastState();
					break;
			}
			// True only when the text was shown now. The asynchronous branches may still open the
			// chapter later through GotoChapterAgain or a download callback, but callers such as
			// GotoPreviousChapter and OpenBookmark act only on true.
			return ret == 0;
		}

		/// <summary>
		/// 跳转章节调用
		/// </summary>
		private bool GotoChapterAgain(int index, bool manual)
		{
			#region 检查合法性

			//判断是否要重复加载已经读取的章节
			if (index == _viewModel.CurrentChapterIndex)
			{
				// Same flow as GotoChapter, and it is what the download callbacks call after a
				// repeated download. For -2 and -4 it asks the user through SnbErrorDialog before
				// starting another download, while -5 downloads again without asking.
				WorkSuccess();
				return true;
			}

			//检查index是否合法
			index = this.GetIndexViaVisualIndex(index);
			if (index < 0)
			{
				RecoverLastState();
				return false;
			}
			#endregion

			#region 取消自动翻页
			SetAutoScroll(false);
			#endregion

			//隐藏书架弹窗
			ShowWaitingDialog(false, "");

			UIDispatcher.Invoke_Syn(delegate { this.CatalogList.ScrollIntoView(this._viewModel.Chapters.OrginalCollection[index]); });

			ReadPage.scheight = 0;

			string result = string.Empty;
			int ret = 0;
			try
			{
				ret = this._manager.GetReadingContent(ref result, index);
			}
			catch (Exception ex)
			{
				ShowMessage(StringUtils.GetStringByID("SID_Reader_SNBDecodeFailed"), StringUtils.GetStringByID("SID_Public_Error"));
				GlobalTrace.CommonLog.Error(ex);
				if (this._viewModel.Chapters.OrginalCollection.Count >= index + 1)
					DataCollectSDK.Instance.ReportSnbDecode(ApiPoolData.Instance.SDID, false, 1, this._viewModel.RpId,
						this._viewModel.BookId, this._viewModel.Chapters.OrginalCollection[index].ChapterId, this._viewModel.Chapters.OrginalCollection[index].MD5Valid);
				RecoverLastState();
				return false;
			}

			switch (ret)
			{
				case 0:
					GoToChapterOfSuccess(index, result);
					break;
				case -1:
					ShowMessage("打开失败，出现数据库不存在的章节");
					RecoverLastState();
					break;
				case -2:
					//SNB解码失败，重新下载
					UIDispatcher.Invoke_Asyn(delegate
					{
						// The dialog is modal and runs inside a queued UI-thread callback.
						// Confirming starts another download; declining restores the previous
						// chapter.
						SnbErrorDialog dialog = new SnbErrorDialog();
						bool ret2 = dialog.ShowWindowAnimation(true, false);
						if (ret2)
						{
							this.GoToChapterOfSnbUnDown(index, manual);
						}
						else
						{
							RecoverLastState();
						}
					});
					break;
				case -3:
					//版权限制
					GoToChapterOfNoBuy(index, manual);
					break;
				case -4:
					//二级密钥错误
					UIDispatcher.Invoke_Asyn(delegate
					{
						SnbErrorDialog dialog = new SnbErrorDialog();
						bool ret2 = dialog.ShowWindowAnimation(true, false);
						if (ret2)
						{
							GoToChapterOfKeyError(index, manual);
						}
						else
						{
							RecoverLastState();
						}
					});
					break;
				case -5:
					//SNB解码失败，重新下载
					GoToChapterOfSnbUnDown(index, manual);
					break;
				default:
					RecoverLastState();
					break;
			}
			return ret == 0;
		}

		/// <summary>
		/// Records the chapter in ExpectedIndex, swaps the loading mask for the waiting dialog,
		/// then queues a DownloadChaptersEx job for that single chapter. The log text says the
		/// chapter's authorization and file are being fetched again. On success the chapter is
		/// reopened through GotoChapterAgain.
		/// </summary>
		private void GoToChapterOfKeyError(int index, bool manual)
		{
			//密钥过期，重新购买下载
			this._viewModel.ExpectedIndex = index;
			ShowLoadingMask(false);
			ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Download_Wait"));
			List<Chapter> chapters = new List<Chapter>();
			var rpid = this._viewModel.CurrentBook.RpId;
			var bookid = this._viewModel.CurrentBook.BookId;
			var chapterid = this._viewModel.Chapters.OrginalCollection[index].ChapterId;
			chapters.Add(DBService.BookChapter(rpid, bookid, chapterid));
			DownloadChaptersEx download = new DownloadChaptersEx(chapters, _viewModel.CurrentBook.BookFormat);
			GlobalTrace.CommonLog.Info(new StringBuilder("ReadPage.xaml.cs\\GoToChapterOfKeyError():")
				.Append("重新获取章节").Append(rpid).Append('_').Append(bookid).Append('_').Append(chapterid).Append("的授权和snb。"));
			// Raised by the download job, not on the UI thread, so everything it calls marshals
			// its own UI work.
			download.ChapterDownloadEnded += (sender, args) =>
			{
				if (args.Status == WorkStatus.Succeed)
				{
					GotoChapterAgain(index, manual);
				}
				else
				{
					ShowMessage("下载失败", StringUtils.GetStringByID("SID_Public_Error"));
					RecoverLastState();
				}
			};
			ThreadPoolUtils.AddToCommon(download);
		}

		/// <summary>
		/// 并没有购买，弹出购买窗口
		/// </summary>
		private void GoToChapterOfNoBuy(int index, bool manual)
		{
			// The fourth consecutive non-manual attempt on the same chapter is refused (see
			// buyTryCount). A manual open neither counts nor is refused.
			if (this.lastBuyChapterIndex == index && this.buyTryCount == 2 && !manual)
			{
				ShowMessage("购买遇到问题，请等待一段时间之后重试。");
				RecoverLastState();
				this.buyTryCount = 0;
				return;
			}
			else if (this.lastBuyChapterIndex == index && !manual)
			{
				this.buyTryCount++;
			}
			this.lastBuyChapterIndex = index;
			this._viewModel.ExpectedIndex = index;
			// Anonymous and MELROREN logins go on to BuyChapter. FREE gets the "not connected"
			// message and any other login method the "not logged in" message; both then restore
			// the previous chapter.
			switch (GlobalData.LoginMethed)
			{
				case LOGIN_METHED.ANONYMOUS:
				case LOGIN_METHED.MELROREN:
					// The loading mask is hidden because BuyChapter shows its own waiting dialog
					// and overlay.
					ShowLoadingMask(false);
					this.BuyChapter(index);
					break;
				case LOGIN_METHED.FREE:
					ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Error"));
					RecoverLastState();
					break;
				default:
					ShowMessage(StringUtils.GetStringByID("SID_USER_UNLOGIN"), StringUtils.GetStringByID("SID_Public_Error"));
					RecoverLastState();
					break;
			}
		}

		/// <summary>
		/// 解密出错，SNB已经不存在，重新下载SNB后再打开
		/// </summary>
		private void GoToChapterOfSnbUnDown(int index, bool manual)
		{
			//SNB下载出现问题，重新下载
			this._viewModel.ExpectedIndex = index;
			// Like GoToChapterOfKeyError, but uses DownloadChapters with false instead of
			// DownloadChaptersEx and logs a file-only download; it reopens the chapter through
			// GotoChapterAgain on success.
			ShowLoadingMask(false);
			ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Download_Wait"));
			List<Chapter> chapters = new List<Chapter>();
			var rpid = this._viewModel.CurrentBook.RpId;
			var bookid = this._viewModel.CurrentBook.BookId;
			var chapterid = this._viewModel.Chapters.OrginalCollection[index].ChapterId;
			chapters.Add(DBService.BookChapter(rpid, bookid, chapterid));
			DownloadChapters download = new DownloadChapters(chapters, _viewModel.CurrentBook.BookFormat, false);
			GlobalTrace.CommonLog.Info(new StringBuilder("ReadPage.xaml.cs\\GoToChapterOfKeyError():")
				.Append("重新下载章节").Append(rpid).Append('_').Append(bookid).Append('_').Append(chapterid).Append("的snb。"));
			download.ChapterDownloadEnded += (sender, args) =>
			{
				if (args.Status == WorkStatus.Succeed)
				{
					GotoChapterAgain(index, manual);
				}
				else
				{
					ShowMessage("下载失败", StringUtils.GetStringByID("SID_Public_Error"));
					RecoverLastState();
				}
			};
			ThreadPoolUtils.AddToCommon(download);
		}

		/// <summary>
		/// 工作完成，界面&内存数据
		/// </summary>
		public void WorkSuccess()
		{
			// Dispatcher.Invoke blocks a pool-thread caller until the reset is done. Called on the
			// UI thread, it runs inline. It clears the overlay, the loading mask, the waiting
			// dialog, the auto-buy indicator and the purchase guard.
			this.Dispatcher.Invoke(new Action(() =>
			{
				//关闭遮盖层
				UIMaster.GetUIMaster().ShowOverlayer(false, false);
				ShowLoadingMask(false);
				ShowWaitingDialog(false, "");
				this.isbuyDialogPopout = false;
				this.ShowAutoBuying(false);
			}));
		}

		/// <summary>
		/// Clears the purchase retry state, updates the view model on the calling thread, then
		/// queues the catalog, title and editor updates. The pending-purchase index is cleared
		/// because the chapter is now readable.
		/// </summary>
		private void GoToChapterOfSuccess(int index, string result)
		{
			//刷新购买信息
			this.lastBuyChapterIndex = -1;
			this.buyTryCount = 0;

			/**将Index处的章节读入内存*/
			int lastIndex = this._viewModel.CurrentChapterIndex;
			this._viewModel.CurrentChapterIndex = index;
			this._viewModel.CurrentChapter = this._viewModel.Chapters.OrginalCollection[index];
			this._viewModel.CurrentContent = result;
			_lastChapterIndex = index;
			// Bookmarks are filtered for the new chapter here, so OnScrollContent and
			// RemoveBookmark only look at marks of the chapter on screen.
			_viewModel.BookmarksInCurrentChapter = _viewModel.Bookmarks.Where(b => b.ChapterId == _viewModel.CurrentChapter.ChapterId).ToList(); 
			UIDispatcher.Invoke_Asyn(delegate
			{
				this.PartMyToastGrid.Visibility = Visibility.Collapsed;
				// lastIndex is -1 before any chapter has been opened, so only a previously opened
				// chapter loses its highlight.
				if (this._viewModel.Chapters.OrginalCollection.Count > lastIndex && lastIndex != -1)
				{
					this._viewModel.Chapters.OrginalCollection[lastIndex].IsCurrentChapter = false;
				}

				this._viewModel.Chapters.OrginalCollection[index].IsCurrentChapter = true;
				this.PART_ChapterName.Text = _viewModel.Chapters.OrginalCollection[index].ChapterName;

				WorkSuccess();
				// LastReadChapterId is set before LoadString, so it is updated even if loading the
				// text throws; such exceptions are ignored.
				try
				{
					this._viewModel.CurrentBook.LastReadChapterId = _viewModel.Chapters.OrginalCollection[index].ChapterId;
					this.PART_Editor.LoadString(result);
				}
				catch (Exception)
				{
				}
			});
			this.CalculateReadProgress();

			// Writes offset 0 and line and column 0 for the new chapter. Reopening the book then
			// skips the scroll step in WorkOfGotoChapter until KeepReadInfo stores a real
			// position.
			BookShelfManager.Instance.LowPriThreadPool.QueueWorkItem(() =>
			{
				DBService.UpdateUBookReadProgress(ApiPoolData.Instance.SDID,
				this._viewModel.RpId, this._viewModel.BookId,
				0, this._viewModel.CurrentChapter.ChapterId, 0, 0, _viewModel.CurrentBook.ReadPercent);
			});

		}

		/// <summary>
		/// 将前端传递过来的章节指针转换为正确的指针数值
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private int GetIndexViaVisualIndex(int index)
		{
			//检查合法性
			if (index < 0 || index >= this._viewModel.Chapters.OrginalCollection.Count)
			{
				// Negative or too-large indexes both give -1, which callers treat as "restore and
				// stop".
				return -1;
			}

			//如果是组名，则调整index的位置
			ChapterData chapter = this._viewModel.Chapters.OrginalCollection[index];
			// Group titles cannot be opened. Moving forward (index greater than the current
			// chapter) steps ahead until a non-title row; otherwise the index steps back once and
			// returns. For example, with current 5, a title at 8 becomes 9 if 9 is a chapter, and
			// a title at 3 becomes 2.
			while (chapter.IsGroupTitle)
			{
				if (index > this._viewModel.CurrentChapterIndex)
				{
					index++;
				}
				else
				{
					index--;
					return index;
				}
				chapter = this._viewModel.Chapters.OrginalCollection[index];
			}

			return index;
		}

		#region 购买操作函数
		/// <summary>
		/// 阅读界面购买操作第一步：判断能不能购买？
		/// </summary>
		/// <param name="index"></param>
		private bool WorkOfBuyChapterOfFirst(int index)
		{
			// The chapter id is captured before the query runs, so the callback checks the chapter
			// that was asked for. It returns false whether or not the query was queued; the
			// outcome arrives through Ended.
			if (index < 0 || index > this._viewModel.Chapters.OrginalCollection.Count)
			{
				this.ShowMessage(StringUtils.GetStringByID("SID_Buy_Cannt_Buy"), StringUtils.GetStringByID("SID_Buy_BuyFail"));
				RecoverLastState();
				return false;
			}
			int chapterId = this._viewModel.Chapters.OrginalCollection[index].ChapterId;
			//浏览章节时，需要先查询订单详情以便传入购买窗口参数
			QueryAllChapters checkBuyInfo = new QueryAllChapters(ApiPoolData.Instance.SDID, this._viewModel.RpId, this._viewModel.BookId);
			checkBuyInfo.Ended += (snder, arg) =>
			{
				WorkOfBuyChapterOfSecond(arg.Result as OrderResult, arg.Status, index, chapterId);
			};

			ThreadPoolUtils.AddToCommon(checkBuyInfo);
			return false;
		}

		/// <summary>
		/// 阅读界面购买操作第二步
		/// 弹出购买对话框，试图引导用户进行章节订购
		/// </summary>
		public void WorkOfBuyChapterOfSecond(OrderResult result, WorkStatus status, int index, int chapterId)
		{
			//关闭弹出框，屏蔽鼠标时间
			isbuyDialogPopout = false;
			// The guard is cleared first, so every exit of this step allows a new purchase
			// attempt. A null result, a failure without text, and a failure with text each get
			// their own message.
			if (result == null || status != WorkStatus.Succeed)
			{
				if (result == null)
				{
					ShowMessage(StringUtils.GetStringByID("SID_Buy_Cannt_Buy"), StringUtils.GetStringByID("SID_Buy_BuyFail"));
				}
				else
				{
					if (string.IsNullOrEmpty(result.FailedInfo))
					{
						ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
					}
					else
					{
						ShowMessage(result.FailedInfo, StringUtils.GetStringByID("SID_Public_Error"));
					}
				}
				RecoverLastState();
				return;
			}

			var queryOrder = result.SucceedInfo as Order;
			if (queryOrder == null)
			{
				this.ShowMessage(StringUtils.GetStringByID("SID_Buy_Cannt_Buy"), StringUtils.GetStringByID("SID_Buy_BuyFail"));
				RecoverLastState();
				return;
			}

			// If the order list does not contain the chapter, it is taken as already bought: it is
			// marked ordered and downloaded directly. Otherwise, order rows for catalog chapters
			// from index onward are collected and their prices summed. Example: rows for chapters
			// 12, 13 and 15 priced 2, 2 and 3, opened at 12, give three rows and price 7.
			if (queryOrder.Chpaters.All(c => c.ChapterId != chapterId))
			{
				this._viewModel.Chapters.OrginalCollection[index].IsOrder = true;
				this.DownloadChapter(index);
			}
			else
			{
				// maxCount is the size of the whole order list, including rows for chapters before
				// index.
				int maxCount = queryOrder.Chpaters.Count;
				var data = new ObservableCollection<OrderChapter>();
				int price = 0;
				for (int i = index; i < this._viewModel.Chapters.OrginalCollection.Count; i++)
				{
					var itm = _viewModel.Chapters.OrginalCollection[i];
					var row = queryOrder.Chpaters.FirstOrDefault(ii => ii.ChapterId == itm.ChapterId);
					if (row != null)
					{
						data.Add(row);
						price += row.Price;
					}
				}
				// Runs the dialog step synchronously on the UI thread, so this callback thread
				// waits until the user has decided.
				UIDispatcher.Invoke_Syn(delegate() { WorkOfBuyChapterOfThird(index, maxCount, data, price, queryOrder, chapterId); });
			}
		}

		/// <summary>
		/// 阅读界面购买操作第三步，从章节购买按钮
		/// 弹出购买对话框，引导用户进行章节订购
		/// </summary>
		private void WorkOfBuyChapterOfThird(int index, int maxCount, ObservableCollection<OrderChapter> data
			, double price, Order queryOrder, int chapterId)
		{
			// The dialog is shown only when auto-buy is off and the price is non-zero. With
			// auto-buy on, the flow continues without a dialog; with it off and nothing confirmed,
			// the previous state is restored.
			bool ret = false;

			BuyDialog ad = new BuyDialog(_viewModel.RpId, _viewModel.BookId, _viewModel.CurrentBook.IsAutoBuy)
			{
				Owner = Application.Current.MainWindow
			};
			this.ShowWaitingDialog(false);
			ad.SetContent(maxCount, "0121", queryOrder.Price, data);
			if (!this._viewModel.CurrentBook.IsAutoBuy && Math.Abs(price) > 0.0001)
			{
				ret = ad.ShowWindowAnimation(true, false);
			}
			this.isbuyDialogPopout = false;
			if (!ret && !this._viewModel.CurrentBook.IsAutoBuy)
			{
				RecoverLastState();
				return;
			}
			//批量购买不需要二次点击自动购买，单独购买因为先引导流程，所以在这里修改Flag
			if (ad.AutoBuy)
			{
				// Auto-buy orders just the requested chapter, at its own row price (0 if no row
				// matches), and marks the order as auto so failures hide the auto-buy indicator,
				// not the waiting dialog.
				var buyQuantity = 1;
				ShowAutoBuying(true);
				var totalPrice = data.Where(it => it.ChapterId == chapterId).Select(it => it.Price).FirstOrDefault();
				NewOrderMultiChapters(chapterId, index, buyQuantity, totalPrice, true);
			}
			else
			{
				ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Buy_Wait"));
				//全购买
				if (ad.BuyAllChapter)
				{
					this.OrderWholeBook(index, queryOrder);
				}
				else
				{
					//按数量购买
					var buyQuantity = int.Parse(ad.BuyQuantity);
					var totalPrice = ad.PayValue;
					if (data == null || data.Count == 0 || data[0] == null)
					{
						RecoverLastState();
						return;
					}
					NewOrderMultiChapters(data[0].ChapterId, index, buyQuantity, totalPrice, false);
				}
			}
		}

		/// <summary>
		/// btnButton按钮购买事件 第一步
		/// </summary>
		private bool BuyChapterFromBuyButton(int index)
		{
			// Entry point for the buy button. The flag blocks reentry while a purchase dialog is
			// in progress. Reserved books are refused before the flag is set.
			if (isbuyDialogPopout)
			{
				return false;
			}
			#region 预装书不需要购买
			if (CurrentReadBook.IsReserved)
			{
				this.ShowMessage("预装书不需要购买", StringUtils.GetStringByID("SID_Public_Tip"));
				RecoverLastState();
				return false;
			}
			#endregion
			isbuyDialogPopout = true;
			//打开遮盖层
			UIMaster.GetUIMaster().ShowOverlayer(true, false);
			// The three codes follow the comments on the cases: whole book, per chapter, free.
			// Only the first two start asynchronous work and return true, and the caller then
			// shows the waiting dialog.
			switch (this._viewModel.CurrentBook.BillingType)
			{
				case "0011":
					//全本购买
					return this.BuyWholeBook(index, true, true);
				case "0121":
					//章节购买
					//浏览章节时，需要先查询订单详情以便传入购买窗口参数
					return this.WorkOfBuyChapterFromBuyButtonOfFirst(index);
				case "0000":
					//免费购买
					isbuyDialogPopout = false;
					this.ShowMessage("免费书不需要购买", "");
					RecoverLastState();
					return false;
				default:
					//书籍购买权限信息错误
					isbuyDialogPopout = false;
					this.ShowMessage(StringUtils.GetStringByID("SID_Buy_Cannt_Buy"), StringUtils.GetStringByID("SID_Buy_BuyFail"));
					RecoverLastState();
					return false;
			}
		}


		/// <summary>
		/// btnButton按钮购买事件 第二部
		/// 进行按章购买参数的检查验证
		/// </summary>
		private bool WorkOfBuyChapterFromBuyButtonOfFirst(int index)
		{
			// Same bounds check as the chapter-click path. Unlike that path, it returns true once
			// the order query is queued.
			if (index < 0 || index > this._viewModel.Chapters.OrginalCollection.Count)
			{
				this.ShowMessage(StringUtils.GetStringByID("SID_Buy_Cannt_Buy"), StringUtils.GetStringByID("SID_Buy_BuyFail"));
				RecoverLastState();
				return false;
			}

			QueryAllChapters checkBuyInfo = new QueryAllChapters(ApiPoolData.Instance.SDID, _viewModel.RpId, _viewModel.BookId);
			checkBuyInfo.Ended += (snder, arg) =>
			{
				WorkOfBuyChapterFromBuyButtonOfSecond(arg.Result as OrderResult, arg.Status, index);
			};

			ThreadPoolUtils.AddToCommon(checkBuyInfo);
			return true;
		}

		/// <summary>
		/// btnButton按钮购买事件 第三部
		/// 进行按章购买第二步操作,对按章购买进行引导提示
		/// </summary>
		public void WorkOfBuyChapterFromBuyButtonOfSecond(OrderResult result, WorkStatus status, int index)
		{
			// Handles failures like WorkOfBuyChapterOfSecond, but it always offers the dialog and
			// never checks whether the current chapter is already bought.
			this.isbuyDialogPopout = false;
			if (result == null || status != WorkStatus.Succeed)
			{
				if (result == null)
				{
					ShowMessage(StringUtils.GetStringByID("SID_Buy_Cannt_Buy"), StringUtils.GetStringByID("SID_Buy_BuyFail"));
				}
				else
				{
					if (string.IsNullOrEmpty(result.FailedInfo))
					{
						ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
					}
					else
					{
						ShowMessage(result.FailedInfo, StringUtils.GetStringByID("SID_Public_Error"));
					}
				}
				RecoverLastState();
				return;
			}

			var queryOrder = result.SucceedInfo as Order;
			if (queryOrder == null)
			{
				this.ShowMessage(StringUtils.GetStringByID("SID_Buy_Cannt_Buy"), StringUtils.GetStringByID("SID_Buy_BuyFail"));
				RecoverLastState();
				return;
			}

			int maxCount = queryOrder.Chpaters.Count;
			var data = new ObservableCollection<OrderChapter>();
			int price = 0;
			for (int i = index; i < this._viewModel.Chapters.OrginalCollection.Count; i++)
			{
				var itm = _viewModel.Chapters.OrginalCollection[i];
				var row = queryOrder.Chpaters.FirstOrDefault(ii => ii.ChapterId == itm.ChapterId);
				if (row != null)
				{
					data.Add(row);
					price += row.Price;
				}
			}

			UIDispatcher.Invoke_Syn(delegate()
			{
				WorkOfBuyChapterFromBuyButtonOfThird(index, maxCount, data, price, queryOrder);
			});
		}

		/// <summary>
		/// btnButton按钮购买事件 第三部
		/// 进行按章购买第二步操作,对按章购买进行引导提示
		/// </summary>
		private void WorkOfBuyChapterFromBuyButtonOfThird(int index, int maxCount, ObservableCollection<OrderChapter> chapters
			, double price, Order queryOrder)
		{
			// Creates the dialog before the check below, so an order with no chapters or a zero
			// price still constructs one, but it is never shown.
			BuyDialog ad = new BuyDialog(_viewModel.RpId, _viewModel.BookId, _viewModel.CurrentBook.IsAutoBuy);
			ad.SetContent(maxCount, "0121", queryOrder.Price, chapters);
			ad.Owner = Application.Current.MainWindow;

			//如果订购的总价格是0元，则弹框提示并返回
			if (Math.Abs(queryOrder.Price) < 0.00001 || queryOrder.Chpaters == null || queryOrder.Chpaters.Count == 0)
			{
				this.ShowMessage("你已购买所有VIP章节!");
				RecoverLastState();
				return;
			}

			// Hides the waiting dialog behind the modal purchase dialog; it is shown again once
			// the user confirms.
			this.ShowWaitingDialog(false, StringUtils.GetStringByID("SID_Buy_Wait"));

			bool ret = ad.ShowWindowAnimation(true, false);
			this.isbuyDialogPopout = false;
			if (!ret)
			{
				RecoverLastState();
				return;
			}

			this.ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Buy_Wait"));

			//全购买
			if (ad.BuyAllChapter)
			{
				this.OrderWholeBook(index, queryOrder);
			}
			else
			{
				//按数量购买
				var buyQuantity = int.Parse(ad.BuyQuantity);
				var totalPrice = ad.PayValue;
				if (chapters == null || chapters.Count == 0 || chapters[0] == null)
				{
					RecoverLastState();
					return;
				}
				NewOrderMultiChapters(chapters[0].ChapterId, index, buyQuantity, totalPrice, false);
			}
		}

		/// <summary>
		/// 按章购买
		/// </summary>
		/// <param name="chapterId">章节ID</param>
		/// <param name="buyQuantity">购买数量</param>
		/// <param name="totalPrice">价格</param>
		private void NewOrderMultiChapters(int chapterId, int index, int buyQuantity, double totalPrice, bool isAutoBuy)
		{
			// Queued at Highest priority. Ended passes every ordering argument to the handler, so
			// it can place the same order again after a balance prompt.
			var ordermulti = new OrderMultiChapters(ApiPoolData.Instance.SDID,
				this._viewModel.RpId, this._viewModel.BookId, chapterId, buyQuantity, this._viewModel.CurrentBook.BillingType)
			{
				Priority = WorkItemPriority.Highest
			};
			ordermulti.Ended += (obj, arg) =>
			{
				this.NewOrderMultiChapterEnded(arg.Result, chapterId, index, buyQuantity, totalPrice, isAutoBuy);
			};
			ThreadPoolUtils.AddToCommon(ordermulti);
		}

		/// <summary>
		/// 下单结束，弹出消息提示。订单成功后启动线程进行章节下载
		/// </summary>
		private void NewOrderMultiChapterEnded(object result, int chapterId, int index, int buyQuantity, double totalPrice, bool isAutoBuy)
		{
			// Sorts the order outcome: no result or not an OrderResult means a network message,
			// failure texts are handled below, and success marks the bought chapters and downloads
			// them.
			int succeedCount = 0;
			if (result == null)
			{
				ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"));
				RecoverLastState();
			}
			else
			{

				var orderMultiChaptersResult = result as OrderResult;
				if (orderMultiChaptersResult == null)
				{
					ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"));
					RecoverLastState();
				}
				else if (!orderMultiChaptersResult.Succeed)
				{
					if (string.IsNullOrEmpty(orderMultiChaptersResult.FailedInfo))
					{
						ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"));
						RecoverLastState();
					}
					else if (orderMultiChaptersResult.FailedInfo.Equals(StringUtils.GetStringByID("SID_Order_PoorForAnyChapter")))
					{
						if (isAutoBuy)
						{
							this.ShowAutoBuying(false);
						}
						else
						{
							this.ShowWaitingDialog(false);
						}
						bool ret = PromoteNoBalanceDialog(totalPrice);
						if (ret)
						{
							//有效性检查通过，进行二次点击，完成购买操作
							if (isAutoBuy)
							{
								this.ShowAutoBuying(true);
							}
							else
							{
								this.ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Buy_Wait"));
							}
							NewOrderMultiChapters(chapterId, index, buyQuantity, totalPrice, isAutoBuy);
						}
						else
						{
							RecoverLastState();
						}
					}
					else
					{
						string failedInfo = string.IsNullOrEmpty(orderMultiChaptersResult.FailedInfo)
							? StringUtils.GetStringByID("SID_NET_UNCONNECTED")
							: orderMultiChaptersResult.FailedInfo;
						ShowMessage(failedInfo, StringUtils.GetStringByID("SID_Public_Tip"));
						RecoverLastState();
					}
				}
				else if (orderMultiChaptersResult.Succeed)
				{
					// Rows with Status 0 or 1 are counted and their catalog chapters marked
					// ordered. Single throws unless exactly one catalog chapter has that id.
					var order = orderMultiChaptersResult.SucceedInfo as Order;
					{
						//章节Gray
						for (int i = 0; order != null && i < order.Chpaters.Count; i++)
						{
							var entity = order.Chpaters.ElementAt(i);
							if (entity.Status == 0 || entity.Status == 1)
							{
								var cRow = this._viewModel.Chapters.OrginalCollection.Single(c => c.ChapterId == entity.ChapterId);
								cRow.IsOrder = true;
								succeedCount++;
							}
						}
					}
					// With no Order in the result, the loop above did nothing and the previous
					// state is restored.
					if (order == null)
					{
						RecoverLastState();
						return;
					}

					// No counted rows is handled like a balance shortage: prompt with the order
					// price and place the order again on confirmation.
					if (succeedCount == 0)
					{
						if (isAutoBuy)
						{
							this.ShowAutoBuying(false);
						}
						else
						{
							this.ShowWaitingDialog(false);
						}
						if (PromoteNoBalanceDialog(order))
						{
							//有效性检查通过，进行二次点击，完成购买操作
							if (isAutoBuy)
							{
								this.ShowAutoBuying(true);
							}
							else
							{
								this.ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Buy_Wait"));
							}
							NewOrderMultiChapters(chapterId, index, buyQuantity, totalPrice, isAutoBuy);
						}
						else
						{
							RecoverLastState();
						}
					}
					else
					{
						// Every order row is passed to the download step, not only the counted
						// ones. Example: 5 rows, 3 counted, is a partial result; a manual purchase
						// then shows the shortage dialog with 3 before restoring.
						OrderMultiChaptersFinished(index, order.Chpaters.Count, order.Chpaters);
						if (succeedCount != order.Chpaters.Count)
						{
							if (!isAutoBuy)
							{
								this.ShowWaitingDialog(false);
								this.PromoteNoEnoughBalanceDialog(order, succeedCount);
							}
							RecoverLastState();
						}
						else
						{
							this.ShowBuySuccessMsg();
							WorkSuccess();
						}
					}
				}
			}
		}

		/// <summary>
		/// 购买章节
		/// </summary>
		/// <param name="index"></param>
		private bool BuyChapter(int index)
		{
			// Shares isbuyDialogPopout with the buy-button path, so only one purchase flow runs at
			// a time.
			if (isbuyDialogPopout)
			{
				return false;
			}
			isbuyDialogPopout = true;
			//判断用户登录
			if (ApiPoolData.Instance.IsDefaultUser)
			{
				// The default user is sent to log in first. LoginSucceeded calls BuyChapter again
				// with the same index; a failed or cancelled login restores the previous state.
				ThreadStart ts = new ThreadStart(delegate()
				{
					this.ShowMessage("提示用户登录", StringUtils.GetStringByID("SID_Public_Error"));
					LoginWindow loginWin = new LoginWindow();
					loginWin.LoginSucceeded += delegate(object sender, WorkEventArgs args)
					{
						BuyChapter(index);
					};
					loginWin.LoginFailed += delegate(object sender, WorkEventArgs args)
					{
						RecoverLastState();
					};
					loginWin.LoginCanceled += delegate(object sender, WorkEventArgs args)
					{
						RecoverLastState();
					};
					loginWin.ShowWindowAnimation(true, false);
				});
				// Runs the login prompt synchronously on the UI thread and returns false; no
				// purchase work is queued on this path.
				UIDispatcher.Invoke_Syn(ts);
				return false;
			}

			#region 购买相关页面逻辑代码
			//打开遮盖层
			UIMaster.GetUIMaster().ShowOverlayer(true, false);
			// The overlay and waiting dialog go up before the billing-type branch, so each branch
			// must end in WorkSuccess or RecoverLastState.
			ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Buy_Wait"));
			switch (this._viewModel.CurrentBook.BillingType)
			{
				case "0011":
					return BuyWholeBook(index, false, true);
				case "0121":
					//浏览章节时，需要先查询订单详情以便传入购买窗口参数
					return this.WorkOfBuyChapterOfFirst(index);
				case "0000":
					// The free case claims just this one chapter. Chapters that arrive go through
					// MutliChapterDownLoad, which may reopen ExpectedIndex, and SpecEnded reports
					// the final outcome.
					OrderMultiChapterFinished order = new OrderMultiChapterFinished(this._viewModel.RpId,
						this._viewModel.BookId, this._viewModel.Chapters.OrginalCollection[index].ChapterId,
						1, new[] { this._viewModel.Chapters.OrginalCollection[index].ChapterId });
					order.SpecEnded = (sender, arg) =>
					{
						var ret = arg.Result as DownloadResult;
						if (ret != null && ret.Succeed)
						{
							WorkSuccess();
						}
						else
						{
							ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
							RecoverLastState();
						}
					};
					order.ChapterEXDownloaded += MutliChapterDownLoad;
					order.Priority = WorkItemPriority.AboveNormal;
					ThreadPoolUtils.AddToCommon(order);
					break;
				default:
					this.ShowMessage(StringUtils.GetStringByID("SID_Buy_Cannt_Buy"), StringUtils.GetStringByID("SID_Buy_BuyFail"));
					RecoverLastState();
					break;
			}
			return true;
			#endregion
		}
		#endregion



		/// <summary>
		/// 整本购买，
		/// </summary>
		/// <param name="index">单击书籍的章节位置</param>
		/// <param name="isFromBuyButton">是否由BuyButton按钮触发，如果是的Flag为True,否则为false</param>
		/// <param name="independence"></param>
		/// <returns>函数是否正确执行</returns>
		private bool BuyWholeBook(int index, bool isFromBuyButton = false, bool independence = false)
		{
			#region 预装书不需要购买
			// Reserved books never reach the order query. The query runs at Highest priority, and
			// BuyWholeBookOfFirst gets its result together with both flags.
			if (this.CurrentReadBook.IsReserved)
			{
				RecoverLastState();
				this.ShowMessage("预装书不需要购买。", StringUtils.GetStringByID("SID_Public_Tip"));
				return false;
			}
			#endregion
			//检查整本购买参数有效性
			QueryAllChapters checkbookInfo = new QueryAllChapters(ApiPoolData.Instance.SDID, _viewModel.RpId, _viewModel.BookId);
			checkbookInfo.Ended += (sender, args) => { BuyWholeBookOfFirst(args.Result as OrderResult, index, isFromBuyButton, independence); };
			checkbookInfo.Priority = WorkItemPriority.Highest;
			ThreadPoolUtils.AddToCommon(checkbookInfo);
			return true;
		}

		/// <summary>
		/// 整本购买，继续购买
		/// </summary>
		/// <param name="index"></param>
		private void BuyWholeBookOfFirst(OrderResult queryResult, int index, bool isFromBuyButton = false, bool independence = false)
		{
			// Clears the guard and checks the query result. An empty order list means everything
			// is bought: the chapter is downloaded directly, with a message only when the buy
			// button started the flow. A near-zero price also downloads directly. Otherwise the
			// whole-book dialog decides.
			this.isbuyDialogPopout = false;
			if (queryResult == null || !queryResult.Succeed)
			{
				if (queryResult == null || string.IsNullOrEmpty(queryResult.FailedInfo))
				{
					ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
				}
				else
				{
					ShowMessage(queryResult.FailedInfo, StringUtils.GetStringByID("SID_Public_Tip"));
				}
				RecoverLastState();
				return;
			}
			Order orderInfo = queryResult.SucceedInfo as Order;
			if (orderInfo == null)
			{
				ShowMessage(StringUtils.GetStringByID("SID_Buy_BuyFail"), StringUtils.GetStringByID("SID_Public_Tip"));
				RecoverLastState();
				return;
			}
			this.ShowWaitingDialog(false);

			//全本购买，下载由服务器主动下发，客户端进行订购后不需要直接下载
			if (orderInfo.Chpaters.Count == 0)
			{
				if (isFromBuyButton)
				{
					ShowMessage("您已经购买了所有章节，不需要发起订购");
				}
				RecoverLastState();
				if (!independence)
				{
					this.ShowWaitingDialog(true);
				}
				this.DownloadChapter(index);
				return;
			}

			if (Math.Abs(orderInfo.Price) <= 0.0001)
			{
				this.DownloadChapter(index);
				return;
			}

			bool ret = this.PromoteWholeBookDialog(orderInfo.Price);

			if (ret)
			{
				this.OrderWholeBook(index, orderInfo);
			}
			else
			{
				RecoverLastState();
			}
			return;
		}

		/// <summary>
		/// 单章购买
		/// </summary>
		/// <param name="index"></param>
		/// <param name="chapterCount"></param>
		/// <param name="chapters"></param>
		private void OrderMultiChaptersFinished(int index, int chapterCount, ICollection<OrderChapter> chapters)
		{
			//下单全部成功
			var ci = new int[chapterCount];
			// Copies the first chapterCount chapter ids into an array. ElementAt throws if
			// chapterCount exceeds the collection; the callers here pass the collection's own
			// count.
			for (var i = 0; i < chapterCount; i++)
			{
				ci[i] = chapters.ElementAt(i).ChapterId;
			}
			var multiorderFinished = new OrderMultiChapterFinished(this._viewModel.RpId, this._viewModel.BookId,
				this._viewModel.Chapters.OrginalCollection[index].ChapterId, chapterCount, ci);
			// Each chapter download goes through MutliChapterDownLoad, which reopens the expected
			// chapter when it arrives. SpecEnded reports the outcome of the whole batch.
			multiorderFinished.ChapterEXDownloaded = MutliChapterDownLoad;
			multiorderFinished.Priority = WorkItemPriority.AboveNormal;
			
			multiorderFinished.SpecEnded = (sender, args) =>
			{
				var ret = args.Result as DownloadResult;
				if (ret != null && ret.Succeed)
				{
					WorkSuccess();
				}
				else
				{
					ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
					RecoverLastState();
				}
			};
			ThreadPoolUtils.AddToCommon(multiorderFinished);
		}

		/// <summary>
		/// 全本购买
		/// </summary>
		/// <param name="index"></param>
		/// <param name="order"></param>
		private void OrderWholeBook(int index, Order order)
		{
			// Orders every remaining chapter under the book's billing type at Highest priority. A
			// null result means a network message; otherwise the waiting dialog is hidden and
			// OrderWholeBookEnd sorts the outcome.
			ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Buy_Wait"));
			//全本购买
			OrderAllChapter orderAllChapter = new OrderAllChapter(ApiPoolData.Instance.SDID,
				this._viewModel.RpId, this._viewModel.BookId, this._viewModel.CurrentBook.BillingType);
			orderAllChapter.Ended += (o, arg) =>
			{
				if (arg.Result == null)
				{
					this.ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
					RecoverLastState();
				}
				else
				{
					ShowWaitingDialog(false);
					this.OrderWholeBookEnd(index, order, arg.Result as OrderResult);
				}
			};
			orderAllChapter.Priority = WorkItemPriority.Highest;
			ThreadPoolUtils.AddToCommon(orderAllChapter);
		}

		/// <summary>
		/// 全本购买，处理OrderAllChapter的异步返回
		/// </summary>
		/// <param name="index"></param>
		/// <param name="order"></param>
		/// <param name="orderResult"></param>
		private void OrderWholeBookEnd(int index, Order order, OrderResult orderResult)
		{
			// On success, marks catalog chapters whose rows have IsOrdered == 1, shows the message
			// that the status counts select, then queues OrderWholeBookFinished to fetch content
			// starting at the chapter at index.
			if (orderResult == null)
			{
				ShowMessage(StringUtils.GetStringByID("SID_Buy_BuyFail"), StringUtils.GetStringByID("SID_Public_Tip"));
				RecoverLastState();
				return;
			}

			int succeedCount = 0;
			if (orderResult.Succeed && orderResult.SucceedInfo is Order)
			{
				Order tmporder = orderResult.SucceedInfo as Order;
				foreach (OrderChapter itm in tmporder.Chpaters)
				{
					//订阅成功或者章节已经订阅或者章节已经下载
					if (itm.IsOrdered == 1)
					{
						var cRow = this._viewModel.Chapters.OrginalCollection.SingleOrDefault(c => c.ChapterId == itm.ChapterId);
						if (cRow != null)
						{
							cRow.IsOrder = true;
							succeedCount++;
						}
					}
				}
				// Rows are counted by Status values 0, 3 and 2; these counts alone choose which
				// dialog opens before the download is queued.
				int failedCount = tmporder.Chpaters.Count(c => c.Status == 0);
				int discont = tmporder.Chpaters.Count(c => c.Status == 3);
				int paid = tmporder.Chpaters.Count(c => c.Status == 2);
				if (failedCount > 0)
				{
					if ((discont + paid) > 0)
					{
						this.PromoteNoEnoughBalanceDialog(tmporder, failedCount);
					}
					else
					{
						ShowBuySuccessMsg();
					}
				}
				else if (failedCount == 0)
				{
					PromoteNoBalanceDialog(tmporder.Price);
				}
				WorkSuccess();
				//下单全部成功
				OrderWholeBookFinished orderAllCompleted = new OrderWholeBookFinished(this._viewModel.RpId, this._viewModel.BookId,
				this._viewModel.Chapters.OrginalCollection[index].ChapterId);
				orderAllCompleted.ChapterEXDownloaded = MutliChapterDownLoad;
				orderAllCompleted.Priority = WorkItemPriority.AboveNormal;
				// Only a non-null result whose Succeed is false counts as failure; a null result
				// ends like a success.
				orderAllCompleted.SpecEnded = (s, e) =>
				{
					var result = e.Result as DownloadResult;
					if (result != null && !result.Succeed)
					{
						this.ShowMessage("获取章节信息出错", StringUtils.GetStringByID("SID_Public_Error"));
						RecoverLastState();
					}
					else
					{
						WorkSuccess();
					}
				};
				ThreadPoolUtils.AddToCommon(orderAllCompleted);
			}
			else
			{
				// Both balance-shortage texts prompt for a top-up and, on confirmation, order the
				// whole book again. Any other text is shown as is.
				if (string.IsNullOrEmpty(orderResult.FailedInfo))
				{
					ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
					RecoverLastState();
					return;
				}
				else if (orderResult.FailedInfo.Equals(StringUtils.GetStringByID("SID_ORDER_NOT_ENOUGH_FOR_WHOLE")))
				{
					bool ret = PromoteNoBalanceDialog(order);
					if (ret)
					{
						OrderWholeBook(index, order);
					}
					else
					{
						RecoverLastState();
					}
				}
				else if (orderResult.FailedInfo.Equals(StringUtils.GetStringByID("SID_Order_PoorForAnyChapter")))
				{
					bool ret2 = this.PromoteNoBalanceDialog(order);
					if (ret2)
					{
						this.OrderWholeBook(index, order);
					}
					else
					{
						RecoverLastState();
					}
				}
				else
				{
					ShowMessage(orderResult.FailedInfo, StringUtils.GetStringByID("SID_Public_Tip"));
					RecoverLastState();
				}
			}
		}

		/// <summary>
		/// 使用Dialog显示消息
		/// </summary>
		/// <param name="msg">消息内容</param>
		private void ShowMessage(string msg, string title = "")
		{
			// Queued with BeginInvoke, so it returns at once. Calls such as RecoverLastState that
			// follow it run before the user has closed the message.
			Dispatcher.BeginInvoke(new Action(delegate()
			{
				CommonMessageDialog dialog = new CommonMessageDialog { Owner = Application.Current.MainWindow };
				dialog.SetMessageContent(msg, title);
				dialog.ShowWindowAnimation(true, false);

			}));
		}

		/// <summary>
		/// 提醒用户确认窗口，用户自选时会用到
		/// </summary>
		/// <param name="buyQuantity"></param>
		/// <param name="price"></param>
		private bool PromoteConfirmDialog(int buyQuantity, double price)
		{
			// Blocks until the dialog closes and returns the user's choice. The text states the
			// chapter count and point cost.
			bool result = false;
			UIDispatcher.Invoke_Syn(delegate()
			{
				BuyConfirmDialog dialog = new BuyConfirmDialog();
				dialog.SetContent(string.Format("您将购买{0}章，需花费{1}点（购买时优先扣礼券）", buyQuantity, price));
				dialog.Owner = Application.Current.MainWindow;
				result = dialog.ShowWindowAnimation(true, false);
			});
			return result;
		}

		/// <summary>
		/// 提醒用户余额不足的窗口
		/// </summary>
		/// <param name="orderInfo"></param>
		/// <returns></returns>
		private bool PromoteNoBalanceDialog(Order orderInfo)
		{
			// Prompts with the order's total price.
			return this.PromoteNoBalanceDialog(orderInfo.Price);
		}

		private bool PromoteNoBalanceDialog(double totalPrice)
		{
			bool ret = false;
			// Runs synchronously on the UI thread, so a pool-thread caller waits for the user's
			// answer; the answer is captured in ret.
			UIDispatcher.Invoke_Syn(delegate()
			{
				NoBalanceDialog dialog = new NoBalanceDialog();
				dialog.SetContent(totalPrice, ApiPoolData.Instance.Balance);
				dialog.Owner = Application.Current.MainWindow;
				ret = dialog.ShowWindowAnimation(true, false);
			});
			return ret;
		}

		private void PromoteNoEnoughBalanceDialog(Order orderInfo, int succedNum)
		{
			// Shows the amount paid and the number of chapters bought. The dialog's result is
			// ignored.
			UIDispatcher.Invoke_Syn(delegate()
			{
				NoEnoughBalanceDialog dialog = new NoEnoughBalanceDialog();
				dialog.SetContent(orderInfo.PaidPrice, succedNum);
				dialog.Owner = Application.Current.MainWindow;
				dialog.ShowWindowAnimation(true, false);
			});
		}
		#region 恢复章节列表以及书籍状态信息

		/// <summary>
		/// 恢复上一次的Capture，也就是恢复状态
		/// </summary>
		private void RecoverLastState()
		{
			// Synchronous counterpart of WorkSuccess. It also moves the catalog selection back to
			// _lastChapterIndex, the last chapter that opened, so a failed click does not leave a
			// different row selected.
			this.Dispatcher.Invoke(new Action(() =>
			{
				ShowLoadingMask(false);
				UIMaster.GetUIMaster().ShowOverlayer(false, false);
				this.isbuyDialogPopout = false;
				this.ShowWaitingDialog(false);
				this.ShowAutoBuying(false);
				// This inner Invoke targets the same dispatcher it is already running on, so it
				// runs inline.
				CatalogList.Dispatcher.Invoke(new Action(delegate()
				{
					if (this.CatalogList == null || this.CatalogList.SelectedIndex == _lastChapterIndex)
					{
						return;
					}
					this.CatalogList.SelectedIndex = _lastChapterIndex;
				}));
			}));
		}
		#endregion

		#region 对话框调用
		/// <summary>
		/// 提醒用户不够整本购买的价格，并询问是否可以打开购买窗口
		/// 如果是整本购买窗口，返回之前整本的价格
		/// </summary>
		/// <param name="price">整本总价格</param>
		private bool PromoteWholeBookDialog(double price)
		{
			// Opens the purchase dialog in whole-book mode ("0011") with the given price and
			// returns whether the user confirmed.
			bool ret = false;
			UIDispatcher.Invoke_Syn(delegate()
			{
				BuyDialog dialog = new BuyDialog(this._viewModel.RpId, this._viewModel.BookId, this._viewModel.CurrentBook.IsAutoBuy);
				dialog.SetContent(price, "0011", 0, null);
				dialog.Owner = Application.Current.MainWindow;
				dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				ret = dialog.ShowWindowAnimation(true, false);
			});
			return ret;
		}

		/// <summary>
		/// 下载章节 
		/// </summary>
		/// <param name="index"></param>
		private void DownloadChapter(int index)
		{
			// Looks the chapter up again by RpId, BookId and ChapterId. Completion goes to
			// ChapterDownLoaded, which reopens ExpectedIndex when the expected chapter arrives.
			var chapter = DBService.FetchChapterByBizPK(_viewModel.RpId, _viewModel.BookId,
				this._viewModel.Chapters.OrginalCollection[index].ChapterId);
			var downLoad = new DownloadChaptersEx(chapter, _viewModel.CurrentBook.BookFormat);
			downLoad.ChapterDownloadEnded += new WorkEventHandler(ChapterDownLoaded);
			downLoad.Priority = WorkItemPriority.AboveNormal;
			ThreadPoolUtils.AddToCommon(downLoad);
		}

		/// <summary>
		/// 显示正在等待对话框
		/// </summary>
		private void ShowWaitingDialog(bool show, string msg = "")
		{
			// Asynchronous, so it can be called from any thread. The null check covers calls made
			// when the control is not available. The message is set even when hiding.
			UIDispatcher.Invoke_Asyn(delegate()
			{
				if (this.Part_WaitingDialog == null)
				{
					return;
				}
				this.Part_WaitingDialog.SetContent(msg);
				if (show)
				{
					this.Part_WaitingDialog.Show();
				}
				else
				{
					this.Part_WaitingDialog.Hide();
				}
			});
		}

		/// <summary>
		/// The success toast is shown with the text "purchase succeeded" and a duration argument of
		/// 1000.
		/// </summary>
		private void ShowBuySuccessMsg(bool show = true)
		{
			UIDispatcher.Invoke_Asyn(delegate()
			{
				if (this.Part_BuySuccessDialog == null)
				{
					return;
				}
				this.Part_BuySuccessDialog.Show("购买成功",1000);
			});
		}

		private void ShowLoadingMask(bool show)
		{
			UIDispatcher.Invoke_Asyn(delegate()
			{
				if (this.Part_LoadingDialog == null)
				{
					return;
				}
				// The loading text is always the same "opening" string, whatever the reason for
				// the wait.
				this.Part_LoadingDialog.SetContent(StringUtils.GetStringByID("SID_Reader_Opening"));
				if (show)
				{
					this.Part_LoadingDialog.Show();
				}
				else
				{
					this.Part_LoadingDialog.Hide();
				}
			});
		}
		/// <summary>
		/// Toggles the auto-buy indicator that NewOrderMultiChapterEnded shows and hides.
		/// </summary>
		private void ShowAutoBuying(bool show, double price = 0.0)
		{
			UIDispatcher.Invoke_Asyn(delegate()
			{
				if (this.Part_AutoBuyDialog == null)
				{
					return;
				}
				if (show)
				{
					this.Part_AutoBuyDialog.Show();
				}
				else
				{
					this.Part_AutoBuyDialog.Hide();
				}
			});
		}
		#endregion

		/// <summary>
		/// 章节下完之后，服务器自动会下传当前章节相邻前后章节，当有进行中的订单时候，也会自动下传进行中的VIP章节
		/// 在本程序中监听WorkItem的End时间，对进行中的章节进行批量更新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void MutliChapterDownLoad(object sender, WorkEventArgs args)
		{
			// Runs for each chapter a batch delivers. Failures are ignored, each chapter that
			// arrives is marked downloaded, and only the expected chapter reopens ExpectedIndex.
			// ExpectChapterId is cleared first, so a second copy of the same chapter does not
			// reopen it.
			if (args.Result == null)
			{
				return;
			}
			var downresult = args.Result as ChapterDownloadResult;
			if (downresult == null || !downresult.IsSuccess)
			{
				return;
			}
			var row = _viewModel.Chapters.OrginalCollection.SingleOrDefault(c => c.ChapterId == downresult.ChapterID);
			if (row == null)
			{
				return;
			}
			row.IsDownLoaded = true;
			if (downresult.ChapterID != this._viewModel.ExpectChapterId)
			{
				return;
			}
			this._viewModel.ExpectChapterId = 0;
			this.GotoChapter(this._viewModel.ExpectedIndex);
		}

		/// <summary>
		/// Completion handler for single-chapter downloads. Unlike MutliChapterDownLoad, it reports
		/// failures and calls WorkSuccess before looking up the chapter.
		/// </summary>
		private void ChapterDownLoaded(object sender, WorkEventArgs args)
		{
			if (args.Result == null)
			{
				ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
				RecoverLastState();
				return;
			}
			var downresult = args.Result as ChapterDownloadResult;
			if (downresult == null || !downresult.IsSuccess)
			{
				ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Tip"));
				RecoverLastState();
				return;
			}
			WorkSuccess();
			var row = _viewModel.Chapters.OrginalCollection.SingleOrDefault(c => c.ChapterId == downresult.ChapterID);
			if (row == null)
			{
				return;
			}
			row.IsDownLoaded = true;
			if (downresult.ChapterID != this._viewModel.ExpectChapterId)
			{
				return;
			}
			this._viewModel.ExpectChapterId = 0;
			this.GotoChapter(this._viewModel.ExpectedIndex);
		}

		/// <summary>
		/// Stores the reading position before the layout changes and scrolls back to it afterwards.
		/// Full screen hides the catalog column and title bar. Escape and F11 call this handler
		/// with null arguments.
		/// </summary>
		private void BtnEnterFullScreen_Click(object sender, RoutedEventArgs e)
		{
			this.GetReadPosition();
			if (this.isFullScreen)
			{
				this.PART_set_fullScreenButton.Visibility = Visibility.Visible;
				this.PART_set_exitFullScreenButton.Visibility = Visibility.Collapsed;
				this.RootFirstColumnDefinition.Width = this._catalogDefWidth;
				this.PART_TitleBar.Visibility = Visibility.Visible;
				UIMaster.GetUIMaster().QuitFullScreen(false);
			}
			else
			{
				this.PART_set_fullScreenButton.Visibility = Visibility.Collapsed;
				this.PART_set_exitFullScreenButton.Visibility = Visibility.Visible;
				this.RootFirstColumnDefinition.Width = new GridLength(0);
				this.PART_TitleBar.Visibility = Visibility.Collapsed;
				UIMaster.GetUIMaster().EnterFullScreen(false);
			}
			this.isFullScreen = !this.isFullScreen;
			this.SetReadPosition();
		}

		/// <summary>
		/// After a successful load the editor is scrolled to the end, laid out again each time,
		/// until IsBotton reports the bottom, so reading continues from the previous chapter's last
		/// page.
		/// </summary>
		private void GotoPreviousChapter()
		{
			if (this._viewModel.CurrentChapterIndex == 0)
			{
				return;
			}
			if (!this.GotoChapter(this._viewModel.CurrentChapterIndex - 1, true))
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
		/// Does nothing on the last chapter.
		/// </summary>
		private void GotoNextChapter()
		{
			if (_viewModel.CurrentChapterIndex < (_viewModel.Chapters.OrginalCollection.Count - 1))
			{
				this.GotoChapter(this._viewModel.CurrentChapterIndex + 1, true);
			}
		}

		/// <summary>
		/// Registered with handledEventsToo and marked handled, so the editor's own wheel scroll
		/// never runs. Only deltas beyond ±100 move a line: a standard notch of 120 moves one line,
		/// and smaller steps are ignored.
		/// </summary>
		private void Document_MouseWheel(object sender, RoutedEventArgs e)
		{
			MouseWheelEventArgs me = (MouseWheelEventArgs)e;
			e.Handled = true;
			double i = me.Delta;
			if (i > 100)
			{
				TurnPrevLine();
			}
			else if (i < -100)
			{
				TurnNextLine();
			}
			this.OnScrollContent();
		}

		/// <summary>
		/// Throttles chapter changes to one per DefWaitTime1 ms. Example: accepted at 5000 ms, a
		/// call at 5600 gives false, one at 6100 gives true. Refused calls do not move the
		/// timestamp.
		/// </summary>
		public bool IsCanTurningPage()
		{
			var nowTime = new TimeSpan(DateTime.Now.Ticks);
			double nowMilliSceconds = nowTime.TotalMilliseconds;
			if ((nowMilliSceconds - this.WaitingTime) < DefWaitTime1)
			{
				return false;
			}
			this.WaitingTime = nowMilliSceconds;
			return true;
		}

		/// <summary>
		/// At the top, a throttled move to the previous chapter; otherwise one page up, with the
		/// fade storyboards started around it when the fade style is chosen.
		/// </summary>
		private void TurnPrevPage()
		{
			if (this.PART_Editor.IsTop())
			{
				if (!this.IsCanTurningPage())
				{
					return;
				}
				this.GotoPreviousChapter();
				return;
			}
			switch (this.readTheme.TurnPageStyle)
			{
				case TurnPageStyleEnum.NoStyle:
				default:
					this.PART_Editor.PageUp();
					break;
				case TurnPageStyleEnum.FadeStyle:
					// Both storyboards start in the same call and the page moves between them;
					// nothing waits for either to finish.
					this.FadeOutAnimation.Begin();
					this.PART_Editor.PageUp();
					this.FadeInAnimation.Begin();
					break;
			}
		}

		private void TurnNextPage()
		{
			if (this.PART_Editor.IsBotton())
			{
				if (!this.IsCanTurningPage())
				{
					return;
				}
				this.GotoNextChapter();
				return;
			}
			switch (this.readTheme.TurnPageStyle)
			{
				case TurnPageStyleEnum.NoStyle:
				default:
					this.PART_Editor.PageDown();
					break;
				case TurnPageStyleEnum.FadeStyle:
					this.FadeOutAnimation.Begin();
					this.PART_Editor.PageDown();
					this.FadeInAnimation.Begin();
					break;
			}
		}
		#region Page Operation for Controller

		/// <summary>
		/// At the bottom, no next chapter is opened. The throttle call only stamps the time when
		/// allowed, so a page turn within one second after that is refused.
		/// </summary>
		private void TurnNextLine()
		{
			if (this.PART_Editor.IsBotton())
			{
				this.IsCanTurningPage();
				return;
			}
			this.PART_Editor.LineDown();
		}

		private void TurnPrevLine()
		{
			if (this.PART_Editor.IsTop())
			{
				if (!this.IsCanTurningPage())
				{
					return;
				}
				this.GotoPreviousChapter();
				return;
			}
			this.PART_Editor.LineUp();
		}
		/// <summary>
		/// Paging keys pause auto-scroll around the page turn and restart it afterwards, so the
		/// timer does not scroll during the move. Enter toggles auto-scroll only when the option is
		/// on. F11 is not marked handled.
		/// </summary>
		public override void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Escape:
					if (this.isFullScreen)
					{
						this.BtnEnterFullScreen_Click(null, null);
					}
					else
					{
						//checkUpdates 更新已经改成单线程，在此处检查书籍的是否完成下载或者阅读是否有更新，用于更新shelfpage
						//主要的目的是将DownloadState对应的状态提示进度传颂shelfpage
						CheckUpdates checkUpdates = new CheckUpdates(ApiPoolData.Instance.SDID);
						// Before returning to the shelf, the update check is queued, and its
						// result is passed to StateManager for the shelf page.
						checkUpdates.Ended += (s, a) =>
						{
							if (a.Status == WorkStatus.Succeed && a.Result != null)
							{
								IList<ZalnoVel.BizModel.Entity.Book> list = a.Result as List<ZalnoVel.BizModel.Entity.Book>;
								StateManager.Instance.OnCheckUpdateEnded(this, list, checkUpdates.SDID);
							}
						};

						ThreadPoolUtils.AddToCommon(checkUpdates);

						UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, null);
					}
					break;
				case Key.Prior:
				case Key.Left:
				case Key.A:
				case Key.W:
					{
						var auto = this.IsScrollSreen;
						if (auto)
						{
							this.SetAutoScroll(false);
						}
						this.TurnPrevPage();
						if (auto)
						{
							this.SetAutoScroll(true);
						}
						e.Handled = true;
						break;
					}
				case Key.Return:
					if (readTheme.IsScrollScreenOpened)
					{
						SetAutoScroll(!IsScrollSreen);
					}
					e.Handled = true;
					break;
				case Key.Right:
				case Key.Space:
				case Key.Next:
				case Key.D:
				case Key.S:
					{
						var auto = this.IsScrollSreen;
						if (auto)
						{
							this.SetAutoScroll(false);
						}
						this.TurnNextPage();
						if (auto)
						{
							this.SetAutoScroll(true);
						}
						e.Handled = true;
						break;
					}
				case Key.Up:
					this.TurnPrevLine();
					e.Handled = true;
					break;
				case Key.Down:
					this.TurnNextLine();
					e.Handled = true;
					break;
				case Key.F11:
					BtnEnterFullScreen_Click(null, null);
					break;
				default:
					break;
			}
		}
		#endregion

		/// <summary>
		/// 计算并显示阅读进度信息
		/// </summary>
		private void CalculateReadProgress()
		{
			// Group-title rows are subtracted so counts refer to real chapters. Example: index 12
			// with 2 titles before it is chapter 11, and with ItemCount 11 it is the last one. The
			// toast shows there only at the bottom of a book whose billing type is not "0011" and
			// whose Status is not 0.
			if (_viewModel == null || _viewModel.Chapters == null || _viewModel.CurrentBook == null)
			{
				return;
			}
			var tempGroupCountBeforeIndex = _viewModel.Chapters.GetGruopCountBeforeIndex(_viewModel.CurrentChapterIndex);
			var atBottomOfUpdatableBook = (this.PART_Editor.IsBotton() && (_viewModel.CurrentBook.BillingType != "0011" && _viewModel.CurrentBook.Status != 0));
			var isLastChapter = _viewModel.CurrentChapterIndex >= 0 && _viewModel.CurrentChapterIndex + 1 - tempGroupCountBeforeIndex == _viewModel.Chapters.ItemCount;
			UIDispatcher.Invoke_Asyn(delegate()
			{
				// Progress is written as two-decimal percent, and ReadPercent stores it truncated
				// to an int.
				double progressChapter = this.SetTotalReadPor(_viewModel.CurrentChapterIndex - tempGroupCountBeforeIndex, _viewModel.Chapters.ItemCount);
				if (!double.IsNaN(progressChapter))
				{
					if (progressChapter < 0)
					{
						progressChapter = 0;
					}
					if (progressChapter > 100)
					{
						progressChapter = 100;
					}
					_viewModel.CurrentBook.ReadPercent = (int)progressChapter;
					this.TextTotalProcess.Text = string.Format("({0:0.00}%)", progressChapter);
					// The chapter counter reads "n/total" with the chapter unit, using the same
					// title-adjusted number.
					this.TxtChapterProgress.Text = string.Format("{0}章/{1}章", _viewModel.CurrentChapterIndex + 1 - tempGroupCountBeforeIndex, _viewModel.Chapters.ItemCount);
				}
				if (isLastChapter)
				{
					if (atBottomOfUpdatableBook)
					{
						this.PartMyToastGrid.Visibility = Visibility.Visible;
					}
					else
					{
						this.PartMyToastGrid.Visibility = Visibility.Collapsed;
					}
				}
			});
		}

		/// <summary>
		/// CatalogList内部各项控件响应的处理逻辑.
		/// </summary>
		private void ListView_CatalogList_Left_Click(object sender, MouseButtonEventArgs e)
		{
			// A group title toggles its group open or closed. A chapter row shows the overlay and
			// mask, then opens on a pool thread. The index is looked up in OrginalCollection,
			// because the list shows NormalCollection, whose positions differ.
			ChapterData chapter = GetElemFromPoint(sender as ItemsControl, e.GetPosition(sender as ItemsControl)) as ChapterData;
			if (chapter == null)
			{
				return;
			}
			//判断是组名还是章节
			if (chapter.IsGroupTitle)
			{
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
			else
			{
				UIMaster.GetUIMaster().ShowOverlayer(true, false);
				ShowLoadingMask(true);
				BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
				{
					int indx = _viewModel.Chapters.OrginalCollection.IndexOf(chapter);
					this.GotoChapter(indx, true);
					UIDispatcher.Invoke_Asyn(this.OnScrollContent);
				}));
			}
		}

		/// <summary>
		/// 当主题发生变化时候，暂时记录阅读信息
		/// </summary>
		private void SetReadPosition()
		{
			// _readPosition is static, so a position saved on one page instance can be restored on
			// another. With nothing saved, nothing scrolls.
			if (_readPosition != null)
			{
				this.PART_Editor.ScrollTo(_readPosition.Value.Line, _readPosition.Value.Column);
			}
		}

		private void GetReadPosition()
		{
			// Saves the first visible position, or null when no text is at the top-left point.
			_readPosition = this.PART_Editor.GetPositionFromPoint(new Point(0, 1));
		}

		/// <summary>
		/// 阅读界面右侧设置控件响应方法.
		/// </summary>
		private void PART_set_readButton_Click(object sender, RoutedEventArgs e)
		{
			// Opening or closing the panel saves the position for later font changes and stops the
			// promotion timer.
			if (this.ReadSettingGrid.Visibility == Visibility.Visible)
			{
				this.ReadSettingGrid.Visibility = Visibility.Collapsed;
			}
			else
			{
				this.ReadSettingGrid.Visibility = Visibility.Visible;
			}
			this.GetReadPosition();
			this.StopTimer(this.popTimer);
		}

		private void PART_set_buyButton_Click(object sender, RoutedEventArgs e)
		{
			// Only Anonymous and MELROREN logins can start a purchase; the waiting dialog appears
			// only when BuyChapterFromBuyButton has queued asynchronous work.
			if (isbuyDialogPopout)
			{
				return;
			}
			switch (GlobalData.LoginMethed)
			{
				case LOGIN_METHED.ANONYMOUS:
				case LOGIN_METHED.MELROREN:
					if (this.BuyChapterFromBuyButton(this._viewModel.CurrentChapterIndex))
					{
						this.ShowWaitingDialog(true, StringUtils.GetStringByID("SID_Buy_Wait"));
					}
					break;
				case LOGIN_METHED.FREE:
					ShowMessage(StringUtils.GetStringByID("SID_NET_UNCONNECTED"), StringUtils.GetStringByID("SID_Public_Error"));
					RecoverLastState();
					break;
				default:
					ShowMessage(StringUtils.GetStringByID("SID_USER_UNLOGIN"), StringUtils.GetStringByID("SID_Public_Error"));
					RecoverLastState();
					break;
			}
			this.StopTimer(this.popTimer);
		}

		/// <summary>
		/// 弹出运营推广，阅读界面中使用到
		/// </summary>
		private void popTimer_Elapsed(object sender, EventArgs e)
		{
			// Raised on a pool thread. It stops its own timer on the first tick, and if
			// auto-scroll is running it restarts the scroll timer with the current speed.
			this.StopTimer(this.popTimer);
			if (this.IsScrollSreen)
			{
				this.ReloadAutoScrollSpeed();
			}
		}

		#region Timer处理
		/// <summary>
		/// 启动互动推广Timer
		/// </summary>
		/// <param name="t"></param>
		private void StartTimer(Timer t)
		{
			// Enabled = true starts the timer; AutoReset = true keeps it firing until StopTimer.
			t.Enabled = true;
			t.AutoReset = true;
		}

		private void StopTimer(Timer t)
		{
			t.Stop();
		}

		/// <summary>
		/// 初始化自动滚屏timer
		/// </summary>
		public void InitscrollTimer()
		{
			// The constructor already creates the timer, so this only rebuilds it if it has been
			// set to null.
			if (this.scrollTimer != null)
			{
				return;
			}
			this.scrollTimer = new Timer(100);
			this.scrollTimer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);
		}

		/// <summary>
		/// Elapsed runs on a pool thread. Switching off ends the timer before marshalling to the
		/// dispatcher. Reaching the bottom is checked on the dispatcher, because that check reads
		/// the editor.
		/// </summary>
		private void timer_Elapsed(object s, ElapsedEventArgs e)
		{
			if (!this.IsScrollSreen)
			{
				this.StopTimer(this.scrollTimer);
				// IsScrollSreen is already false here; the assignment makes both exits end in the
				// same state.
				this.IsScrollSreen = false;
				return;
			}
			this.Dispatcher.Invoke(new Action(delegate
			{
				if (this.PART_Editor.IsBotton())
				{
					this.StopTimer(this.scrollTimer);
					this.IsScrollSreen = false;
					return;
				}
				// Moves one device-independent unit per tick. Speed 20 gives a 100 ms interval,
				// about 10 units per second.
				this.PART_Editor.ScrollToVerticalOffset(this.PART_Editor.VerticalOffset + 1);
				// Progress is refreshed every tick, because scrolling the offset this way does not
				// pass through the wheel or key handlers.
				this.CalculateReadProgress();
			}));
		}

		/// <summary>
		/// Double-click toggles auto-scroll, only when the option is enabled in settings.
		/// </summary>
		public void MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (!readTheme.IsScrollScreenOpened)
			{
				return;
			}
			this.SetAutoScroll(!this.IsScrollSreen);
		}

		/// <summary>
		/// 设置自动翻页是否被打开
		/// </summary>
		/// <param name="isScroll"></param>
		private void SetAutoScroll(bool isScroll)
		{
			// The flag is set before the timer starts, so the first Elapsed sees it. Example:
			// speed 70 gives a 50 ms interval. System.Timers.Timer rejects an interval of zero or
			// less, so ScrollScreenSpeed must stay below 120.
			this.IsScrollSreen = isScroll;
			this.InitscrollTimer();
			this.scrollTimer.Interval = 120 - this.readTheme.ScrollScreenSpeed;
			if (isScroll)
			{
				this.StartTimer(this.scrollTimer);
			}
			else
			{
				this.StopTimer(this.scrollTimer);
			}
		}

		/// <summary>
		/// 重新读取选中项的椒 在双击和设置菜单中自动翻页值发生变化时需要改变
		/// </summary>
		private void ReloadAutoScrollSpeed()
		{
			// Does nothing when auto-scroll is off. Otherwise it restarts the timer, so the new
			// interval takes effect.
			if (!this.IsScrollSreen)
			{
				return;
			}
			this.StopTimer(this.scrollTimer);
			this.SetAutoScroll(true);
		}

		#endregion

		/// <summary>
		/// The clicked bookmark is resolved from the hit point, not from the selection.
		/// </summary>
		private void ListView_BookmartList_Left_Click(object sender, MouseButtonEventArgs e)
		{
			//Item的玫完全由Binding控制，在单击处就可以
			Bookmark mark = this.GetElemFromPoint(sender as ItemsControl, e.GetPosition(sender as ItemsControl)) as Bookmark;
			if (mark == null)
			{
				return;
			}
			OpenBookmark(mark);
		}

		/// <summary>
		/// A bookmark whose chapter is no longer in the catalog causes every bookmark in that
		/// chapter to be deleted. GotoChapter also returns true when the chapter is already open,
		/// so such marks still scroll.
		/// </summary>
		private void OpenBookmark(Bookmark mark)
		{
			this.SetAutoScroll(false);

			ChapterData pchapiter = _viewModel.Chapters.OrginalCollection.FirstOrDefault(c => c.ChapterId == mark.ChapterId);
			if (pchapiter == null)
			{
				DeleteOneChapterMark(mark);
				return;
			}

			int index = _viewModel.Chapters.OrginalCollection.IndexOf(pchapiter);
			if (this.GotoChapter(index, true))
			{
				this.PART_Editor.UpdateLayout();
				if (mark.DocumentOffset <= 0 && mark.LineNum <= 0 && mark.CountNum <= 0)
				{
					// Bookmarks that have no stored position keep only a fraction of the text.
					// Example: 0.25 of 4000 characters gives offset 1000. The computed position is
					// stored on the mark, and the view scrolls to it.
					int offset = (int)(mark.Offset * this.PART_Editor.Text.Count());
					TextViewPosition point = this.PART_Editor.GetPositionFromDocumentOffset(offset);
					mark.LineNum = point.Line * 2 - 1;
					mark.CountNum = point.Column;
					mark.DocumentOffset = offset;
					this.PART_Editor.ScrollTo(point.Line, point.Column);
				}
				else
				{
					this.PART_Editor.ScrollTo(mark.LineNum, mark.CountNum);
				}
			}
			this.OnScrollContent();
		}

		/// <summary>
		/// The null check covers Checked being raised while the XAML is still loading, before both
		/// lists exist.
		/// </summary>
		private void RBtnCatalog_Checked(object sender, RoutedEventArgs e)
		{
			if (this.BookmartList == null || this.CatalogList == null)
			{
				return;
			}
			this.BookmartList.Visibility = Visibility.Collapsed;
			this.CatalogList.Visibility = Visibility.Visible;
			// The "no bookmarks" image shows only when the bookmark list is visible and empty; the
			// same expression is repeated wherever bookmarks or tabs change.
			this.PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
		}

		private void RbtnBookmark_Checked(object sender, RoutedEventArgs e)
		{
			if (this.BookmartList == null || this.CatalogList == null)
			{
				return;
			}
			this.BookmartList.Visibility = Visibility.Visible;
			this.CatalogList.Visibility = Visibility.Collapsed;
			this.PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
		}
		/// <summary>
		/// ShowBookmark is set by OnScrollContent when a mark is on screen, so the same click
		/// removes the marks in view or adds one at the top of the view.
		/// </summary>
		private void ImgAddmark_Clicked(object sender, MouseButtonEventArgs e)
		{
			if (_viewModel.ShowBookmark)
			{
				//取消书签
				_viewModel.ShowBookmark = false;
				RemoveBookmark();
			}
			else
			{
				//弹出书签动画
				_viewModel.ShowBookmark = true;
				var addMarkSlide = (this.Resources["AddMarkSlidedown"] as Storyboard);
				if (addMarkSlide != null) addMarkSlide.Begin();
				//添加书签
				AddBookmark();
			}
			PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// The offset of the first visible character, or 0 when there is no editor.
		/// </summary>
		public int GetStarOffset()
		{
			if (this.PART_Editor != null)
			{
				return this.PART_Editor.GetStarOffset(0);
			}
			return 0;
		}

		public int GetEndOffset()
		{
			if (this.PART_Editor != null)
			{
				return this.PART_Editor.GetEndOffset();
			}
			return 0;
		}

		/// <summary>
		/// Combines whole chapters read with the fraction of the current chapter. Example: pro 4, a
		/// fraction of 0.5 and tot 10 give 45. A total of 0 gives 100, and NaN or infinite results
		/// become 100 before clamping to 0..100.
		/// </summary>
		public double SetTotalReadPor(int pro, int tot)
		{
			if (tot == 0)
			{
				return 100;
			}
			double chapterFraction = this.PART_Editor.GetChapterPercentage(50);
			var ret = ((chapterFraction + pro) * 100 / tot);
			if (double.IsNaN(ret) || double.IsInfinity(ret))
			{
				ret = 100;
			}
			if (ret < 0)
				ret = 0;
			if (ret > 100)
				ret = 100;
			return ret;
		}

		private void DeleteOneChapterMark(Bookmark delMark)
		{
			// Marks are collected first and removed afterwards, because removing from a collection
			// while enumerating it throws.
			var markToRemoveList = new List<Bookmark>();
			foreach (Bookmark mark in _viewModel.Bookmarks)
			{
				if (mark.RpId == delMark.RpId
					&& mark.BookId == delMark.BookId
					&& mark.ChapterId == delMark.ChapterId)
				{
					markToRemoveList.Add(mark);
				}
			}
			DBService.DeleteBookmarks(markToRemoveList);
			foreach (Bookmark m in markToRemoveList)
			{
				_viewModel.Bookmarks.Remove(m);
				_viewModel.BookmarksInCurrentChapter.Remove(m);
			}
			delMark = null;
			OnScrollContent();
			PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Removes every mark in the current chapter whose offset lies within the visible range,
		/// both ends included. Marks that keep only a fraction have their offset worked out from
		/// the text length.
		/// </summary>
		private void RemoveBookmark()
		{
			int startOffset = this.GetStarOffset();
			int endOffset = this.GetEndOffset();
			//加入对跨章节删除
			var markToRemoveList = new List<Bookmark>();
			foreach (Bookmark mark in _viewModel.BookmarksInCurrentChapter)
			{
				if (mark.DocumentOffset == 0 && mark.LineNum == 0 && mark.CountNum == 0)
				{
					int offset = (int)(mark.Offset * this.PART_Editor.Text.Count());
					if (offset >= startOffset && offset <= endOffset)
					{
						markToRemoveList.Add(mark);
					}
				}
				else
				{
					if (mark.DocumentOffset >= startOffset && mark.DocumentOffset <= endOffset)
					{
						markToRemoveList.Add(mark);
					}
				}
			}
			DBService.DeleteBookmarks(markToRemoveList);
			foreach (Bookmark m in markToRemoveList)
			{
				_viewModel.Bookmarks.Remove(m);
				_viewModel.BookmarksInCurrentChapter.Remove(m);
			}
			this._viewModel.ShowBookmark = false;
		}


		/// <summary>
		/// Does nothing unless a chapter and both bookmark lists exist. The mark stores the start
		/// offset, its line and column, a text excerpt and the serialized theme. The database
		/// returns the Id before the mark is added to both lists.
		/// </summary>
		private void AddBookmark()
		{
			if (_viewModel == null || _viewModel.CurrentChapter == null || _viewModel.Bookmarks == null || _viewModel.BookmarksInCurrentChapter == null)
				return;

			var startOffset = GetStarOffset();
			var point = PART_Editor.GetPositionFromDocumentOffset(startOffset);
			string highlighted;
			// More than 69 characters remaining means at least 70 are left, so the 70-character
			// Substring stays in range; longer text gets an ellipsis appended.
			if (this.PART_Editor.Document.Text.Length - startOffset > 69)
				highlighted = this.PART_Editor.Document.Text.Substring(startOffset, 70) + "……";
			else
				highlighted = this.PART_Editor.Document.Text.Substring(startOffset);
			// ASCII spaces are dropped, line breaks become single spaces, and runs of two or more
			// full-width or ASCII spaces collapse to one space.
			highlighted = highlighted.Replace(" ", "");
			highlighted = highlighted.Replace("\r\n", " ").Replace("\n", " ");
			highlighted = Regex.Replace(highlighted.Trim(), "　{2,}", " ");
			highlighted = Regex.Replace(highlighted.Trim(), " {2,}", " ");
			Bookmark bk = new Bookmark
			{
				AddTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
				BookId = _viewModel.BookId,
				ChapterId = _viewModel.CurrentChapter.ChapterId,
				ChapterName = _viewModel.CurrentChapter.ChapterName,
				Excerpt = highlighted,
				DocumentOffset = startOffset,
				LineNum = point.Line,
				CountNum = point.Column,
				RpId = _viewModel.RpId,
				SDID = ApiPoolData.Instance.SDID
			};
			bk.Id = DBService.AddBookmark(ApiPoolData.Instance.SDID,
				_viewModel.RpId, _viewModel.BookId, _viewModel.CurrentChapter.ChapterId,
				highlighted, _viewModel.CurrentChapter.ChapterName, startOffset, readTheme.SerializeTheme(), point.Line, point.Column);
			// SaveTheme returns the bookmark that goes into the lists, so its result replaces bk.
			bk = bk.SaveTheme(readTheme);
			this._viewModel.Bookmarks.Add(bk);
			this._viewModel.BookmarksInCurrentChapter.Add(bk);
		}

		/// <summary>
		/// A right-click on a bookmark remembers it and opens the context menu; clicks elsewhere in
		/// the list are left to the list.
		/// </summary>
		private void BookmarkList_PreviewMouseRightBtnDown(object sender, MouseButtonEventArgs e)
		{
			Bookmark b = this.GetElemFromPoint(sender as ItemsControl
					, e.GetPosition(sender as ItemsControl)) as Bookmark;
			if (b == null) return;
			e.Handled = true;
			Console.WriteLine("弹出右键菜单Hook");
			this.currentRightSelectedBookmark = b;
			BookmarkContextMenu.IsOpen = true;
		}

		/// <summary>
		/// Clicks inside the menu border pass through to its buttons. Other clicks are swallowed: a
		/// left click on a bookmark closes the menu, another button retargets it to that bookmark,
		/// and a click off any bookmark leaves it open.
		/// </summary>
		private void BookmarkCtxMenuPrevMouseDown(object sender, MouseButtonEventArgs e)
		{
			Point ctxRelativePoint = e.GetPosition(BookmarkCtxBd);
			Rect ctxRelativeRect = new Rect(new Size(BookmarkCtxBd.ActualWidth, BookmarkCtxBd.ActualHeight));
			if (ctxRelativeRect.Contains(ctxRelativePoint))
			{
				e.Handled = false;
				return;
			}
			else
			{
				e.Handled = true;
			}

			var bookmarkPoint = e.GetPosition(BookmartList);
			Bookmark b = this.GetElemFromPoint(BookmartList, bookmarkPoint) as Bookmark;
			if (b == null) return;

			if (e.LeftButton == MouseButtonState.Pressed)
			{
				BookmarkContextMenu.IsOpen = false;
				currentRightSelectedBookmark = null;
				return;
			}

			this.currentRightSelectedBookmark = b;
			BookmarkContextMenu.IsOpen = true;
		}

		/// <summary>
		/// Walks up the visual tree from the hit element until the ItemContainerGenerator
		/// recognises a container. Reaching the ItemsControl itself, or running out of parents,
		/// gives null. For non-containers, ItemFromContainer returns DependencyProperty.UnsetValue.
		/// </summary>
		private object GetElemFromPoint(ItemsControl itemsControl, Point point)
		{
			var element = itemsControl.InputHitTest(point) as UIElement;
			while (element != null)
			{
				if (element == itemsControl)
					return null;
				var item = itemsControl.ItemContainerGenerator.ItemFromContainer(element);
				if (!item.Equals(System.Windows.DependencyProperty.UnsetValue))
					return item;
				element = (UIElement)VisualTreeHelper.GetParent(element);
			}
			return null;
		}
		/// <summary>
		/// Opens the bookmark chosen by right-click, then closes the menu either way.
		/// </summary>
		private void BtnCtxOpenClicked(object sender, RoutedEventArgs e)
		{
			if (this.currentRightSelectedBookmark != null)
			{
				this.OpenBookmark(this.currentRightSelectedBookmark);
			}
			BookmarkContextMenu.IsOpen = false;
		}
		/// <summary>
		/// Deletes the bookmark from the database and both lists, then refreshes the indicator, so
		/// a mark on screen stops showing.
		/// </summary>
		private void BtnCtxDeleteClicked(object sender, RoutedEventArgs e)
		{
			if (this.currentRightSelectedBookmark != null)
			{
				DBService.DeleteBookmarks(new List<Bookmark> { this.currentRightSelectedBookmark });
				this._viewModel.Bookmarks.Remove(this.currentRightSelectedBookmark);
				this._viewModel.BookmarksInCurrentChapter.Remove(this.currentRightSelectedBookmark);
				this.currentRightSelectedBookmark = null;
				OnScrollContent();
				PartBookMarkListImage.Visibility = BookmartList.Visibility == Visibility.Visible && _viewModel.Bookmarks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
			}
			BookmarkContextMenu.IsOpen = false;
		}

		private void ContentScrollViewer_Loaded(object sender, RoutedEventArgs e)
		{
			if (added)
			{
				return;
			}
			added = true;
		}
		bool added = false;

		/// <summary>
		/// Shares the handling of editor scroll events.
		/// </summary>
		public void OnVerticalOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			OnScrollContent();
		}

		/// <summary>
		/// Stops the timer but leaves IsScrollSreen unchanged, and only when the auto-scroll option
		/// is on.
		/// </summary>
		public void StopScroll()
		{
			if (readTheme.IsScrollScreenOpened)
			{
				StopTimer(scrollTimer);
			}
		}

		/// <summary>
		/// For each mark in the current chapter with no stored offset, the offset is derived from
		/// its fraction or from its line and column. Any mark inside the visible range sets
		/// ShowBookmark. Exceptions, such as those raised before text is loaded, are ignored.
		/// </summary>
		private void OnScrollContent()
		{
			if (_viewModel == null)
			{
				CalculateReadProgress();
				return;
			}
			try
			{
				int endOffSet = this.GetEndOffset();
				int startOffSet = this.GetStarOffset();
				foreach (Bookmark b in _viewModel.BookmarksInCurrentChapter)
				{
					if (b.DocumentOffset == 0)
					{
						if (b.LineNum == 0 && b.CountNum == 0)
						{
							b.DocumentOffset = (int)(b.Offset * PART_Editor.Text.Count());
							var point = this.PART_Editor.GetPositionFromDocumentOffset(b.DocumentOffset);
							b.LineNum = point.Line;
							b.CountNum = point.Column;
						}
						else if (b.LineNum != 0 && b.CountNum != 0)
						{
							b.DocumentOffset = this.PART_Editor.GetDocumentOffset(b.LineNum, b.CountNum);
						}
					}
					if (b.DocumentOffset >= startOffSet && b.DocumentOffset <= endOffSet)
					{
						this._viewModel.ShowBookmark = true;
						this.CalculateReadProgress();
						return;
					}
				}
				this._viewModel.ShowBookmark = false;
				this.CalculateReadProgress();
			}
			catch (Exception)
			{
			}
		}


		/// <summary>
		/// Toggles the catalog column between 0 and its default width of 300; any other width also
		/// returns it to 300.
		/// </summary>
		private void BtnShowCatalog_Clicked(object sender, RoutedEventArgs e)
		{
			this.RootFirstColumnDefinition.Width = this.RootFirstColumnDefinition.Width.Equals(_catalogDefWidth) ? new GridLength(0) : _catalogDefWidth;
		}

		private void ButtonMinimizeClick(object sender, RoutedEventArgs e)
		{
			Application.Current.MainWindow.WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// Does not close the application. Like the back button, it clears the dialogs, queues an
		/// update check for the shelf, and goes to the shelf page.
		/// </summary>
		private void ButtonCloseClick(object sender, RoutedEventArgs e)
		{
			WorkSuccess();
			CheckUpdates checkUpdates = new CheckUpdates(ApiPoolData.Instance.SDID);
			checkUpdates.Ended += (s, a) =>
			{
				if (a.Status == WorkStatus.Succeed && a.Result != null)
				{
					IList<ZalnoVel.BizModel.Entity.Book> list = a.Result as List<ZalnoVel.BizModel.Entity.Book>;
					StateManager.Instance.OnCheckUpdateEnded(this, list, checkUpdates.SDID);
				}
			};
			ThreadPoolUtils.AddToCommon(checkUpdates);
			UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, null);
		}

		private void Button_Go_Back_OnClick(object sender, RoutedEventArgs e)
		{
			this.WorkSuccess();
			CheckUpdates checkUpdates = new CheckUpdates(ApiPoolData.Instance.SDID);
			checkUpdates.Ended += (s, a) =>
			{
				if (a.Status == WorkStatus.Succeed && a.Result != null)
				{
					IList<ZalnoVel.BizModel.Entity.Book> list = a.Result as List<ZalnoVel.BizModel.Entity.Book>;
					StateManager.Instance.OnCheckUpdateEnded(this, list, checkUpdates.SDID);
				}
			};
			ThreadPoolUtils.AddToCommon(checkUpdates);
			UIMaster.GetUIMaster().GotoPage(PAGE.SHELF_PAGE, null);
		}


		/// <summary>
		/// 字体背景色边距三个弹窗的处理
		/// </summary>
		private void Root_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//如果阅读设置没有打开，那么直接返回
			if (ReadSettingGrid.Visibility != Visibility.Visible)
			{
				// Runs only while the settings panel is open. Any click whose source is not the
				// settings control or its toggle button closes it, and a source that is not a
				// Control closes it too. The click itself is not marked handled.
				return;
			}
			var obj = e.Source as Control;
			if (obj != null)
			{
				if (!(obj.Name.Equals("Part_ReadSetCtrl") || obj.Name.Equals("PART_set_readButton")))
				{
					ReadSettingGrid.Visibility = Visibility.Collapsed;
				}
			}
			else
			{
				ReadSettingGrid.Visibility = Visibility.Collapsed;
			}
		}

		private void PartToast_OnUnchecked(object sender, RoutedEventArgs e)
		{
			if (this._viewModel == null)
			{
				return;
			}
			// The key joins RpId and BookId, for example "3_42". The database flag is written at
			// once, and the notification call runs on a pool thread.
			string subscriptionKey = string.Format("{0}_{1}", _viewModel.RpId, _viewModel.BookId);
			DBService.SetSubscribe(ApiPoolData.Instance.SDID, _viewModel.RpId, _viewModel.BookId, false);
			BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
			{
				var notify = new UnSubscribeNotifications(subscriptionKey, ApiPoolData.Instance.SDID);
				notify.Execute();
			}));
		}

		private void PartToast_OnChecked(object sender, RoutedEventArgs e)
		{
			if (this._viewModel == null) return;
			// Same key as the unchecked handler; it sets the subscription flag to true and sends
			// the subscribe notification.
			string subscriptionKey = string.Format("{0}_{1}", _viewModel.RpId, _viewModel.BookId);
			DBService.SetSubscribe(ApiPoolData.Instance.SDID, _viewModel.RpId, _viewModel.BookId, true);
			BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
			{
				var notify = new SubscibeNotifications(subscriptionKey, ApiPoolData.Instance.SDID);
				notify.Execute();
			}));
		}
	}
}
