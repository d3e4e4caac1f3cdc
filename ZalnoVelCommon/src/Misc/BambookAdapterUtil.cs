/*
 * Checks, on a background thread, whether a network adapter whose description contains
 * DeviceAdapter is present and, if so, whether a TCP connection to DeviceUrl can be made. Init
 * creates the shared AutoResetEvent and starts the first check, so it must run before
 * CheckNetworkAdapterAsync or Stop. A new check first stops any running one and waits for it to
 * finish. The worker lists the adapters and then retries 2-second connects through TimeOutSocket
 * until one succeeds or stopConnect is set. It reports the outcome through the static OnCheckEnded
 * event as a CheckBB3Result, then signals autoEvent so any waiting caller can go on.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Net.NetworkInformation;
using ZalnoVel.Common.Utils;
namespace ZalnoVel.Common.Misc
{
    public class NetworkAdapterChangedArgs:EventArgs
    {
        public bool LastConntected { get; set; }
        public bool IsConnected { get; set; }
        public bool IsBB3 { get; set; }
    }
    /// <summary>
    /// 连接810的工具类
    /// </summary>
    public class BambookAdapterUtil
    {
        /// <summary>
        /// The device's address, appSettings "DeviceUrl"; a test sets it to a stand-in's.
        /// </summary>
        public static string DeviceUrl = System.Configuration.ConfigurationManager.AppSettings["DeviceUrl"] ?? "http://192.168.250.2:8080";
        /// <summary>
        /// Text in the description of the device's network adapter, appSettings "DeviceAdapter"; Mono
        /// on Linux gives the interface name as the description (e.g. "lo" for a stand-in here).
        /// </summary>
        public static string DeviceAdapter = System.Configuration.ConfigurationManager.AppSettings["DeviceAdapter"] ?? "Bambook";
        /// <summary>
        /// Read by the connect loop in CheckIsBambook3Long before each attempt;
        /// CheckNetworkAdapterAsync and Stop set it to end that loop, and a new check clears it.
        /// </summary>
        private static bool stopConnect = false;
        /// <summary>
        /// Non-null while a worker thread is running; SignalCheckEned clears it, and
        /// CheckNetworkAdapterAsync uses it to decide whether to wait.
        /// </summary>
        static Thread checkBB3Thread = null;
        /// <summary>
        /// The {0} placeholder receives the device URI's authority. The request is written once
        /// after connecting, and no reply is read.
        /// </summary>
        const string helloHTTPHeader = "GET /hello HTTP/1.1\r\nHost: {0}\r\n\r\n\r\n";
        /// <summary>
        /// True when no check is running. It is guarded by check_sync_obj, and Stop reads it to
        /// decide whether to block.
        /// </summary>
        static bool checkEnded = true;
        /// <summary>
        /// Raised on the worker thread with a null sender and a CheckBB3Result as the args.
        /// </summary>
        public static event EventHandler OnCheckEnded;
        /// <summary>
        /// The worker sets this at the end of every path, and CheckNetworkAdapterAsync and Stop
        /// block on it. As an AutoResetEvent it releases one waiter and then resets.
        /// </summary>
        static AutoResetEvent autoEvent;
        public static void Init()
        {
            autoEvent = new AutoResetEvent(false);
            CheckNetworkAdapterAsync();
        }

        /// <summary>
        /// Clears the thread reference and marks the check ended before raising OnCheckEnded, so
        /// handlers already see no check running. The caller sets autoEvent after this returns.
        /// </summary>
        private static void SignalCheckEned( bool success, bool connected, bool isBB3)
        {
            
            checkBB3Thread = null;
            SetCheckStatus(true);
            if (OnCheckEnded != null)
                OnCheckEnded(null, new CheckBB3Result() { Success = success, IsBB3 = isBB3, IsConnected = connected });
        }
        static Object check_sync_obj = new Object();
        /// <summary>
        /// If a worker exists, this blocks until it reaches autoEvent.Set. On the connect path that
        /// is only after the current connect attempt, of up to 2000 ms, returns.
        /// </summary>
        public static void CheckNetworkAdapterAsync()
        {
            if (checkBB3Thread != null)
            {
                stopConnect = true;
                autoEvent.WaitOne();
            }
            // A new check starts with no stop request and no signal left by an earlier check that
            // nobody waited for.
            stopConnect = false;
            autoEvent.Reset();
            checkBB3Thread = new Thread(new ThreadStart(CheckingBB3ThreadProc));
            checkBB3Thread.Start();
        }
        /// <summary>
        /// 阻塞调用
        /// </summary>
        public static void Stop()
        {
            // Blocks only while a check is still running and returns at once otherwise.
            if (!GetCheckStatus())
            {
                stopConnect = true;
                autoEvent.WaitOne();
            }
        }


        private static bool GetCheckStatus()
        {
            bool ret = false;
            lock (check_sync_obj)
            {
                ret = checkEnded;
            }
            return ret;
        }
        private static void SetCheckStatus(bool status)
        {
            lock(check_sync_obj)
            {
                checkEnded = status;
            }
        }

        private static void CheckingBB3ThreadProc()
        {
            // Marks the check as running. Until this line executes, GetCheckStatus still returns
            // the value left by the previous check.
            SetCheckStatus(false);
            // Up to five attempts to list adapters, with no delay between them.
            int retryConter = 5;
            
            NetworkInterface[] interfaces = null;
            do
            {
                try
                {
                    interfaces = NetworkInterface.GetAllNetworkInterfaces();
                }
                catch (Exception)
                {
                }
                --retryConter;
                
            } while (interfaces == null && retryConter != 0);
            // All attempts failed, so the result is Success false with both other flags false.
            if (interfaces == null)
            {//has no netinterface
                SignalCheckEned( false, false, false);
                autoEvent.Set();
                return;
            }

            bool hasBambook = false;
            // Contains is an ordinal, case-sensitive substring test on each adapter's Description.
            foreach (NetworkInterface adapter in interfaces)
            {
                if (adapter.Description.Contains(DeviceAdapter))
                {
                    hasBambook = true;
                    break;
                }
            }
            // The adapter lists fine but no description matches: Success true, IsConnected and
            // IsBB3 false.
            if (!hasBambook)
            {
                SignalCheckEned( true, false, false);
                autoEvent.Set();
                return;
            }


            // Only this path contacts the device, and it can block until a connection succeeds or
            // a stop is requested.
            bool isBB3 = CheckIsBambook3Long();
            SignalCheckEned( true, true, isBB3);
            checkBB3Thread = null;
            autoEvent.Set();
            
        }
        /// <summary>
        /// Returns true once a connection is made, even if writing the hello request fails, and
        /// false when stopConnect ends the loop first. DeviceUrl's host must be an IP literal,
        /// because it goes through IPAddress.Parse.
        /// </summary>
        private static bool CheckIsBambook3Long()
        {
            Uri device = new Uri(DeviceUrl);
            IPEndPoint ipe = new IPEndPoint(IPAddress.Parse(device.Host), device.Port);
           
            TimeOutSocket timeOutSocket = new TimeOutSocket();
            TcpClient tcpClient = null;
            // A failed or timed-out connect throws and is caught below, so the loop retries at
            // once. The up-to-2000 ms wait inside Connect is the only pacing.
            while (!stopConnect && tcpClient == null)
            {
                try
                {
                    tcpClient = timeOutSocket.Connect(ipe, 2000);
                    if (tcpClient != null)
                    {
                        try
                        {
                            // Authority is the host, plus the port when the port is not the
                            // scheme's default.
                            byte[] out_buffer = System.Text.Encoding.UTF8.GetBytes(string.Format(helloHTTPHeader, device.Authority));
                           
                            NetworkStream ns = tcpClient.GetStream();
                            
                            ns.Write(out_buffer, 0, out_buffer.Length);
                            ns.Close();
                        }
                        catch(Exception)
                        {

                        }
                        tcpClient.Close();
                        return true;
                    }
            
                }
                catch (Exception)
                {
                }
            }
            if (tcpClient == null)
            {
                return false;
            }
            tcpClient.Close();
            return true;
        }
        /// <summary>
        /// Resolves server through DNS and tries each resolved address in turn. Returns the first
        /// connected socket, or null when no address connects.
        /// </summary>
        private static Socket ConnectSocket(string server, int port)
        {
            Socket s = null;
            IPHostEntry hostEntry = null;
            // Get host related information.
            hostEntry = Dns.GetHostEntry(server);

            // Loop through the AddressList to obtain the supported AddressFamily. This is to avoid
            // an exception that occurs when the host IP Address is not compatible with the address family
            // (typical in the IPv6 case).
            foreach (IPAddress address in hostEntry.AddressList)
            {
                IPEndPoint ipe = new IPEndPoint(address, port);
                Socket tempSocket =
                    new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                try
                {
                    tempSocket.Connect(ipe);
                    
                }
                catch (Exception)
                {
                    continue;
                }
                if (tempSocket.Connected)
                {
                    s = tempSocket;
                    break;
                }
                else
                {
                    continue;
                }
            }
            return s;
        }
    }

    /// <summary>
    /// Puts a time limit on TcpClient.BeginConnect. Each Connect call resets the event and the
    /// stored error first, so one instance can be reused across attempts, as the connect loop does.
    /// </summary>
    public class TimeOutSocket
    {
        /// <summary>
        /// Set by the callback when the connect attempt completes, whether it succeeded or failed.
        /// </summary>
        private ManualResetEvent TimeoutObject = new ManualResetEvent(false);
        private bool IsConnectionSuccessful = false;
        private Exception socketexception = null;
        private TcpClient tcpclient;


        /// <summary>
        /// Returns the connected client, or rethrows the error recorded by the callback, or closes
        /// the client and throws TimeoutException when nothing completes within timeoutMSec.
        /// </summary>
        public TcpClient Connect(IPEndPoint remoteEndPoint, int timeoutMSec)
        {
            GlobalTrace.CommonLog.Info(string.Format("try connect {0}:{1}", remoteEndPoint.Address, remoteEndPoint.Port));
            TimeoutObject.Reset();
            socketexception = null;

            String serverip = Convert.ToString(remoteEndPoint.Address);
            int serverport = remoteEndPoint.Port;
            tcpclient = new TcpClient();

            // Passes this instance as the async state, and the callback reaches the fields through
            // it.
            tcpclient.BeginConnect(serverip, serverport, new AsyncCallback(CallBackMethod), this);
            if (TimeoutObject.WaitOne(timeoutMSec, false))
            {
                if (IsConnectionSuccessful)
                {
                    return tcpclient;
                }
                else
                {
                    if (socketexception != null)
                        throw socketexception;
                    else
                        throw new SocketException((int)SocketError.Success);
                }
            }
            else
            {
                // Closes the client so the pending attempt ends before the timeout is reported.
                tcpclient.Close();
                throw new TimeoutException("TimeOut Exception");
            }

        }

        private void CallBackMethod(IAsyncResult asyncresult)
        {
            // The state is the instance passed by Connect.
            TimeOutSocket tos = asyncresult.AsyncState as TimeOutSocket;
            try
            {
                tos.IsConnectionSuccessful = false;
                // When Client is null, EndConnect is skipped, so success stays false and no
                // exception is recorded.
                if (tos.tcpclient.Client != null)
                {
                    tos.tcpclient.EndConnect(asyncresult);
                    tos.IsConnectionSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                tos.IsConnectionSuccessful = false;
                tos.socketexception = ex;
            }
            finally
            {
                // connection completes and  signals waiting threads.
                tos.TimeoutObject.Set();
            }
        }


    }
    /// <summary>
    /// Success is false only when adapters could not be listed. IsConnected is true when a matching
    /// adapter was found, and IsBB3 holds the connect probe's result.
    /// </summary>
    public class CheckBB3Result : EventArgs
    {
        public bool Success { get; set; }
        public bool IsBB3 { get; set; }
        public bool IsConnected { get; set; }
    }
}
