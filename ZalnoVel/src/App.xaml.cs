using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.Native;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Utils;

namespace ZalnoVel
{
    /// <summary>
    /// 程序入口: one instance at a time; sets up the folders, the logs, the window messages and the
    /// databases behind the splash, then opens the main window, which tells the splash to go
    /// (PostMsgToStart) once it has loaded.
    /// </summary>
    public partial class App : Application
    {
        internal const int WM_SECOND_INSTANCE = 11002;
        private static Mutex singleInstance;
        private static SplashWindow splash;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            bool createdNew;
            singleInstance = new Mutex(true, "ZalnoVel.SingleInstance", out createdNew);
            if (!createdNew)
            {
                // The running copy brings its window to the front when it gets this message.
                Process current = Process.GetCurrentProcess();
                foreach (Process other in Process.GetProcessesByName(current.ProcessName))
                {
                    if (other.Id != current.Id && other.MainWindowHandle != IntPtr.Zero)
                    {
                        NativeMethods.PostMessage(other.MainWindowHandle, WM_SECOND_INSTANCE, 0, 0);
                    }
                }
                Shutdown();
                return;
            }

            foreach (string folder in new[] { GlobalData.CoverPath, GlobalData.SnbPath, GlobalData.CachePath, GlobalData.ConfigPath,
                GlobalData.BBMgrPath, GlobalData.CrashPath, Path.GetDirectoryName(GlobalData.AppLogFilePath) })
            {
                Directory.CreateDirectory(folder);
            }
            log4net.GlobalContext.Properties["LogFile"] = GlobalData.AppLogFilePath;
            log4net.Config.XmlConfigurator.Configure();
            DispatcherUnhandledException += (s, args) => File.AppendAllText(GlobalData.CrashLogPath, DateTime.Now + " " + args.Exception + Environment.NewLine);

            Constants.WM_USER_BBQCONNTED = NativeMethods.RegisterWindowMessage(Constants.WM_USER_BBQCONNTED_NAME);
            Constants.WM_USER_BBQDISCONNTED = NativeMethods.RegisterWindowMessage(Constants.WM_USER_BBQDISCONNTED_NAME);
            Constants.WM_USER_LAUNCHER_QUIT = NativeMethods.RegisterWindowMessage(Constants.S_LAUNCHER_QUIT_NAME);
            ApiPoolData.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            splash = new SplashWindow();
            splash.Show();
            HwndSource.FromHwnd(new WindowInteropHelper(splash).Handle).AddHook(SplashWindowProc);
            // The splash is not the main window: the next window made becomes it, before its own
            // constructor registers with the UI master, which follows the main window's Closed.
            Current.MainWindow = null;

            string dataFolder = Path.GetDirectoryName(GlobalData.BizDBFilePath);
            DBUtils.InitAsync(new Dictionary<string, string>
            {
                { Constants.DB_BIZ_ID, GlobalData.BizDBFilePath },
                { Constants.DB_SYS_ID, Path.Combine(dataFolder, "sys.db") },
                { Constants.DB_LOG_ID, Path.Combine(dataFolder, "log.db") },
            });
            GC.KeepAlive(SnbEngine.Instance);
            // A stored device certificate signs every later request; with none, the first login
            // registers the device.
            if (!string.IsNullOrEmpty(DBService.GetDeviceCert()))
            {
                new DeviceRegist().Execute();
            }

            MainWindow mainWindow = new MainWindow();
            Current.MainWindow = mainWindow;
            mainWindow.Show();
        }

        /// <summary>
        /// 通知启动页: the splash closes on the launcher-quit message.
        /// </summary>
        public static void PostMsgToStart(int msg)
        {
            if (splash != null)
            {
                UIUtil.PostMsgToWindow(splash, msg, 0, 0);
            }
        }

        private static IntPtr SplashWindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)Constants.WM_USER_LAUNCHER_QUIT)
            {
                splash.Close();
                splash = null;
                handled = true;
            }
            return IntPtr.Zero;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            DBUtils.Sqlite3WalCheckpoint();
            base.OnExit(e);
        }
    }
}
