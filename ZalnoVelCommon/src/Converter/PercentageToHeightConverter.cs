/*
 * Turns a fraction into the height of the part that is left over: (1 − value) × height. The height
 * is 150 unless a boxed double is passed as the parameter, and ConvertBack is not implemented.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ZalnoVel.Common.Converter
{
    public class PercentageToHeightConverter : IValueConverter
    {
        const double defaultHeight = 150;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double height = defaultHeight;
            // For example, a value of 0.25 with no parameter gives 0.75 × 150 = 112.5. A value
            // above 1, such as 1.5, gives a negative height of −75.
            double temp = 1 - double.Parse(value.ToString());
            if(parameter != null)
            {
                height = (double)parameter;
            }
            return (temp * height);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
