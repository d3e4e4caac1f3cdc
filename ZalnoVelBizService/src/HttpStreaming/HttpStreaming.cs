/*
 * Opens a raw TCP connection to the url's host and port on a background thread, sends a
 * hand-written HTTP/1.1 GET and raises DataReveived for each chunk read, flagging the first
 * because it begins with the response header. Connect sets Connecting and starts the thread. Run
 * then raises Connected, the data events and finally Closed when the server ends the stream, or
 * Timeout if connecting takes longer than CONNECT_TIMEOUT. Close clears the shared client field
 * before closing the socket, which lets Run tell a deliberate close from a real failure. Every
 * event is raised on the background thread.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.HttpStreaming
{
    /// <summary>
    /// 数据到达事件参数: a piece of the stream as it arrived; the first piece starts with the
    /// HTTP response header.
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        public byte[] Data { get; set; }
        public int Offset { get; set; }
        public int Length { get; set; }
        public bool FirstEvent { get; set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }

    /// <summary>
    /// HTTP流式连接: a GET to the given url whose response is read as it comes, piece by piece,
    /// until the server closes it or Close is called.
    /// </summary>
    public class HttpStreaming
    {
        private const int CONNECT_TIMEOUT = 10 * 1000;
        private readonly Uri uri;
        private TcpClient client;

        public event EventHandler Connected;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<DataEventArgs> DataReveived;
        public event EventHandler Closed;
        public event EventHandler Timeout;

        public HttpStreaming(string url)
        {
            uri = new Uri(url);
        }

        public bool IsConnected { get; private set; }

        public bool Connecting { get; private set; }

        public void Connect()
        {
            Connecting = true;
            TcpClient tcp = new TcpClient();
            client = tcp;
            // Run is given its own TcpClient, so it keeps using this socket even if client is
            // later replaced; the catch compares the two.
            new Thread(() => Run(tcp)) { IsBackground = true }.Start();
        }

        public void Close()
        {
            TcpClient tcp = client;
            // Cleared before closing, so the exception this close causes in Run finds client !=
            // tcp and is treated as deliberate.
            client = null;
            IsConnected = false;
            Connecting = false;
            if (tcp != null)
            {
                tcp.Close();
            }
        }

        private void Run(TcpClient tcp)
        {
            try
            {
                // If the connect has not finished within 10 s, the socket is closed and only
                // Timeout is raised; IsConnected stays false.
                if (!tcp.ConnectAsync(uri.Host, uri.Port).Wait(CONNECT_TIMEOUT))
                {
                    Connecting = false;
                    tcp.Close();
                    Raise(Timeout, EventArgs.Empty);
                    return;
                }
                Connecting = false;
                IsConnected = true;
                NetworkStream stream = tcp.GetStream();
                // Host uses Authority, so a non-default port is kept, e.g. "host:8080".
                byte[] request = Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Authority
                    + "\r\nConnection: keep-alive\r\n\r\n");
                stream.Write(request, 0, request.Length);
                Raise(Connected, EventArgs.Empty);

                byte[] buffer = new byte[8192];
                bool first = true;
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Copied because buffer is overwritten by the next Read; each event owns its
                    // array, so Offset is 0 and Length equals Data.Length.
                    byte[] data = new byte[read];
                    Buffer.BlockCopy(buffer, 0, data, 0, read);
                    Raise(DataReveived, new DataEventArgs { Data = data, Offset = 0, Length = read, FirstEvent = first });
                    first = false;
                }
                IsConnected = false;
                Raise(Closed, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // A mismatch means Close or another Connect replaced client, so the failure is not
                // logged and Error is not raised.
                bool closedHere = client != tcp;
                IsConnected = false;
                Connecting = false;
                if (closedHere)
                {
                    return;
                }
                GlobalTrace.CommonLog.Error("HttpStreaming " + uri, e);
                Raise(Error, new ErrorEventArgs { Exception = e });
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
