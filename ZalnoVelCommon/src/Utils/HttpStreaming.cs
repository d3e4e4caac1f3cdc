using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Windows.Threading;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// 操作HttpStreaming的工具类.
    /// </summary>
    public class HttpStreaming
    {
        /// <summary>
        /// 主线程队列,以便异步线程操作UI.
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// stream server连接超时时的Act
        /// </summary>
        public Action ConnectTimeOutAct { get; set; }

        /// <summary>
        /// 服务器数据读取结束、连接关闭时触发的Act
        /// </summary>
        public Action ConnectionClosedAct { get; set; }

        /// <summary>
        /// 执行结果的回调函数.
        /// </summary>
        public Action<string> StreamingCallback { get; set; }

        /// <summary>
        /// 初始化 HttpStreaming 的新实例.
        /// </summary>
        /// <param name="dispatcher">主线程队列</param>
        /// <param name="streamingUrl">stream server地址</param>
        public HttpStreaming(Dispatcher dispatcher, string streamingUrl)
        {
            this.dispatcher = dispatcher;
            this.streamingUrl = streamingUrl;
        }

        /// <summary>
        /// 流式框架表示完成状态的字符串
        /// </summary>
        private const string COMPLETE_FLAG = "\"retcode\":0});";

        /// <summary>
        /// 读取数据的缓冲区
        /// </summary>
        private char[] buffer = new char[1024];

        /// <summary>
        /// 对应stream server url
        /// </summary>
        private string streamingUrl = string.Empty;

        /// <summary>
        /// 设置stream server地址
        /// </summary>
        /// <param name="url">服务器地址</param>
        public void SetStreamingUrl(string url)
        {
            // The new url takes effect only on the next Start.
            this.streamingUrl = url;
        }

        /// <summary>
        /// 开始进行HttpStreaming取值
        /// </summary>
        /// <param name="connectTimeout">连接HttpStreaming的超时时间</param>
        public void Start(int connectTimeout)
        {
            Uri serverUrl = null;
            // A null, empty or relative url throws before any request is created.
            if (string.IsNullOrEmpty(streamingUrl) || !Uri.TryCreate(streamingUrl, UriKind.Absolute, out serverUrl))
            {
                throw new ArgumentException("Please provide correct streaming url");
            }

            HttpWebRequest req;

            try
            {
                req = (HttpWebRequest)WebRequest.Create(serverUrl);
                bool connectionClosed = false;

                req.Timeout = connectTimeout;
                // Only the connect phase is bounded by connectTimeout. Reads never time out, so a
                // long idle stream is not cut off.
                req.ReadWriteTimeout = Timeout.Infinite;
                req.AllowWriteStreamBuffering = false;

                // The callback runs on a thread-pool thread, and Start returns without waiting.
                // That is why all handler calls are marshalled through dispatcher.
                var asyncResult = req.BeginGetResponse(callback =>
                {
                    try
                    {
                        var encode = System.Text.Encoding.GetEncoding("utf-8");
                        var req1 = callback.AsyncState as HttpWebRequest;

                        var resp = req1.EndGetResponse(callback) as HttpWebResponse;
                        try
                        {
                            var sr = new StreamReader(resp.GetResponseStream(), encode);
                            int read = 0;
                            var buff = new StringBuilder();
                            // The shared buffer is reused by every Start, so concurrent Starts on
                            // one instance would share it.
                            while ((read = sr.Read(buffer, 0, 1024)) > 0)
                            {
                                // Read may fill fewer than 1024 slots, but this string always
                                // takes the whole buffer. Zeroing every slot afterwards and
                                // trimming '\0' keeps stale characters out. For example, a read of
                                // 10 chars gives 1024 chars here, and the 1014 trailing '\0' are
                                // trimmed away.
                                var responseData = new string(buffer);
                                for (int i = buffer.Length - 1; i >= 0; i--)
                                {
                                    buffer[i] = '\0';
                                }

                                buff.Append(responseData.Trim('\0'));
                                // Each message ending with COMPLETE_FLAG is delivered on its own,
                                // even when the flag lands in the middle of a chunk.
                                int flagIndex;
                                while ((flagIndex = buff.ToString().IndexOf(COMPLETE_FLAG, StringComparison.Ordinal)) >= 0)
                                {
                                    string response = buff.ToString(0, flagIndex + COMPLETE_FLAG.Length);
                                    // Removing each delivered message leaves the start of the next
                                    // message in place.
                                    buff.Remove(0, flagIndex + COMPLETE_FLAG.Length);
                                    if (StreamingCallback != null && !string.IsNullOrEmpty(response))
                                    {
                                        // Invoke is synchronous, so reading pauses until the UI
                                        // handler returns.
                                        dispatcher.Invoke(() => StreamingCallback(response));
                                    }
                                }
                            }
                            // This is reached only when Read returns 0, meaning the server ended
                            // the stream. An IOException while reading or a failure to get the
                            // stream also sets it; other exceptions leave it false, so
                            // ConnectionClosedAct is not raised.
                            connectionClosed = true;
                        }
                        catch (IOException)
                        {
                            connectionClosed = true;
                        }
                        catch (System.OutOfMemoryException)
                        {
                        }
                        finally
                        {
                            resp.Close();
                        }
                    }
                    catch (SocketException e)
                    {
                        if (e != null && e.SocketErrorCode == SocketError.TimedOut && ConnectTimeOutAct != null)
                        {
                            dispatcher.Invoke(() => ConnectTimeOutAct.Invoke());
                        }
                    }
                    catch (WebException e)
                    {
                        // Any other failure to get the stream (an error status, a refused
                        // connection) is told as a closed connection; the abort after a timeout and
                        // a connect timeout are told as the timeout alone.
                        connectionClosed = e.Status != WebExceptionStatus.RequestCanceled;
                        if (e.InnerException != null)
                        {
                            // A connect timeout usually arrives as a WebException wrapping the
                            // SocketException. Only the TimedOut code raises ConnectTimeOutAct.
                            var socketException = e.InnerException as SocketException;
                            if (socketException != null && socketException.SocketErrorCode == SocketError.TimedOut && ConnectTimeOutAct != null)
                            {
                                connectionClosed = false;
                                dispatcher.Invoke(() => ConnectTimeOutAct.Invoke());
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (System.OutOfMemoryException)
                    {
                    }
                    catch (Exception)
                    {
                    }

                    //服务器数据读取结束后产生这个回调
                    if (connectionClosed && ConnectionClosedAct != null)
                    {
                        dispatcher.Invoke(() => ConnectionClosedAct.Invoke());
                    }
                    
                }, req);

                ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, (state, timedOut) =>
                {
                    if (timedOut)
                    {
                        ((HttpWebRequest)state).Abort();
                        if (ConnectTimeOutAct != null)
                        {
                            dispatcher.Invoke(() => ConnectTimeOutAct.Invoke());
                        }
                    }
                }, req, connectTimeout, true);
            }
            catch (WebException)
            {
            }
        }
    }
}
