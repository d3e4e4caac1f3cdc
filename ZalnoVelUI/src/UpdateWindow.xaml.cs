/*
 * Shows an update dialog that either receives version info or fetches it on a thread-pool work
 * item. It then lets the user download a setup program, checks the file against an MD5 hex digest,
 * and hands it to a launcher. The three button handlers change meaning according to the shared
 * flags isDownloading, isDownloadCompleted and isForceUpdate, which the download callbacks update.
 * ChangeViewWhenHasNew must run before the left button can be used, because it fills downloadUrl
 * and MD5, which DownloadFile and the completion check read. The static isUpdateWindowsOpen flag
 * is raised on construction and lowered on closing.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizService.APIWorks.Common;
using ZalnoVel.Common.Utils;
using System.Diagnostics;

namespace ZalnoVel.UI
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : AnimationWindow
    {
        /// <summary>
        /// Created anew by each DownloadFile call; the center button cancels through it, so it is
        /// set only once a download has started.
        /// </summary>
        private WebClient webClient;

        /// <summary>
        /// True from just before DownloadFileAsync until FileDownloadCompleted runs; while true,
        /// the center button means cancel.
        /// </summary>
        private Boolean isDownloading;
        /// <summary>
        /// True only after the downloaded file's hash matched MD5; the center button then launches
        /// the installer instead of closing.
        /// </summary>
        private Boolean isDownloadCompleted;

        private String downloadUrl;

        private String downloadFileName;
        private String tempFolder;

        /// <summary>
        /// Expected digest from the version info, compared ordinally and case-sensitively with the
        /// lowercase hex that GetFileMD5Value produces.
        /// </summary>
        private String MD5;

        private Boolean isForceUpdate;

        private GetClientVersionInfoResult localGCVIR;

        public static bool isUpdateWindowsOpen = false;

        /// <summary>
        /// 默认构造函数，先查询升级信息
        /// </summary>
        public UpdateWindow()
            : this(null)
        {
        }

        /// <summary>
        /// 用消息中的升级信息构造更新界面
        /// </summary>
        /// <param name="GCVIR"></param>
        public UpdateWindow(GetClientVersionInfoResult GCVIR)
        {
            // Raised before anything else, and lowered only by UpdateWindow_Closing.
            isUpdateWindowsOpen = true;
            InitializeComponent();
            localGCVIR = GCVIR;

            isForceUpdate = false;
            isDownloading = false;
            isDownloadCompleted = false;

            tempFolder = System.IO.Path.GetTempPath();

            // With no info supplied, the window shrinks to a status-only layout while the version
            // query runs in the background.
            if (localGCVIR == null)
            {
                Grid_UpdateInfo.Height = 75;
                Height = 185;

                TextBlock_Update_Info.Text = "正在检查软件更新，请耐心等待...";

                //检查更新信息
                GetClientVersionInfo GCVI = new GetClientVersionInfo();
                // Ended may fire off the UI thread, so all control changes are marshalled through
                // UIDispatcher.Invoke_Syn.
                GCVI.Ended += (o, arg) =>
                {
                    UIDispatcher.Invoke_Syn(delegate
                    {
                        // A null result is shown as a network failure; with both download flags
                        // false, the revealed center button simply hides the window.
                        if (arg.Result == null)
                        {
                            TextBlock_Update_Info.Text = "网络异常，检查更新失败，请稍后重试";
                            Button_Center.Content = "关闭";
                            Button_Center.Visibility = System.Windows.Visibility.Visible;
                            return;
                        }
                        // The result is cast with as, so a result of another type becomes null and
                        // the isHasNewVersion read below would throw.
                        localGCVIR = arg.Result as GetClientVersionInfoResult;
                        if (localGCVIR.isHasNewVersion)
                        {
                            ChangeViewWhenHasNew(localGCVIR);
                        }
                        else
                        {
                            TextBlock_Update_Info.Text = "您使用的已经是最新版，无需更新。";
                            Button_Center.Content = "确认";
                            Button_Center.Visibility = System.Windows.Visibility.Visible;
                        }
                    });
                };

                // Queued at the highest priority on the common pool so the check is not delayed
                // behind other work items.
                GCVI.Priority = Amib.Threading.WorkItemPriority.Highest;
                ThreadPoolUtils.AddToCommon(new Work[] { GCVI });
            }
            else
            {
                ChangeViewWhenHasNew(localGCVIR);
            }
        }

        /// <summary>
        /// Left button starts the download: it hides both choices and repurposes the center button
        /// as the cancel control.
        /// </summary>
        private void Button_Left_Click(object sender, RoutedEventArgs e)
        {
            Button_Left.Visibility = System.Windows.Visibility.Hidden;
            Button_Right.Visibility = System.Windows.Visibility.Hidden;

            Button_Center.Content = "取消下载";
            Button_Center.Visibility = System.Windows.Visibility.Visible;

            ScrollViewer_UpdateInfo.Visibility = Visibility.Collapsed;
            TextBlock_Force_Update.Visibility = Visibility.Collapsed;

            TextBlock_Download_File.Text = "正在下载更新文件, 请稍后...";
            StackPanel_Download_File.Visibility = System.Windows.Visibility.Visible;

            // A fixed name in the temp folder, so each run replaces the previous download;
            // Button_Center_Click later passes this same path to the launcher.
            downloadFileName = tempFolder + "\\zalnovel-setup.exe";
            DownloadFile(downloadUrl, downloadFileName);
        }

        private void Button_Center_Click(object sender, RoutedEventArgs e)
        {
            if (isDownloading)
            {
                // In forced mode, cancelling means quitting; choosing Cancel in the prompt leaves
                // the download running.
                if (isForceUpdate)
                {
                    var nRes = MessageBox.Show("取消下载会退出程序, 确认取消下载?", "",
                        MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (nRes == MessageBoxResult.OK)
                    {
                        System.Environment.Exit(0);
                    }
                }
                else
                {
                    // CancelAsync ends in FileDownloadCompleted with Cancelled set, which hides
                    // the window.
                    webClient.CancelAsync();
                    TextBlock_Update_Info.Text = "下载取消...";
                }
            }
            else
            {
                if (isDownloadCompleted)
                {
                    //先拷贝到Temp文件夹
                    FileInfo fileU = new FileInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update.exe"));
                    // The launcher is copied out of the application folder into the temp folder
                    // (overwriting any earlier copy) and run from there.
                    FileInfo destFile = fileU.CopyTo(tempFolder + "\\zalnovel_update.exe", true);

                    //启动之前下载的安装程序
                    Process p = new Process();
                    p.StartInfo.WorkingDirectory = tempFolder;
                    // Passes the installer path in quotes after -L, so paths containing spaces
                    // stay one argument.
                    p.StartInfo.Arguments = "-L \"" + downloadFileName + "\"";
                    p.StartInfo.FileName = destFile.FullName;
                    p.Start();

                    // The application exits right after starting the launcher.
                    System.Environment.Exit(0);
                }
                else
                {
                    HideWindowAnimation();
                }
            }
        }

        /// <summary>
        /// Right button declines the update; in forced mode it exits the process, and otherwise it
        /// just hides the window.
        /// </summary>
        private void Button_Right_Click(object sender, RoutedEventArgs e)
        {
            //此处为忽略更新时按钮
            if (isForceUpdate)
            {
                System.Environment.Exit(0);
            }

            //直接退出
            HideWindowAnimation();
        }

        /// <summary>
        /// 异步下载文件
        /// </summary>
        /// <param name="downloadUrl">下载地址</param>
        /// <param name="localFilePath">本地文件</param>
        private void DownloadFile(String downloadUrl, String localFilePath)
        {
            webClient = new System.Net.WebClient();
            webClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(FileDownloadProcessChanged);
            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(FileDownloadCompleted);

            // Any earlier file at the target path is deleted before the download starts.
            FileInfo localFI = new FileInfo(localFilePath);
            if (localFI.Exists)
            {
                localFI.Delete();
            }

            Uri fileUri = new Uri(downloadUrl);
            // Set before the async start so that a center-button click during the transfer is
            // routed to CancelAsync.
            isDownloading = true;
            webClient.DownloadFileAsync(fileUri, localFI.FullName);
        }

        /// <summary>
        /// Switches to the taller new-version layout and copies the URL, digest and force flag that
        /// later steps depend on.
        /// </summary>
        private void ChangeViewWhenHasNew(GetClientVersionInfoResult GCVIR)
        {
            Height = 278;
            Grid_UpdateInfo.Height = 155;
            Title = "发现新版本: " + GCVIR.newVersion;

            downloadUrl = GCVIR.downloadUrl;
            MD5 = GCVIR.MD5;
            isForceUpdate = GCVIR.isForceUpdate;

            TextBlock_Update_Info.TextAlignment = System.Windows.TextAlignment.Left;
            ScrollViewer_UpdateInfo.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            TextBlock_Update_Info.Text = GCVIR.updateDescription;

            // Forced updates hide the title-bar close button and relabel the right button so the
            // only ways out are updating or exiting.
            if (isForceUpdate)
            {
                //强制升级时禁用关闭按钮
                CloseButtonVisibility = System.Windows.Visibility.Hidden;

                TextBlock_Force_Update.Text = "您必须更新到最新版本后才能使用";
                Button_Right.Content = "退出程序";
                TextBlock_Force_Update.Visibility = System.Windows.Visibility.Visible;

                //调整距离
                ScrollViewer_UpdateInfo.Margin = new System.Windows.Thickness(20, 27, 20, 0);
            }

            Button_Left.Visibility = System.Windows.Visibility.Visible;
            Button_Right.Visibility = System.Windows.Visibility.Visible;
        }

        private void FileDownloadProcessChanged(Object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // Integer percent from long arithmetic, e.g. 512000 of 2048000 bytes gives 51200000 /
            // 2048000 = 25.
            ProcessBar_Download_File.Value = (e.BytesReceived * 100) / e.TotalBytesToReceive;
        }

        private void FileDownloadCompleted(Object sender, AsyncCompletedEventArgs e)
        {
            // Cleared first so every outcome below leaves the center button in its close or
            // install role rather than cancel.
            isDownloading = false;

            if (e.Cancelled)
            {
                //丢弃本次升级
                HideWindowAnimation();
            }
            else
            {
                if (e.Error == null)
                {
                    //校验文件
                    String realMD5 = GetFileMD5Value(downloadFileName);
                    // A null digest from an unreadable file fails the check the same way a
                    // mismatch does.
                    if (realMD5 != null && realMD5.Equals(MD5))
                    {
                        TextBlock_Download_File.Text = "下载完毕, 请按确认键开始更新...";
                        Button_Center.Content = "开始安装";
                        isDownloadCompleted = true;
                    }
                    else
                    {
                        TextBlock_Download_File.Text = "下载文件出错, 请关闭更新窗口后重试";
                        Button_Center.Content = "关闭窗口";
                        isDownloadCompleted = false;
                    }
                }
                else
                {
                    TextBlock_Download_File.Text = "下载文件出错, 原因: " + e.Error.Message;
                    Button_Center.Content = "关闭窗口";
                    isDownloadCompleted = false;
                }
            }
        }

        /// <summary>
        /// Returns the file's MD5 as 32 lowercase hex characters, or null if opening or hashing
        /// throws.
        /// </summary>
        private String GetFileMD5Value(String fileName)
        {
            try
            {
                FileStream file = new FileStream(fileName, FileMode.Open);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // "x2" writes each byte as two lowercase hex digits, e.g. 0x0A becomes "0a",
                    // keeping the string length fixed.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lowers the static flag however the window is closed.
        /// </summary>
        private void UpdateWindow_Closing(object sender, CancelEventArgs e)
        {
            isUpdateWindowsOpen = false;
        }


    }
}
