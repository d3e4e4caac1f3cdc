/*
 * Runs book conversion in a separate helper program and turns its reports into events.
 * StartConvert launches the helper from this assembly's folder and hands it the book list in one
 * of two ways. When a window handle is given, the list goes over an inheritable anonymous pipe and
 * the handle is passed on the command line. When the handle is zero, the list goes over redirected
 * standard input, and each output line is parsed by pipeClient_OutputDataReceived and fed to
 * HwndSourceHook. HwndSourceHook raises OnWIN32ConvertMsg for the four known message ids, and a
 * non-zero exit raises OnConvertExited. Only one helper is tracked at a time: pipeClient holds it,
 * and Abort kills and forgets it before a new one starts.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.Native
{
    public class SnbConvertManager
    {
        /// <summary>
        /// Message ids matched by HwndSourceHook, which copies the matching one into
        /// WIN32ConvertMsg.Msg, so they must agree with the ids the helper sends.
        /// </summary>
        internal const int WIN32_CONVERT_ALLDONE = 2031;
        internal const int WIN32_CONVERT_DONE = 2032;
        internal const int WIN32_CONVERT_PROGRESS = 2033;
        internal const int WIN32_CONVERT_START = 2034;

        /// <summary>
        /// The helper currently tracked, or null; StartConvert replaces it and Abort clears it.
        /// </summary>
        Process pipeClient = null;

        /// <summary>
        /// Created on first access and shared afterwards, so event subscribers and StartConvert
        /// work on the same object.
        /// </summary>
        public static SnbConvertManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SnbConvertManager();
                }

                return _instance;
            }
        }
        private static SnbConvertManager _instance = null;

        /// <summary>
        /// 开始一个书籍的转换任务
        /// </summary>
        /// <param name="bookfiles">目标书籍的路径</param>
        public void StartConvert(string bookfiles, IntPtr MsgHwnd, int pdfConvArg)
        {
            // Stops any earlier helper first, so its exit and messages are not mixed with the new
            // job.
            Abort();
            pipeClient = new Process();
            // Exited is only raised because EnableRaisingEvents is set further down.
            pipeClient.Exited += new EventHandler(pipeClient_Exited);
            // Beside this assembly, as ServiceChecker finds it; Mono looks for a bare name only in the
            // current folder.
            pipeClient.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ZalnoVelHelper.exe");
            // Out direction: this side only writes the book list. The client handle is inheritable
            // so the child can use it from the handle string on its command line.
            using (AnonymousPipeServerStream pipeServer =
                new AnonymousPipeServerStream(PipeDirection.Out, HandleInheritability.Inheritable))
            {
                // Show that anonymous pipes do not support message mode.
                Console.WriteLine("Current TransmissionMode: {0}.",
                    pipeServer.TransmissionMode);
                try
                {
                    // Set the read mode to Message if the current mode is Byte.
                    Console.WriteLine("Setting ReadMode to \"Message\".");    
                    pipeServer.ReadMode = PipeTransmissionMode.Message;
                }
                // Catch the exception thrown when trying to set the ReadMode
                // property of an anonymous pipe.
                catch (NotSupportedException nse)
                {
                    Console.WriteLine("EXCEPTION: {0}", nse.Message);
                }
                // Arguments are the pipe handle string, the window handle as a number (0 when
                // there is none) and pdfConvArg, in that order after "-bookconv".
                pipeClient.StartInfo.Arguments = 
                        string.Format("-bookconv {0} {1} {2}",
                            pipeServer.GetClientHandleAsString(), 
                            MsgHwnd, 
                            pdfConvArg);

                // Redirecting standard input and output requires UseShellExecute to be false.
                pipeClient.StartInfo.UseShellExecute = false;
                pipeClient.EnableRaisingEvents = true;
                // With no window to post to (as on Linux), the helper reads the list on its standard
                // input, since Mono does not hand the pipe on to a child, and writes each message
                // to its standard output as a line "msg wParam lParam".
                bool noWindow = MsgHwnd == IntPtr.Zero;
                pipeClient.StartInfo.RedirectStandardInput = noWindow;
                pipeClient.StartInfo.RedirectStandardOutput = noWindow;
                pipeClient.OutputDataReceived += pipeClient_OutputDataReceived;
                pipeClient.Start();
                // Releases this process's copy of the client end once the child has inherited it;
                // without this the server end would not notice when the helper closes its end.
                pipeServer.DisposeLocalCopyOfClientHandle();
                if (noWindow)
                {
                    // Asynchronous reading starts before the list is written, so reports arrive as
                    // lines through pipeClient_OutputDataReceived on another thread while the
                    // helper runs.
                    pipeClient.BeginOutputReadLine();
                    // Disposing the writer closes the helper's standard input, which marks the end
                    // of the single-line list.
                    using (StreamWriter input = new StreamWriter(pipeClient.StandardInput.BaseStream))
                    {
                        input.WriteLine(bookfiles);
                    }
                    // The pipe is not used in this mode; leaving the using block disposes it.
                    return;
                }

                try
                {
                    // Disposing the writer closes the pipe, so the helper reaches end of stream
                    // after the one line. A broken pipe, for example when the helper is already
                    // gone, lands in the IOException handler and is only printed.
                    using (StreamWriter sw = new StreamWriter(pipeServer))
                    {
                        // Send the book list to the helper process.
                        sw.AutoFlush = true;
                        sw.WriteLine(bookfiles);
                    }
                }
                // Catch any exception that might occur.
                catch (IOException e)
                {
                    Console.WriteLine("ERROR: {0}", e.Message);
                }
            }
        }

        void pipeClient_Exited(object sender, EventArgs e)
        {
            var process = sender as Process;

            // Unsubscribes so that one process object runs this handler at most once.
            process.Exited -= new EventHandler(pipeClient_Exited);
            // Exit code zero counts as a normal finish and raises nothing. Any other code raises
            // OnConvertExited with a null sender; a kill from Abort raises nothing because Abort
            // removes the handler first.
            if (process.ExitCode == 0)
            {
                return;
            }
            if(this.OnConvertExited != null)
                this.OnConvertExited(null, EventArgs.Empty);
        }

        /// <summary>
        /// Hands a message line of the helper's output to HwndSourceHook, as the window would.
        /// </summary>
        void pipeClient_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Data is null when the output ends; it becomes an empty string, splits into one part
            // and is ignored. Example: "2033 1 50" gives msg 2033, wParam 1 and lParam 50, which
            // becomes a progress report with value 50 for book index 1.
            string[] parts = (e.Data ?? string.Empty).Split(' ');
            int msg, wParam, lParam;
            bool handled = false;
            // Only lines of exactly three space-separated integers are passed on; any other text
            // the helper prints is dropped.
            if (parts.Length == 3 && int.TryParse(parts[0], out msg) && int.TryParse(parts[1], out wParam) && int.TryParse(parts[2], out lParam))
            {
                HwndSourceHook(msg, (IntPtr)wParam, (IntPtr)lParam, ref handled);
            }
        }

        /// <summary>
        /// 拦截Win32消息
        /// </summary>
        /// <param name="win32Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        public IntPtr HwndSourceHook(int win32Msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // 消息格式
            WIN32ConvertMsg retMsg = new WIN32ConvertMsg();
            retMsg.Msg = 0;
            // Unknown ids leave Msg at zero, so nothing is raised and handled keeps its value.
            switch (win32Msg)
            {
                case WIN32_CONVERT_PROGRESS:
                    retMsg.Msg = WIN32_CONVERT_PROGRESS;
                    retMsg.BookIndex = (int)wParam;
                    retMsg.Progress = (int)lParam;
                    break;
                case WIN32_CONVERT_ALLDONE:
                    retMsg.Msg = WIN32_CONVERT_ALLDONE;
                    break;
                case WIN32_CONVERT_DONE:
                    retMsg.Msg = WIN32_CONVERT_DONE;
                    retMsg.BookIndex = (int)wParam;
                    retMsg.RetCode = (int)lParam;
                    break;
                case WIN32_CONVERT_START:
                    retMsg.Msg = WIN32_CONVERT_START;
                    retMsg.BookIndex = (int)wParam;
                    break;
            }

            if (retMsg.Msg != 0)
            {
                // handled is set only when there is a subscriber, so with no listener the message
                // stays unhandled for other hooks. The return value is always zero.
                if (this.OnWIN32ConvertMsg != null)
                {
                    handled = true;
                    this.OnWIN32ConvertMsg(null, new WIN32ConvertArgs{Msg = retMsg});
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 回调事件定义
        /// </summary>
        public event EventHandler<WIN32ConvertArgs> OnWIN32ConvertMsg;
        public event EventHandler OnConvertExited;

        /// <summary>
        /// Removes the exit handler before killing, so an abort never raises OnConvertExited. A
        /// helper that has already exited is only dropped, without Kill or Close.
        /// </summary>
        internal void Abort()
        {
            if (pipeClient == null)
            {
                return;
            }
            pipeClient.Exited -= new EventHandler(pipeClient_Exited);
            if (!pipeClient.HasExited)
            {
                pipeClient.Kill();
                pipeClient.Close();
            }
            pipeClient = null;
        }
    }
}
