/*
 * Upgrades the local Bambook manager package. It reads the server's version number as plain text
 * and compares it with the local "ver" file. Only when the server is newer does it download the
 * zip, back up and remove the current folder, extract the new package, and record the version in
 * the SystemExt row with ID 1. The download, and the backup-plus-extract step, are each tried up
 * to three times, and a failed extract restores the backup. Static events report the download
 * result, the moment just before the folder is replaced, and the extract result, and a static lock
 * runs one upgrade at a time.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Ionic.Zip;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks
{
    public class UpgradeBBMgrPkg : Work
    {
        /// <summary>
        /// This is static, so the lock in Execute serialises upgrades across all instances, not
        /// just within one object.
        /// </summary>
        private static object syncObj = new object();
        /// <summary>
        /// 下载时执行，是否下载成功
        /// </summary>
        public static event EventHandler<BoolEventArgs> OnDownload;
        /// <summary>
        /// 解压前执行，通常用于停止服务
        /// </summary>
        public static event EventHandler BeforeZip;
        /// <summary>
        /// 解压结束后执行，是否解压成功
        /// </summary>
        public static event EventHandler<BoolEventArgs> OnZipEnd;
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        /// <summary>
        /// Always returns true, and reports the outcome only through Args.Status: SUCCESS when the
        /// package was already current or was upgraded, FAIL otherwise, including when the version
        /// request itself throws a WebException.
        /// </summary>
        public override bool Execute()
        {
            lock (syncObj)
            {
                bool isUpgradeSucc = false;
                // Path.GetTempFileName creates an empty file and returns its path. DownloadBBPkg
                // deletes that file before each attempt and downloads into the same path.
                string tempPath = Path.GetTempFileName();
                // 从服务器取得最新包版本
                WebRequest webRequest = WebRequest.Create(ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.BBMgrPkgVerCheck));
                HttpWebResponse response = null;
                try
                {
                    // A WebException leaves response null, so the whole comparison block is
                    // skipped and Status ends as FAIL.
                    response = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (WebException e)
                {
                }

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    // -1 marks a version that could not be read, and the upgrade condition below
                    // requires a server version other than -1.
                    int serverVersion = -1, localVersion = -1;
                    // 获取服务端包版本号
                    try
                    {
                        Stream streamResp = response.GetResponseStream();
                        StreamReader respStreamReader = new StreamReader(streamResp);
                        string serverVersionContent = respStreamReader.ReadToEnd();
                        // 解析失败将退出
                        if (!int.TryParse(serverVersionContent, out serverVersion))
                        {
                            GlobalTrace.CommonLog.Error("解析Bambook管理包服务端版本号失败。退出升级。");
                            Args.Status = WorkStatus.FAIL;
                            // Still returns true, so only Status carries the failure.
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        GlobalTrace.CommonLog.Error("获取Bambook管理包版本信息失败。退出升级。", e);
                    }

                    // 获取本地包版本
                    try
                    {
                        string localVersionContent = File.ReadAllText(GlobalData.BBMgrPath + "\\ver");
                        // A missing file throws, is caught, and leaves localVersion at -1. Text
                        // that does not parse sets it to 0, because int.TryParse writes 0 on
                        // failure. Example: "7" gives 7 and "abc" gives 0, and a server version of
                        // 1 upgrades in both of the last two cases.
                        int.TryParse(localVersionContent, out localVersion);
                    }
                    catch (Exception e)
                    {

                    }

                    // 从数据库里取出更新记录备用
                    SystemExt systemInfo = DBUtils.FetchById<SystemExt>(1);

                    // 只在服务端最新包版本大于客户端本地版本情况下升级
                    if (serverVersion > localVersion && serverVersion != -1)
                    {
                        // Counts download attempts: after three failures countTask is 3, the loop
                        // stops and downloadSucc stays false.
                        int countTask = 0;
                        bool downloadSucc;
                        // 下载出失败重试，最多3次
                        do
                        {
                            downloadSucc = DownloadBBPkg(tempPath);
                            countTask++;
                        } while (countTask != 3 && downloadSucc == false);

                        // 将下载完成事件往外抛
                        if (OnDownload != null)
                        {
                            // Listeners hear the final outcome once, after all retries, not once
                            // per attempt.
                            OnDownload(this, BoolEventArgs.Box(downloadSucc));
                        }

                        if (downloadSucc)
                        {
                            // 实际包处理前事件往外抛
                            if (BeforeZip != null)
                            {
                                BeforeZip(this, null);
                            }
                            // 实际执行包处理
                            countTask = 0;
                            bool upgradeSucc = true;
                            // Each pass backs up and then extracts. && short-circuits, so
                            // UpdateLocal runs only if BakLocal succeeded. The first pass starts
                            // with upgradeSucc true and does not sleep, and each failed pass waits
                            // one second before the next, for at most three passes.
                            do
                            {
                                if (!upgradeSucc)
                                {
                                    Thread.Sleep(1000);
                                }
                                upgradeSucc = true;
                                upgradeSucc = upgradeSucc && BakLocal();
                                upgradeSucc = upgradeSucc && UpdateLocal(tempPath);
                                countTask++;
                            } while (upgradeSucc == false && countTask != 3);

                            // 将解压结束完成事件往外抛
                            if (OnZipEnd != null)
                            {
                                OnZipEnd(this, BoolEventArgs.Box(upgradeSucc));
                            }
                            // 解压失败后恢复本地数据
                            if (upgradeSucc == false)
                            {
                                // Copies the backup folder back over whatever the failed
                                // extraction left in the package folder.
                                RecoverLocal();
                            }

                            // 成功后修改数据库记录
                            isUpgradeSucc = upgradeSucc;
                            if (isUpgradeSucc)
                            {
                                // The row is read again just before writing. When no row with ID 1
                                // exists, a new one is added carrying the server version.
                                systemInfo = DBUtils.FetchById<SystemExt>(1);
                                // 之前数据库里没有升级信息则添加
                                if (systemInfo == null)
                                {
                                    systemInfo = new SystemExt();
                                    systemInfo.BBPkgVer = serverVersion;
                                    DBUtils.Add(systemInfo);
                                }
                                else
                                {
                                    systemInfo.BBPkgVer = serverVersion;
                                    DBUtils.Update(systemInfo);
                                }
                            }
                        }
                    }
                    else
                    {
                        GlobalTrace.CommonLog.Info("Bambook管理包版本为最新，不需要升级。退出升级。");
                        // An up-to-date package counts as a successful upgrade.
                        isUpgradeSucc = true;
                    }
                }
                Args.Status = isUpgradeSucc ? WorkStatus.SUCCESS : WorkStatus.FAIL;
                return true;
            }
        }

        /// <summary>
        /// 用于解压失败时，恢复本地备份数据
        /// </summary>
        private void RecoverLocal()
        {
            // Uses the same backup folder that BakLocal fills. Once its contents are copied back,
            // the backup itself goes to the recycle bin.
            string localBackSavePath = GlobalUtil.GetPublicAppDataPath() + "\\bb_local_bak";
            GlobalUtil.CopyDirectory(localBackSavePath, GlobalData.BBMgrPath);
            GlobalUtil.SendToRecycleBin(localBackSavePath);
        }

        /// <summary>
        /// 实际包处理
        /// </summary>
        /// <param name="tempPath"></param>
        /// <returns></returns>
        private bool UpdateLocal(string tempPath)
        {
            try
            {
                // 删除原有的Bambook管理包目录
                if (Directory.Exists(GlobalData.BBMgrPath))
                {
                    // A nonzero return from SendToRecycleBin is only logged, and extraction still
                    // proceeds.
                    int ret = GlobalUtil.SendToRecycleBin(GlobalData.BBMgrPath);
                    if (ret != 0)
                    {
                        GlobalTrace.CommonLog.Error(string.Format("delete {0} failed! may cause unexpected error!!", GlobalData.BBMgrPath));
                    }
                }

                // Entry names are read as UTF-8. Extraction goes into the public application-data
                // folder, not into GlobalData.BBMgrPath, and overwrites existing files without
                // prompting.
                ZipFile zipFile = ZipFile.Read(tempPath, new ReadOptions{Encoding = Encoding.UTF8});
                zipFile.ExtractAll(GlobalUtil.GetPublicAppDataPath(), ExtractExistingFileAction.OverwriteSilently);
                zipFile.Dispose();
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 本地备份
        /// </summary>
        /// <returns></returns>
        private bool BakLocal()
        {
            // Locks on the instance; Execute already holds the static lock around every call.
            lock (this)
            {
                // 备份目录路径
                string localBackSavePath = GlobalUtil.GetPublicAppDataPath() + "\\bb_local_bak";
                // 备份过程
                try
                {
                    // 之前有备份数据的话进行清理
                    if (Directory.Exists(localBackSavePath) && Directory.Exists(GlobalData.BBMgrPath))
                    {
                        // The old backup is cleared only when a current folder exists to replace
                        // it. On a retry pass that folder was already removed, so the backup from
                        // the first pass is kept.
                        GlobalUtil.SendToRecycleBin(localBackSavePath);
                    }
                    // 备份数据中没有BamBook管理包目录，则不需要备份
                    if (Directory.Exists(GlobalData.BBMgrPath))
                    {
                        GlobalUtil.CopyDirectory(GlobalData.BBMgrPath, localBackSavePath);
                    }
                    if (Directory.Exists(GlobalData.BBMgrPath))
                    {
                        // Removing the folder here means that after a successful backup,
                        // UpdateLocal finds no folder and skips its own delete step.
                        GlobalUtil.SendToRecycleBin(GlobalData.BBMgrPath);
                    }
                }
                catch (Exception e)
                {
                    GlobalTrace.CommonLog.Error(e);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 下载包
        /// </summary>
        /// <param name="tempPath"></param>
        /// <returns></returns>
        private bool DownloadBBPkg(string tempPath)
        {
            try
            {
                // Any failure, from a malformed URL to a network error, is caught and returned as
                // false so that Execute can retry.
                WebClient c = new WebClient();
                FileInfo fileInfo = new FileInfo(tempPath);
                // 存在则删除
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }

                string downURL = ApiPoolData.BuildURL(ApiPoolData.URL_BUILD_TYPE.BBMgrPkgDown);
                Uri uri = new Uri(downURL);
                c.DownloadFile(uri, fileInfo.FullName);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Carries one bool to the OnDownload and OnZipEnd handlers; Box creates a new instance on
    /// every call.
    /// </summary>
    public class BoolEventArgs : System.EventArgs
    {
        public bool BValue { get; set; }
        public static BoolEventArgs Box(bool value)
        {
            return new BoolEventArgs { BValue = value };
        }
    }
}
