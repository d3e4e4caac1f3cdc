// DeviceServer - a stand-in for the HTTP service of the USB e-reader device (which the program
// reaches at 192.168.250.2:8080 over the device's USB network adapter), written for this project.
// It answers on 127.0.0.1 what the program asks of the device, and keeps what is uploaded in a
// storage folder:
//   GET  /hello        the device probe (ZalnoVelCommon Misc), which needs only the connect; {"retcode":0}
//   GET  /deviceinfo   {"retcode":0,"data":{"sn":"..."}} (FeedbackWindow); the serial number is
//                      made at the first ask and kept in the file "sn" of the folder
//   POST /books        one multipart/form-data file part (UploadPrivateBook), stored in books/;
//   POST /fonts        (UploadFontDialog) stored in fonts/. Answer {"retcode":0}; when the folder's
//                      files and the new one would pass the capacity, nothing is stored and the
//                      answer is the disk-full code each caller acts on: 2 for a book, -2 for a
//                      font; a body that is not one file part gets 1
//   GET  /<path>       the file at that path in the folder, or 404: the device manager package's
//                      version bblite/ver and zip bb_local.xml, as UpgradeBBMgrPkg asks the web
//                      host for them
// Start: mono DeviceServer.exe <port> <storage folder> [capacity bytes]; it runs until killed.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ZalnoVel.Stubs
{
    /// <summary>
    /// The device's HTTP service on a port of 127.0.0.1, over a storage folder.
    /// </summary>
    public class DeviceServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private readonly long capacity;
        private Thread thread;

        public DeviceServer(int port, string folder, long capacity = long.MaxValue)
        {
            this.folder = Path.GetFullPath(folder);
            this.capacity = capacity;
            Directory.CreateDirectory(this.folder);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            DeviceServer server = new DeviceServer(int.Parse(args[0]), args[1], args.Length > 2 ? long.Parse(args[2]) : long.MaxValue);
            server.Start();
            Console.WriteLine("device stand-in on http://127.0.0.1:{0}/, storage {1}", args[0], server.folder);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts answering on a background thread, each request on the thread pool.
        /// </summary>
        public void Start()
        {
            listener.Start();
            thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(state => Answer(context));
                    }
                    catch (Exception)
                    {
                        // GetContext throws once the listener is closed (Mono still says listening).
                        return;
                    }
                }
            }) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Stops answering and waits for the thread to end, so that none is left at exit.
        /// </summary>
        public void Dispose()
        {
            listener.Close();
            thread.Join();
        }

        private void Answer(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
            string file = Path.Combine(folder, path);
            byte[] body = new byte[0];
            try
            {
                if (context.Request.HttpMethod == "POST")
                {
                    body = Json(Store(context.Request, path));
                }
                else if (path == "hello")
                {
                    body = Json(0);
                }
                else if (path == "deviceinfo")
                {
                    body = Encoding.UTF8.GetBytes("{\"retcode\":0,\"data\":{\"sn\":\"" + Serial() + "\"}}");
                }
                else if (File.Exists(file))
                {
                    body = File.ReadAllBytes(file);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The probe closes its side without reading the answer.
                context.Response.Abort();
            }
        }

        /// <summary>
        /// Stores the one file part of an upload to books or fonts; returns the retcode to answer.
        /// </summary>
        private int Store(HttpListenerRequest request, string path)
        {
            Match boundary = Regex.Match(request.ContentType ?? string.Empty, "boundary=(.+)$");
            MemoryStream data = new MemoryStream();
            request.InputStream.CopyTo(data);
            byte[] bytes = data.ToArray();
            int start = IndexOf(bytes, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
            int end = boundary.Success ? IndexOf(bytes, Encoding.ASCII.GetBytes("\r\n--" + boundary.Groups[1].Value + "--"), start) : -1;
            Match name = Regex.Match(Encoding.UTF8.GetString(bytes, 0, Math.Max(start, 0)), "filename=\"([^\"]+)\"");
            if ((path != "books" && path != "fonts") || start < 4 || end < 0 || !name.Success)
            {
                return 1;
            }
            long used = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
            if (used + end - start > capacity)
            {
                return path == "books" ? 2 : -2;
            }
            Directory.CreateDirectory(Path.Combine(folder, path));
            using (FileStream file = File.Create(Path.Combine(folder, path, Path.GetFileName(name.Groups[1].Value))))
            {
                file.Write(bytes, start, end - start);
            }
            return 0;
        }

        private string Serial()
        {
            string file = Path.Combine(folder, "sn");
            if (!File.Exists(file))
            {
                File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant());
            }
            return File.ReadAllText(file).Trim();
        }

        private static byte[] Json(int retcode)
        {
            return Encoding.UTF8.GetBytes("{\"retcode\":" + retcode + "}");
        }

        private static int IndexOf(byte[] data, byte[] part, int from)
        {
            for (int i = Math.Max(from, 0); i <= data.Length - part.Length; i++)
            {
                int j = 0;
                while (j < part.Length && data[i + j] == part[j])
                {
                    j++;
                }
                if (j == part.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
