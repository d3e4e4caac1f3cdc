using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ionic.Zip;
using Xunit;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService.Native;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Misc;
using ZalnoVel.Common.Utils;
using ZalnoVel.Stubs;

namespace ZalnoVel.Tests
{
    /// <summary>
    /// The device page's business calls against the device stand-in, started in-process on
    /// 127.0.0.1 over a folder of its own.
    /// </summary>
    public class DeviceTests
    {
        static DeviceTests()
        {
            // Init is empty; calling it forces TestEnvironment's static constructor to run, so the
            // temporary folders and databases exist before any test.
            TestEnvironment.Init();
        }

        private static DeviceServer Start(string folder, long capacity, out string url)
        {
            // Binding to port 0 lets the system pick a free port, and the listener is stopped so
            // DeviceServer can bind that number itself.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            int number = ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            url = "http://127.0.0.1:" + number;
            // The capacity limits how many bytes the device stores;
            // AnUploadToAFullDeviceEndsInDiskFull passes 20 so the book cannot fit.
            var server = new DeviceServer(number, Path.Combine(TestEnvironment.Folder, folder), capacity);
            server.Start();
            return server;
        }

        /// <summary>
        /// Uploads one TXT book as the upload dialog does, with no window, and returns it.
        /// </summary>
        private static PrivateBook Upload(string url)
        {
            string path = Path.Combine(TestEnvironment.Folder, "书.txt");
            File.WriteAllText(path, "第一章\r\n正文");
            var book = new PrivateBook { BookName = "书.txt", ExtName = "txt", Path = path };
            // WorkHandler(null) runs the upload on this thread, so the book's Status is final when
            // it returns; IntPtr.Zero stands for no owner window.
            new UploadPrivateBook(new List<PrivateBook> { book }, CONVPDF.CP_PDF, url + "/books", new List<string> { "snb" }, IntPtr.Zero).WorkHandler(null);
            // Removes the local file named by TargetPath, so repeated uploads start from the same
            // files.
            File.Delete(book.TargetPath);
            return book;
        }

        [Fact]
        public void TheProbeFindsTheDeviceAndStopWaitsForAProbeThatGetsNoAnswer()
        {
            CheckBB3Result result = null;
            var ended = new ManualResetEvent(false);
            // OnCheckEnded hands its result as the event args, which are cast back to
            // CheckBB3Result.
            EventHandler handler = (sender, e) => { result = (CheckBB3Result)e; ended.Set(); };
            BambookAdapterUtil.OnCheckEnded += handler;
            try
            {
                using (Start("probe", long.MaxValue, out string url))
                {
                    BambookAdapterUtil.DeviceUrl = url;
                    BambookAdapterUtil.DeviceAdapter = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback).Description;
                    BambookAdapterUtil.Init();
                    Assert.True(ended.WaitOne(10000));
                    Assert.True(result.IsConnected && result.IsBB3);
                }

                // The device no longer answers: a listener whose queue is full lets no connect
                // through, so each attempt of the next probe waits out its time limit.
                var silent = new TcpListener(IPAddress.Loopback, 0);
                // A backlog of 1 with no Accept call lets the three pending connects below fill
                // the queue.
                silent.Start(1);
                int port = ((IPEndPoint)silent.LocalEndpoint).Port;
                var queued = Enumerable.Range(0, 3).Select(i => new TcpClient()).ToList();
                queued.ForEach(c => c.BeginConnect(IPAddress.Loopback, port, null, null));
                BambookAdapterUtil.DeviceUrl = "http://127.0.0.1:" + port;
                // Reset so that only the second probe's end can set the event.
                ended.Reset();
                BambookAdapterUtil.CheckNetworkAdapterAsync();
                Thread.Sleep(1000);
                // After a second the probe is still waiting, so no result has been reported yet.
                Assert.False(ended.WaitOne(0));
                BambookAdapterUtil.Stop();
                // The event is already set when Stop returns, so Stop waits for the probe to
                // finish reporting.
                Assert.True(ended.WaitOne(0));
                queued.ForEach(c => c.Close());
                silent.Stop();
                Assert.False(result.IsBB3);
            }
            finally
            {
                // The event is static, so the handler is removed even when an assert fails.
                BambookAdapterUtil.OnCheckEnded -= handler;
            }
        }

        [Fact]
        public void ATextBookIsConvertedAndStoredOnTheDevice()
        {
            using (Start("device", long.MaxValue, out string url))
            {
                Assert.Equal(UploadStatus.Completed, Upload(url).Status);
                // The converted book is stored under the server's books folder; the test checks
                // that it starts with ZSNB and ends with the original text.
                string stored = File.ReadAllText(Path.Combine(TestEnvironment.Folder, "device", "books", "书[txt].snb"));
                Assert.StartsWith("ZSNB", stored);
                Assert.EndsWith("第一章\r\n正文", stored);
            }
        }

        [Fact]
        public void AnUploadToAFullDeviceEndsInDiskFull()
        {
            using (Start("full", 20, out string url))
            {
                Assert.Equal(UploadStatus.DiskSpaceNotEnough, Upload(url).Status);
                // A refused upload leaves no books folder behind.
                Assert.False(Directory.Exists(Path.Combine(TestEnvironment.Folder, "full", "books")));
            }
        }

        [Fact]
        public void ANewerManagerPackageIsUnpackedAndAnEqualOneLeftAlone()
        {
            using (Start("web", long.MaxValue, out string url))
            {
                string web = Path.Combine(TestEnvironment.Folder, "web");
                Directory.CreateDirectory(Path.Combine(web, "bblite"));
                File.WriteAllText(Path.Combine(web, "bblite", "ver"), "2");
                using (var zip = new ZipFile())
                {
                    zip.AddEntry("bb_local/ver", "2");
                    zip.AddEntry("bb_local/index.html", "<html>2</html>");
                    zip.Save(Path.Combine(web, "bb_local.xml"));
                }
                ApiPoolData.WebUrl = url;
                Directory.CreateDirectory(GlobalData.BBMgrPath);
                // Local version 1 is older than 2, so the first upgrade unpacks index.html.
                File.WriteAllText(Path.Combine(GlobalData.BBMgrPath, "ver"), "1");

                var upgrade = new UpgradeBBMgrPkg();
                upgrade.WorkHandler(null);
                Assert.Equal(WorkStatus.SUCCESS, upgrade.Args.Status);
                Assert.Equal("<html>2</html>", File.ReadAllText(Path.Combine(GlobalData.BBMgrPath, "index.html")));

                // After this overwrite the versions are equal, so a second upgrade that left
                // "kept" in place has not unpacked again.
                File.WriteAllText(Path.Combine(GlobalData.BBMgrPath, "index.html"), "kept");
                upgrade = new UpgradeBBMgrPkg();
                upgrade.WorkHandler(null);
                Assert.Equal(WorkStatus.SUCCESS, upgrade.Args.Status);
                Assert.Equal("kept", File.ReadAllText(Path.Combine(GlobalData.BBMgrPath, "index.html")));
            }
        }
    }
}
