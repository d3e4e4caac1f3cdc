/*
 * Turns a comma-separated "x,y,width,height" binding parameter into a region of the shared
 * background image. The bound value is ignored, and the converter works one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows;

namespace ZalnoVel.UI
{
    public class StringToImageSourceConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = (string)parameter;
            string[] xywh = param.Split(',');
            // Only exactly four parts select a region. For example, "0,0,32,32" gives a 32×32
            // rectangle at the origin. Any other count returns an empty CroppedBitmap, and a part
            // that is not an integer makes int.Parse throw.
            if (xywh.Length == 4)
            {
                int x = int.Parse(xywh[0]);
                int y = int.Parse(xywh[1]);
                int width = int.Parse(xywh[2]);
                int height = int.Parse(xywh[3]);
                Int32Rect rect = new Int32Rect(x, y, width, height);
                return BackgroudImageManager.GetBackgroundImage(rect);
            }

            return new CroppedBitmap();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
