/*
 * Looks up an application resource by key on the UI thread and returns it as text, or an empty
 * string when it cannot.
 */
using System;
using System.Windows;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// Common utils functions
    /// </summary>
    public class StringUtils
    {
        public static String GetStringByID(string id)
        {
            String rString = String.Empty;

            // Application resources belong to the UI thread, so the lookup runs there and the
            // caller blocks until it is done.
            UIDispatcher.Invoke_Syn(() =>
            {
                if (null == Application.Current)
                {
                    rString = String.Empty;
                }

                try
                {
                    // For a missing key the indexer yields null, so ToString throws; the catch
                    // logs the key and rString stays empty.
                    rString = Application.Current.Resources[id].ToString();
                }
                catch (Exception)
                {
                    GlobalTrace.CommonLog.Info(String.Format("GetStringByID Failed,string Id:{0}", id));
                }

                if (String.IsNullOrEmpty(rString))
                {
                    rString = String.Empty;
                }
            }
            );
            return rString;
        }
    }   // public class StringUtils
}   // namespace ZalnoVel.Common.Utils
