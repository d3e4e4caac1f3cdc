/*
 * Collects local .txt files to add as books, from a multi-select file picker, a folder picker or
 * drag-and-drop. Scanning runs on BookShelfManager's thread pool. Each file found is posted to the
 * UI thread, skipped if its path is already listed, and added to FileCollection with a running
 * total size. Files that DBService already knows are marked IsEnabled false. IsSearch blocks a
 * second scan while one runs, IsStop (set by OK and Cancel) makes the scan loops quit early, and
 * OK is enabled only after a scan ends with files listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using ZalnoVel.BizModel.Entity;
using System.IO;
using ZalnoVel.Common.Utils;
using System.Threading;
using ZalnoVel.BizService.DataBase;
using Amib.Threading;

namespace ZalnoVel.UI.Native.Dialogs
{
    /// <summary>
    /// AddFileDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AddFileDialog : AnimationWindow
    {
        /// <summary>
        /// The metadata default is a single collection shared by every instance; the constructor
        /// replaces it with a new collection for each dialog.
        /// </summary>
        public static readonly DependencyProperty FileCollectionProperty = DependencyProperty.Register("FileCollection",
            typeof(ObservableCollection<LocalFile>), typeof(AddFileDialog), new UIPropertyMetadata(new ObservableCollection<LocalFile>()));

        public ObservableCollection<LocalFile> FileCollection
        {
            get { return (ObservableCollection<LocalFile>)GetValue(FileCollectionProperty); }
            set { SetValue(FileCollectionProperty, value); }
        }

        /// <summary>
        /// Sum of FileSize over the listed files; it is changed only on the UI thread.
        /// </summary>
        private long _totalSize = 0;
        /// <summary>
        /// Checked between files and folders by the scan loops so that OK or Cancel can end a scan
        /// early.
        /// </summary>
        public bool IsStop = false;
        /// <summary>
        /// True from the moment a scan is requested until its worker finishes.
        /// </summary>
        public bool IsSearch = false; 

        public AddFileDialog()
        {
            InitializeComponent();

            PART_BtnOk.IsEnabled = false;
            FileCollection = new ObservableCollection<LocalFile>();
            FileList.ItemsSource = FileCollection;
            MinButtonVisibility = Visibility.Collapsed;
        }

        private void PART_BtnAddFile_OnClick(object sender, RoutedEventArgs e)
        {
           
            if (IsSearch)
            {
                return;
            }

            IsSearch = true;
            IsStop = false;
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.Multiselect = true;
            dialog.Filter = "所有支持的文件|*.txt|文本文件|*.txt";

            if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog() && null != dialog.FileNames)
            {
                string[] fileList = dialog.FileNames;
                PART_BtnOk.IsEnabled = false;
                // The scan runs off the UI thread. IsSearch is cleared on the worker before OK
                // enabling is posted back.
                BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
                {

                    ScanBooks(fileList);
                    IsSearch = false;


                    UIDispatcher.Invoke_Asyn(() =>
                    {
                        if (FileCollection.Count > 0)
                        {
                            PART_BtnOk.IsEnabled = true;
                        }
                    });
                    
                }));
            }
            else
            {
                // Releases the guard when the picker is cancelled.
                IsSearch = false;
            }
        }

        private void PART_BtnAddFolder_OnClick(object sender, RoutedEventArgs e)
        {
            if (IsSearch)
            {
                return;
            }

            IsSearch = true;
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            if (System.Windows.Forms.DialogResult.OK != dialog.ShowDialog())
            {
                IsSearch = false; 
                return;
            }
            
            PART_BtnOk.IsEnabled = false;
            BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
            {
                // The folder picker scans with a depth limit of 300000 levels, while dropped
                // folders are limited to 3.
                ScanBooks(dialog.SelectedPath, 0, 300000);
                IsSearch = false;


                UIDispatcher.Invoke_Asyn(() =>
                {
                    if (FileCollection.Count > 0)
                    {
                        PART_BtnOk.IsEnabled = true;
                    }
                });
               
            }));
        }

        /// <summary>
        /// True when the database already holds a book with this exact path.
        /// </summary>
        private bool IsBookHave(string filePath)
        {
            return DBService.GetLocalBook(filePath) != null;
        }

        /// <summary>
        /// Builds each LocalFile (including the database lookup) on the worker. The duplicate check
        /// and the list update are posted to the UI thread, so a path that arrives from several
        /// scans or drops is listed once.
        /// </summary>
        private void ScanBooks(IEnumerable<string> fileNames)
        {
            foreach (var fileName in fileNames)
            {
                if (IsStop)
                {
                    break;
                }
                FileInfo fi = new FileInfo(fileName);
                LocalFile lf = CreatLocalFile(fi, IsBookHave(fileName));

                UIDispatcher.Invoke_Asyn(() =>
                {
                    if (FileCollection.Any(r => r.FilePath == lf.FilePath))
                    {
                        return;
                    }
                    FileCollection.Add(lf);
                    TextHit.Visibility = Visibility.Collapsed;
                    _totalSize += lf.FileSize;
                    int enableCount = FileCollection.Select(r => !r.IsEnabled).Count();
                    FormatInfo(FileCollection.Count, _totalSize, enableCount);
                });
                if (IsStop)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Depth-first: subfolders are scanned before the folder's own *.txt files. Example with
        /// floor 0 and maxFloor 3: floors 0 and 1 recurse, floor 2 reads only its files, so the top
        /// folder and two levels below it are covered. An exception ends only the current folder's
        /// scan, because each recursive call has its own catch.
        /// </summary>
        private void ScanBooks(string path, int floor, int maxFloor = 999999999)
        {
            if (IsStop)
            {
                return;
            }
           
            if (floor >= maxFloor || !Directory.Exists(path))
            {
                return;
            }

            try
            {
                DirectoryInfo di = new DirectoryInfo(path);
                if (floor + 1 < maxFloor)
                {
                    foreach (var dir in di.GetDirectories())
                    {
                        if (IsStop)
                        {
                            break;
                        }
                        // The child path is built with a backslash separator, matching the
                        // FilePath format used by CreatLocalFile.
                        ScanBooks(path + "\\" + dir.Name, floor + 1, maxFloor);
                    }
                }
                if (IsStop)
                {
                    return;
                }
                foreach (var file in di.GetFiles("*.txt", SearchOption.TopDirectoryOnly))
                {
                    LocalFile lf = CreatLocalFile(file, IsBookHave(file.DirectoryName + "\\" + file.Name));

                    UIDispatcher.Invoke_Asyn(() =>
                    {
                        if (FileCollection.Any(r => r.FilePath == lf.FilePath))
                        {
                            return;
                        }
                        FileCollection.Add(lf);
                        TextHit.Visibility = Visibility.Collapsed;
                        _totalSize += lf.FileSize;
                        int enableCount = FileCollection.Select(r => !r.IsEnabled).Count();
                        FormatInfo(FileCollection.Count, _totalSize, enableCount);
                    });
                    if (IsStop)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example: "Story.txt" gives FileForm "txt", FileName "Story" and FilePath
        /// "dir\Story.txt". A file with no extension gets FileForm "txt" and keeps its name.
        /// IsEnabled is false when the database already has the book.
        /// </summary>
        private LocalFile CreatLocalFile(FileInfo file, bool isHaveBook)
        {
            if (file == null)
            {
                return null;
            }
            LocalFile lf = new LocalFile();
            string extName = Path.GetExtension(file.Name);
            if (string.IsNullOrEmpty(extName))
            {
                extName = ".TXT";
            }
            lf.FileForm = extName.ToLower().Substring(1);
            lf.FilePath = file.DirectoryName + "\\" + file.Name;
            lf.FileName = file.Name.Replace(extName, "");
            lf.FileSize = file.Length;
            lf.IsEnabled = !isHaveBook;
            lf.SetFileSize(file.Length);
            return lf;
        }

        /// <summary>
        /// IsStop makes running scans stop at their next check, but items already posted may still
        /// reach the list.
        /// </summary>
        private void PART_BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            IsStop = true;
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }

        private void PART_BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            IsStop = true;
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        /// <summary>
        /// The remove button's Tag holds its LocalFile. Removing it keeps the total size in step,
        /// shows the hint when the list empties and disables OK at zero.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }
            LocalFile lf = button.Tag as LocalFile;
            if (lf == null)
            {
                return;
            }
            FileCollection.Remove(lf);

            if (FileCollection.Count == 0)
            {
                TextHit.Visibility = Visibility.Visible;
            }
            _totalSize -= lf.FileSize;

            int enableCount = FileCollection.Select(r => !r.IsEnabled).Count();

            FormatInfo(FileCollection.Count, _totalSize, enableCount);

            PART_BtnOk.IsEnabled = !(FileCollection.Count == 0);
            
        }

        /// <summary>
        /// Sizes under 1 KB are shown as 1 KB. Examples: 500 bytes gives "1.00KB", 1048576 gives
        /// "1024.00KB", and 2621440 gives "2.50MB". A count of 0 clears the text.
        /// </summary>
        private void FormatInfo(int count, long size, int enableCount)
        {
            if (count == 0)
            {
                FileCount.Text = "";
                return;
            }
            if (size < 1024)
            {
                size = 1024;
            }
            if (size <= 1024 * 1024)
            {
                FileCount.Text = string.Format("{0}个文件,  共{1:0.00}KB", count, size * 1d / 1024);
            }
            else
            {
                FileCount.Text = string.Format("{0}个文件,共{1:0.00}MB", count, size * 1d / (1024 * 1024));
            }
        }

        /// <summary>
        /// Only file drops are handled, and any error reading the dropped data is swallowed.
        /// </summary>
        private void UIElement_OnDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }
            try
            {
                Array array = (Array)e.Data.GetData(DataFormats.FileDrop);
                DropFileToApp(array);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Ignored while another scan runs. Dropped folders are scanned to depth 3 in drop order,
        /// then loose files whose extension is .txt (any case) are scanned together; other files
        /// are skipped.
        /// </summary>
        private void DropFileToApp(Array list)
        {
            if (list == null || list.Length == 0)
            {
                return;
            }


            if (IsSearch)
            {
                return;
            }

            IsSearch = true;
            IsStop = false;

            BookShelfManager.Instance.ThreadPool.QueueWorkItem(new Amib.Threading.Action(() =>
                {
                    List<string> fileList = new List<string>(list.Length + 1);
                    foreach (string item in list)
                    {
                        if (Directory.Exists(item))
                        {
                            ScanBooks(item, 0, 3);
                        }
                        else
                        {
                            string extName = Path.GetExtension(item);
                            if (!string.IsNullOrEmpty(extName) && extName.ToLower().Equals(".txt"))
                            {
                                fileList.Add(item);
                            }
                        }
                    }
                    if (fileList.Count > 0)
                    {
                        ScanBooks(fileList.ToArray());
                    }

                    IsSearch = false;

                    UIDispatcher.Invoke_Asyn(() =>
                    {
                        if (FileCollection.Count > 0)
                        {
                            PART_BtnOk.IsEnabled = true;
                        }
                    });
                }));
        }
    }
}
