using System;
using System.Globalization;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// The text form in which dates are kept in the database.
    /// </summary>
    public static class DateTimeUtils
    {
        private const string DBFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static string ToBBString(this DateTime dateTime)
        {
            return dateTime.ToString(DBFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An empty or unreadable text gives DateTime.MinValue.
        /// </summary>
        public static DateTime ParseDBDateTime(string text)
        {
            DateTime result;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }
    }
}
