/*
 * Shows a modal window that lists the files the user picked and uploads them in the background.
 * UploadFile opens the file picker, checks the count against the limit and shows the window. Its
 * Loaded handler then queues work on the pool: that work builds a PrivateBook for each path, adds
 * them to the bound collection through UIDispatcher, and queues an UploadPrivateBook job. The
 * job's CurrentBookChanged and Ended events drive list scrolling and the IsUploading flag. The
 * close button and window closing both abort the job and detach those handlers. The filename field
 * carries the selection from UploadFile to the Loaded work.
 */
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizService.APIWorks;
using System.Windows.Forms;
using ZalnoVel.Common.Utils;
using System.ComponentModel;
using ZalnoVel.BizService.Native;
namespace ZalnoVel.UI
{
    /// <summary>
    /// Interaction logic for UploadFileDialog.xaml
    /// </summary>
    public partial class UploadFileDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// 上传地址
        /// </summary>
        /// <remarks>
        /// 用于上传的地址
        /// </remarks>
        public string UploadUrl { get; set; }
        public CONVPDF PdfConvertArg { get; set; }
        /// <summary>
        /// Passed to each upload job; the constructor replaces a null list with an empty one.
        /// </summary>
        public List<string> NoneConvertFileExts { get; set; }
        /// <summary>
        /// Source of the FileCVS view shown in the list; it is filled only through
        /// UIDispatcher.Invoke_Asyn in the Loaded work.
        /// </summary>
        private ObservableCollection<BizModel.DataModel.PrivateBook> privateBooks =
            new ObservableCollection<BizModel.DataModel.PrivateBook>();
        private Dictionary<string, BizModel.DataModel.PrivateBook> booksDict =
            new Dictionary<string, BizModel.DataModel.PrivateBook>();
        CollectionViewSource fileCVS;
        private PrivateBook currentBook;
        /// <summary>
        /// Paths chosen in UploadFile and read by the Loaded work on a pool thread; set back to
        /// null once turned into books and again when the upload ends.
        /// </summary>
        private string[] filename;
        private UploadPrivateBook uploadwork;
        /// <summary>
        /// Maximum files per upload; the constructor argument always replaces this default.
        /// </summary>
        private int filesLimit = 30;
        public UploadFileDialog(List<string> noneConvertFileExts, CONVPDF pdfConvArg, string uploadUrl, int uploadfilesLimit)
        {
            InitializeComponent();
            this.DataContext = this;

            // FileCVS must be defined in the window resources, or setting Source on the next line
            // throws.
            fileCVS = (CollectionViewSource)this.Resources["FileCVS"];
            fileCVS.Source = privateBooks;
            NoneConvertFileExts = noneConvertFileExts == null ? new List<string>() : noneConvertFileExts;
            PdfConvertArg = pdfConvArg;
            UploadUrl = uploadUrl;
            filesLimit = uploadfilesLimit;

            this.Loaded += new RoutedEventHandler(UploadFileDialog_Loaded);

        }

        /// <summary>
        /// Runs when ShowDialog displays the window. The main window handle is read here on the UI
        /// thread because Application.Current.MainWindow can't be read from the pool thread that
        /// runs the queued work.
        /// </summary>
        void UploadFileDialog_Loaded(object sender, RoutedEventArgs e)
        {
            var mainHwnd = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
            DelegateWork selectFile = new DelegateWork(() =>
            {
                // With no selection, no list is built and no upload is started, and IsUploading
                // stays false.
                if (filename == null || filename.Length == 0) return;
                IsUploading = true;

                List<PrivateBook> books = new List<PrivateBook>();
                foreach (string file in filename)
                {
                    // The extension is kept without its dot and in lower case. For example,
                    // "Novel.PDF" gives BookName "Novel.PDF" and ExtName "pdf".
                    PrivateBook book = new PrivateBook
                    {
                        BookName = System.IO.Path.GetFileName(file),
                        ExtName = System.IO.Path.GetExtension(file).Remove(0, 1).ToLower(),
                        Path = file
                    };
                    book.Size = FormatInfo(new System.IO.FileInfo(file).Length);
                    books.Add(book);
                }
                filename = null;

                // The same book instances go to the bound list and to the job, so books reported
                // by CurrentBookChanged can be scrolled into view.
                UIDispatcher.Invoke_Asyn(() =>
                {
                    foreach (PrivateBook book in books)
                        privateBooks.Add(book);
                });

                uploadwork = new UploadPrivateBook(
                    books,
                    PdfConvertArg,
                    UploadUrl,
                    NoneConvertFileExts,
					mainHwnd);

                // Handlers are attached before the job is queued; DeAttacheEvents removes them
                // when the job ends or the window closes.
                uploadwork.CurrentBookChanged += upload_CurrentBookChanged;
                uploadwork.Ended += upload_Ended;
                ThreadPoolUtils.AddToCommon(uploadwork);
            });
            ThreadPoolUtils.AddToCommon(selectFile);

        }

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <remarks>
        /// 选择文件后,上传改对话框显示上传文件过程,
        /// 并选择后台线程上传文件
        /// </remarks>
        public void UploadFile(CONVPDF pdfConvArg)
        {
            // Reset for each new selection so a stop request from a previous upload doesn't carry
            // over.
            StopUploading = false;
            filename = SelectFiles();
            if (filename == null || filename.Length <= 0)
                return;
            // Over the limit (for example, 31 files against a limit of 30), only a message is
            // shown and the window never opens, so no upload starts.
            if (filename.Length > filesLimit)
            {
                // The localized text takes the selected count and the limit as format arguments;
                // each NEWLINE_HOLD marker in it becomes a line break.
                ShowMessage(string.Format(StringUtils.GetStringByID("SID_UploadFile_OverLimit"), filename.Length, filesLimit).Replace("NEWLINE_HOLD", "\r\n"), StringUtils.GetStringByID("SID_UploadFile_Title"));
                return;
            }

            this.ShowInTaskbar = true;
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Blocks until the window closes; the upload itself starts from the Loaded handler.
            this.ShowDialog();
        }

        /// <summary>
        /// 弹出提示
        /// </summary>
        /// <param name="msg">弹出内容</param>
        /// <param name="title">弹出框标题</param>
        private void ShowMessage(string msg, string title = "")
        {
            // any UI op must work on the main thread.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // Queued with BeginInvoke on this window's dispatcher, so callers don't wait for
                // it; the message is owned by the main window.
                var dlg = new CommonMessageDialog
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };
                dlg.SetMessageContent(msg, title);
                dlg.ShowWindowAnimation(true);
            }));
        }

        #region Event Control Methods
        /// <summary>
        /// Clears IsUploading so bound controls update, forgets the selection, and detaches from
        /// the job that raised the event.
        /// </summary>
        void upload_Ended(object sender, WorkEventArgs args)
        {
            //上传完成
            UIDispatcher.Invoke_Syn(() =>
            {
                IsUploading = false;
            });
            filename = null;

            UploadPrivateBook upload = sender as UploadPrivateBook;
            DeAttacheEvents(upload);
        }

        /// <summary>
        /// Returns at once for null. Otherwise it removes both handlers and drops uploadwork, so a
        /// later close-button click or close won't call Abort on the finished job.
        /// </summary>
        private void DeAttacheEvents(UploadPrivateBook upload)
        {
            if (upload == null)
                return;

            upload.CurrentBookChanged -= upload_CurrentBookChanged;
            upload.Ended -= upload_Ended;
            uploadwork = null;
        }

        /// <summary>
        /// Scrolls the list to the book now being uploaded and records it. Both steps go through
        /// UIDispatcher because ListViewUploadList is a UI element.
        /// </summary>
        void upload_CurrentBookChanged(object sender, UploadEventArgs e)
        {
            UIDispatcher.Invoke_Syn(() =>
            {
                ListViewUploadList.ScrollIntoView(e.Book);
                currentBook = e.Book;
            });
        }
        #endregion
        #region Private Operations

        /// <summary>
        /// 选择上传文件
        /// </summary>
        /// <remarks>
        /// 选择需要上传的文件
        /// </remarks>
        private string[] SelectFiles()
        {
            // Returns the chosen paths, or null unless the picker ends with OK. Several files may
            // be chosen, and the filter lists only the supported extensions.
            OpenFileDialog opDlg = new OpenFileDialog();

            opDlg.CheckPathExists = true;
            opDlg.Multiselect = true;

            opDlg.Filter = "所有支持的文件(*.snb;*.txt;*.pdf;*.chm;*.umd;*.epub;*.htm;*.html;*.ppt;*.pptx;*.doc;*.docx;*.wps)|*.snb;*.txt;*.pdf;*.chm;*.umd;*.epub;*.htm;*.html;*.ppt;*.pptx;*.doc;*.docx;*.wps";
            opDlg.Title = StringUtils.GetStringByID("SID_UploadFile_SelectDialog");

            // With RestoreDirectory false, the process's current directory may be left at the
            // folder the user browsed to.
            opDlg.RestoreDirectory = false;

            if (opDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return null;


            return opDlg.FileNames;
        }
        #endregion

        /// <summary>
        /// Formats a byte count for display. Sizes under 1 KB show as 1.00KB, sizes up to 1 MB are
        /// in KB, and larger sizes are in MB. For example, 1536 gives 1.50KB, 1048576 gives
        /// 1024.00KB and 5242880 gives 5.00MB.
        /// </summary>
        private String FormatInfo(long size)
        {
            if (size < 1024) //1K
            {
                size = 1024;
            }

            if (size > 1048576) //1024K
            {
                return String.Format("{0:0.00}MB", size * 1.0 / 1024 / 1024);
            }
            else
            {
                return String.Format("{0:0.00}KB", size * 1.0 / 1024);
            }
        }

        #region public member for binding

        /// <summary>
        /// 是否可以最小化(此窗邮件时最小化按钮默认禁用)
        /// </summary>
        public Visibility MinButtonVisibility
        {
            get { return (Visibility)GetValue(MinButtonVisibilityProperty); }
            set { SetValue(MinButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Defaults to Collapsed, so the minimize button stays hidden unless it is set or bound
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty MinButtonVisibilityProperty =
           DependencyProperty.Register("MinButtonVisibility", typeof(Visibility), typeof(UploadFileDialog), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="storage">属性存储</param>
        /// <param name="value">属性值</param>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        protected bool SetProperty<T>(ref T storage, T value, string propertyName)
        {
            // Equal values return false without raising PropertyChanged, so bindings refresh only
            // on real changes.
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 引发PropertyChanged事件
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the check and the call
            // can't cause a null invocation.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        bool isUploading = false;
        /// <summary>
        /// Set true by the Loaded work and false by the Ended handler; BtnClicked uses it to choose
        /// between aborting and closing.
        /// </summary>
        public bool IsUploading
        {
            get { return isUploading; }
            set { SetProperty(ref isUploading, value, "IsUploading"); }
        }

        bool stopUploading = false;
        public bool StopUploading
        {
            get { return stopUploading; }
            set { SetProperty(ref stopUploading, value, "StopUploading"); }
        }


        /// <summary>
        /// 关闭按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClicked(object sender, RoutedEventArgs e)
        {
            // While uploading, the button only requests a stop and aborts the job, leaving the
            // window open; once IsUploading is false, the same button closes it.
            if (IsUploading)
            {
                StopUploading = true;
                if (uploadwork != null)
                    uploadwork.Abort();
            }
            else
            {
                this.Close();
            }
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // After the base handling, any running job is aborted and its handlers are detached.
            base.OnClosing(e);
            // Writes the backing field directly, so no PropertyChanged is raised for this change.
            this.stopUploading = true;
            if (uploadwork != null)
                uploadwork.Abort();
            this.DeAttacheEvents(uploadwork);
        }
        #endregion
    }
}
