/*
 * Clamps an integer-valued binding into the range 0 to 100, and only Convert is implemented.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ZalnoVel.Common.Converter
{
    public class UIPercentageConverter : IValueConverter
    {
        const int _minValue = 0;
        const int _maxValue = 100;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value's text must parse as an int, so a null value or text such as "12.5" throws
            // here.
            int intValue = int.Parse(value.ToString());
            if (intValue < 0 && intValue != _minValue)
            {
                return _minValue;
            }
            else if (intValue > _maxValue && intValue != _maxValue)
            {
                return _maxValue;
            }
            else
            {
                // In-range input comes back as the original object, not as the parsed int, so "42"
                // stays the string "42". Out-of-range input comes back as an int: "-5" gives 0 and
                // "150" gives 100.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
