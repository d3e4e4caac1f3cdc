/*
 * Binding converter that returns the reciprocal of a double, so 0.95 becomes about 1.053; it
 * converts one way only.
 */
using System;
using System.Windows.Data;
namespace ZalnoVel.UI
{
    public sealed class ExternScaleTransformConverter : IValueConverter
    {
        #region IValueConverter member
        /// <summary>
        /// 从视图到 Control 的转换.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double or the cast throws; 0 yields infinity.
            return 1.0 / (double)value;
        }
        /// <summary>
        /// 从 Control 到视图的转换(暂时用不到).
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
