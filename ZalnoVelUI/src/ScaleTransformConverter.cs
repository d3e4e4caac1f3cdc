/*
 * Binding converter that gives a list item its starting vertical scale from its position: the
 * first item 1.0, the second 0.95 and all later ones 0.9.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace ZalnoVel.UI
{
    public sealed class ScaleTransformConverter : IValueConverter
    {
        #region IValueConverter member
        /// <summary>
        /// 从视图到 Control 的转换.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double zoom = 1.0;
            var item = value as ListBoxItem;
            ItemsControl listBox = item == null ? null : ItemsControl.ItemsControlFromItemContainer(item);
            // Anything that is not an item container inside an ItemsControl falls back to full
            // scale.
            if (listBox == null)
                return zoom;
            int index = listBox.ItemContainerGenerator.IndexFromContainer(item);
            // Clamping the index at 2 gives every item from the third on the smallest scale, so
            // index 5 yields 0.9.
            switch (index > 2 ? 2 : index)
            {
                case 0:
                    zoom = 1.0;
                    break;
                case 1:
                    zoom = 0.95;
                    break;
                case 2:
                    zoom = 0.9;
                    break;
            }
            return zoom;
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
