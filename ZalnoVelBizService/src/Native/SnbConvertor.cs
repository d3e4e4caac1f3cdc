/*
 * Wraps a native conversion routine from LibBBConv.dll and relays its progress reports to managed
 * code through a static event. The public ConvertToSnb overload always hands SnbConvtCallbackImpl
 * to the native call. That callback raises OnSnbConvtProgressEvent with the reported integer in
 * SnbConvtEventArgs. The event's accessors update one static handler field shared by every caller,
 * without locks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalnoVel.BizService.Native
{
    public class WIN32ConvertArgs : EventArgs
    {
        public WIN32ConvertMsg Msg { get; set; }
    }



    public class SnbConvertor
    {
        static EventHandler<SnbConvtEventArgs> _onsnbConvtProgressEvent;

        public delegate void SnbConvtCallback(int nValue);

        /// <summary>
        /// [In, Out] on outFilePath lets text that the native code writes into the array be copied
        /// back into the caller's array, with outPathLen passed alongside.
        /// </summary>
        [DllImport("LibBBConv.dll", CharSet = CharSet.Ansi)]
        protected static extern uint ConvertToSnb([In, MarshalAs(UnmanagedType.LPStr)] string strFilePath, [In, Out] char[] outFilePath,
                                                  int outPathLen, int showDlg, int convPdfWay, SnbConvtCallback callback);

        public static uint ConvertToSnb(string strFilePath, char[] outFilePath,
                                        int outPathLen, int showDlg, int convPdfWay)
        {
            return ConvertToSnb(strFilePath, outFilePath, outPathLen, showDlg, convPdfWay, SnbConvtCallbackImpl);
        }

        public static event EventHandler<SnbConvtEventArgs> OnSnbConvtProgressEvent
        {
            add
            {
                EventHandler<SnbConvtEventArgs> comparand;
                EventHandler<SnbConvtEventArgs> onsnbConvtProgressEvent = _onsnbConvtProgressEvent;
                // Compare-and-swap loop: it combines the handlers from a snapshot and stores the
                // result only if the field still holds that snapshot. Otherwise it retries with
                // the newer value, so concurrent subscriptions are not lost.
                do
                {
                    comparand = onsnbConvtProgressEvent;
                    EventHandler<SnbConvtEventArgs> newHandlers = (EventHandler<SnbConvtEventArgs>)Delegate.Combine(comparand, value);
                    onsnbConvtProgressEvent = System.Threading.Interlocked.CompareExchange<EventHandler<SnbConvtEventArgs>>(ref _onsnbConvtProgressEvent, newHandlers, comparand);
                }
                while (onsnbConvtProgressEvent != comparand);
            }
            remove
            {
                EventHandler<SnbConvtEventArgs> comparand;
                EventHandler<SnbConvtEventArgs> onsnbConvtProgressEvent = _onsnbConvtProgressEvent;
                do
                {
                    comparand = onsnbConvtProgressEvent;
                    // Same retry pattern as add. Delegate.Remove yields null once the last handler
                    // is removed, which leaves the field null.
                    EventHandler<SnbConvtEventArgs> newHandlers = (EventHandler<SnbConvtEventArgs>)Delegate.Remove(comparand, value);
                    onsnbConvtProgressEvent = System.Threading.Interlocked.CompareExchange<EventHandler<SnbConvtEventArgs>>(ref _onsnbConvtProgressEvent, newHandlers, comparand);
                }
                while (onsnbConvtProgressEvent != comparand);
            }
        }

        public static void SnbConvtCallbackImpl(int nValue)
        {
            // With no subscribers the progress value is dropped. The sender is null because the
            // event is static.
            if (_onsnbConvtProgressEvent != null)
            {
                _onsnbConvtProgressEvent(null, new SnbConvtEventArgs { Progress = nValue });
            }
        }
    }

    public class SnbConvtEventArgs : EventArgs
    {
        public int Progress { get; set; }
    }
}
