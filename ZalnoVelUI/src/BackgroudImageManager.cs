/*
 * Loads one shared material image from the site of origin in the static constructor and returns
 * rectangular crops of it as backgrounds.
 */
using System.Windows.Media.Imaging;
using ZalnoVel.Common.Utils;
using System.Windows;

namespace ZalnoVel.UI
{
    public class BackgroudImageManager
    {
        private static BitmapImage _bi = null; 
        static BackgroudImageManager()
        {
            _bi = (BitmapImage)GlobalUtil.GetImageSource("pack://siteoforigin:,,,/Resources/Images/Material.png");

        }

        public static CroppedBitmap GetBackgroundImage(Int32Rect IR)
        {
            return new CroppedBitmap(_bi, IR);
        }
    }
}
