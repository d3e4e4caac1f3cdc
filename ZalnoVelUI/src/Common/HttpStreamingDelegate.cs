/*
 * Bridges a browser page's script to a native HTTP streaming connection. Init creates the single
 * instance and installs it as the WebBrowser's scripting object, so the page calls its public
 * methods to open, connect and close a stream and to start book or font uploads. Stream events go
 * back to the page by calling named page functions such as pc_streaming_callback, always on the UI
 * thread through InvokeScript. Only one stream exists at a time; StreamingInit replaces it and
 * moves the event handlers to the new one. Init must run before GetInstance, and after UnInit
 * script calls are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using ZalnoVel.BizService.HttpStreaming;
using static ZalnoVel.Common.Utils.GlobalTrace;
using ZalnoVel.BizService.ThreadPool;
using System.Threading;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService;
using ZalnoVel.Common.Datas;
using ZalnoVel.BizService.Native;
using System.Text;
using HttpStreaming = ZalnoVel.BizService.HttpStreaming.HttpStreaming;

namespace ZalnoVel.UI.Common
{
    /// <summary>
    /// HTTP流式传输的代理类，向网页提供可调用的方法
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class HttpStreamingDelegate
    {
        /// <summary>
        /// The one instance set by Init; the attach and detach helpers reach the stream through
        /// this field, so Init must have created it before any stream is set up.
        /// </summary>
        private static HttpStreamingDelegate httpDelegate;
        /// <summary>
        /// Null until the page calls StreamingInit; closing the stream does not set it back to
        /// null.
        /// </summary>
        private HttpStreaming streaming;
        /// <summary>
        /// Target of every script call; once UnInit clears it, InvokeScript skips the call and
        /// returns null.
        /// </summary>
        System.Windows.Controls.WebBrowser webBrowser;
        public static HttpStreamingDelegate GetInstance()
        {
            // Throws instead of creating an instance, because an instance is only usable after
            // Init has bound it to a browser.
            if (httpDelegate == null)
            {
                throw new Exception("Use uninitialized HttpStreamingDelegate instance.");
            }
            return httpDelegate;
        }
        public static void Init(System.Windows.Controls.WebBrowser browser)
        {
            httpDelegate = new HttpStreamingDelegate();
            httpDelegate.webBrowser = browser;
            // Setting ObjectForScripting exposes this object's public methods to the page's
            // script, which the ComVisible attribute on the class allows.
            browser.ObjectForScripting = httpDelegate;
        }
        public static void UnInit()
        {
            if (httpDelegate != null)
            {
                // Only the browser link is cut and the stream closed; httpDelegate and streaming
                // keep their references.
                httpDelegate.webBrowser = null;
                if (httpDelegate.streaming != null)
                {
                    // Handlers are removed before Close, so no event the stream raises while
                    // closing is forwarded to the page.
                    httpDelegate.DeAttachStreamingEvents();
                    httpDelegate.streaming.Close();
                }
            }
        }
        /// <summary>
        /// Called once for each new stream from StreamingInit; a second call on the same stream
        /// would forward every event twice.
        /// </summary>
        private void AttachStreamingEvents()
        {
            httpDelegate.streaming.Connected += streaming_Connected;
            httpDelegate.streaming.Error += streaming_Error;
            httpDelegate.streaming.DataReveived += streaming_DataReveived;
            httpDelegate.streaming.Closed += streaming_Closed;
            httpDelegate.streaming.Timeout += streaming_Timeout;
        }
        private void DeAttachStreamingEvents()
        {
            httpDelegate.streaming.Connected -= streaming_Connected;
            httpDelegate.streaming.Error -= streaming_Error;
            httpDelegate.streaming.DataReveived -= streaming_DataReveived;
            httpDelegate.streaming.Closed -= streaming_Closed;
            httpDelegate.streaming.Timeout -= streaming_Timeout;
        }

        private void streaming_Closed(object sender, EventArgs e)
        {
            this.CallJsConnectionClosed();
        }

        private void streaming_Timeout(object sender, EventArgs e)
        {
            this.CallJsStreamingTimeout();
        }

        private void streaming_DataReveived(object sender, DataEventArgs e)
        {
            string data = Encoding.UTF8.GetString(e.Data, e.Offset, e.Length);
            // Only the first chunk carries the response status line and headers, so only that
            // chunk is trimmed.
            if (e.FirstEvent)
            {
                data = TrimHttpHeader(e, data);
            }
            CallJsStreamingCallback(data);
        }

        private static string TrimHttpHeader(DataEventArgs e, string data)
        {
            try
            {
                // Example: "HTTP/1.1 200 OK\r\nA: b\r\n\r\n{x}" gives "{x}"; the +4 skips the
                // blank-line separator itself.
                int headEndIndex = data.IndexOf("\r\n\r\n");
                if (headEndIndex >= 0)
                {
                    return data.Substring(headEndIndex + 4);
                }
                else
                {
                    // If the first chunk holds no blank line, the whole chunk is dropped and the
                    // page receives an empty string.
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                CommonLog.Info(string.Format("TrimHttpHeader Error:data=", data), ex);
                return "";
            }
        }

        private void streaming_Error(object sender, ErrorEventArgs e)
        {
            // The exception is only logged; the page is told that an error happened, not what it
            // was.
            CommonLog.Error("Http Streaming Error:", e.Exception);
            this.CallJsStreamingError();
        }
        private void CallJsConnectionClosed()
        {
            this.InvokeScript("pc_connection_closed");
        }
        private void CallJsStreamingCallback(string data)
        {
            // The decoded text is the single argument passed to pc_streaming_callback.
            this.InvokeScript("pc_streaming_callback", data);
        }
        private void CallJsStreamingError()
        {
            this.InvokeScript("pc_streaming_error");
        }
        private void streaming_Connected(object sender, EventArgs e)
        {
            this.InvokeScript("pc_streaming_connected");
        }
        private void CallJsStreamingTimeout()
        {
            this.InvokeScript("pc_streaming_timeout");
        }
        //暴露给网页的方法

        public void StreamingInit(string url)
        {
            // Any existing stream is detached and then closed before being replaced, so its late
            // events cannot reach the page.
            if (this.streaming != null)
            {
                this.DeAttachStreamingEvents();
                this.streaming.Close();
            }
            this.streaming = new HttpStreaming(url);
            this.AttachStreamingEvents();
        }

        public int StreamingConnect()
        {
            // Return codes: 0 means Connect was called, -1 no stream yet, -2 already connecting,
            // -3 already connected; -4 is reached only if neither flag reads true when rechecked.
            if (this.streaming != null && !this.streaming.IsConnected && !this.streaming.Connecting)
            {
                this.streaming.Connect();
                return 0;
            }
            if (this.streaming == null)
            {
                return -1;
            }
            if (this.streaming.Connecting)
            {
                return -2;
            }
            if (this.streaming.IsConnected)
            {
                return -3;
            }
            return -4;
        }
        public void StreamingClose()
        {            
            if (this.streaming != null)
            {
                // Closes before detaching, so any event raised during Close still reaches the
                // page; the stream object is kept, not set to null.
                this.streaming.Close();
                DeAttachStreamingEvents();
            }
        }
        public void UploadBooks(string noConvertFileExts, CONVPDF pdfConv, string uploadUrl, int uploadLimit = 30)
        {
            // Runs on a pool thread, then builds the dialog synchronously on the UI thread and
            // notifies the page once UploadFile returns; the pool thread waits until then.
            DelegateWork work = new DelegateWork(() =>
            {
                List<string> fileExts = new List<string>();
                if (!string.IsNullOrEmpty(noConvertFileExts))
                {
                    try
                    {
                        // Example: "PDF,Epub" becomes ["pdf","epub"]; entries are not trimmed, so
                        // "pdf, epub" keeps " epub".
                        fileExts = noConvertFileExts.ToLower().Split(',').ToList();
                    }
                    catch (Exception ex)
                    {
                        fileExts = new List<string>();
                    }
                }

                // snb is always in the list, even when the page passes nothing, and is added only
                // once.
                if (!fileExts.Contains("snb"))
                {
                    fileExts.Add("snb");
                }

                UIDispatcher.Invoke_Syn(() =>
                {
                    UploadFileDialog dialog = new UploadFileDialog(fileExts, pdfConv, uploadUrl, uploadLimit);
                    dialog.UploadFile(pdfConv);
                    
                    this.InvokeScript("pc_upload_books_complete");
                });
            });
            ThreadPoolUtils.AddToCommon(work);
        }

        public void UploadFonts(string uploadUrl)
        {
            DelegateWork work = new DelegateWork(() =>
            {
                // Unlike UploadBooks, the dialog is posted asynchronously, so the pool work ends
                // at once; the page is notified after ShowWindowAnimation returns.
                UIDispatcher.Invoke_Asyn(() =>
                {                    
                    UploadFontDialog dialog = new UploadFontDialog(uploadUrl);                                 
                    dialog.ShowWindowAnimation(true);         
                    this.InvokeScript("pc_upload_font_complete");
                });
            });

            ThreadPoolUtils.AddToCommon(work);
        }

        /// <summary>
        /// Parsed from ApiPoolData.Version on first use and cached after that.
        /// </summary>
        private Version appVersion = null;
        public string PCClientVersion()
        {
            if (appVersion == null)
            {
                appVersion = new Version(ApiPoolData.Version);
            }
            return appVersion.ToString(3);
        }

        /// <summary>
        ///  弹出新窗口的方法
        /// </summary>
        /// <param name="url">跳转的URL</param>
        public void NewWindow(string url)
        {
            try
            {
                Uri uri;
                // Only absolute http or https URLs are opened, by the system's default handler;
                // anything else, such as relative paths or file URLs, is silently ignored.
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                CommonLog.Info("error occurred in HttpStreamingDelegate.NewWindow", ex);
            }
        }

        /// <summary>
        /// Runs the named page function on the UI thread and waits for it, returning its result, or
        /// null when the browser is gone or the call fails with a disposed, invalid-operation or
        /// COM error, which is logged. Other exceptions propagate. The elapsed time is written to
        /// the console.
        /// </summary>
        private object InvokeScript(string scriptName)
        {
            object ret = null;
            DateTime start = DateTime.Now;
            UIDispatcher.Invoke_Syn(() =>
            {
                if (webBrowser != null)
                {
                    try
                    {
                        ret = webBrowser.InvokeScript(scriptName);
                    }
                    catch (ObjectDisposedException ex)
                    {
                        CommonLog.Error(string.Format("ObjectDisposedException in InvokeScript"), ex);
                    }
                    catch (InvalidOperationException ex)
                    {
                        CommonLog.Error(string.Format("InvalidOperationException in InvokeScript"), ex);
                    }
                    catch (COMException ex)
                    {
                        CommonLog.Error(string.Format("COMException in InvokeScript,The script function {0} does not exist maybe.", scriptName), ex);
                    }
                }
            });
            TimeSpan span = (DateTime.Now - start);
            Console.WriteLine("{0} func excute {1}ms", scriptName, span.TotalMilliseconds);
            return ret;
        }
        /// <summary>
        /// Same as the overload without arguments, except that args are passed to the script
        /// function.
        /// </summary>
        private object InvokeScript(string scriptName, params object[] args)
        {
            object ret = null;
            DateTime start = DateTime.Now;
            UIDispatcher.Invoke_Syn(() =>
            {
                if (webBrowser != null)
                {
                    try
                    {
                        ret = webBrowser.InvokeScript(scriptName, args);
                    }
                    catch (ObjectDisposedException ex)
                    {
                        CommonLog.Error(string.Format("ObjectDisposedException in InvokeScript"), ex);
                    }
                    catch (InvalidOperationException ex)
                    {
                        CommonLog.Error(string.Format("InvalidOperationException in InvokeScript"), ex);
                    }
                    catch (COMException ex)
                    {
                        CommonLog.Error(string.Format("COMException in InvokeScript,The script function {0} does not exist maybe.", scriptName), ex);
                    }
                }
            });
            TimeSpan span = (DateTime.Now - start);
            Console.WriteLine("{0} func excute {1}ms", scriptName, span.TotalMilliseconds);
            return ret;
        }
    }
}
