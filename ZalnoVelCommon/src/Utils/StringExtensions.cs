namespace ZalnoVel.Common.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// "{0}_{1}".Format(a, b) is string.Format("{0}_{1}", a, b).
        /// </summary>
        public static string Format(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
