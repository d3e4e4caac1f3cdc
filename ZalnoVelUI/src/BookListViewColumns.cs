/*
 * Building blocks for GridView columns in a book list. FixedColumn is an attached property that
 * marks a column with a fixed width, and LayoutColumn's helpers check whether such a value is set
 * locally and read it back. ConverterGridViewColumn and ImageGridViewColumn act as their own value
 * converters. Each binds every cell to the whole row item and lets a subclass turn that item into
 * display text or an image.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI
{
    public abstract class LayoutColumn
    {
        /// <summary>
        /// Only a locally set value counts. ReadLocalValue returns DependencyProperty.UnsetValue
        /// otherwise, and its type never equals the property type, so the result is false. Example:
        /// after SetWidth(column, 120.0) a boxed double is stored, so checking against
        /// WidthProperty returns true.
        /// </summary>
        protected static bool HasPropertyValue(GridViewColumn column, DependencyProperty dp)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            var value = column.ReadLocalValue(dp);
            if (value != null && value.GetType() == dp.PropertyType)
                return true;

            return false;
        }

        protected static double? GetColumnWidth(GridViewColumn column, DependencyProperty dp)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            var value = column.ReadLocalValue(dp);
            // The cast to double assumes dp is a double-typed property, which holds for
            // FixedColumn.WidthProperty; an unset width yields null rather than 0.
            if (value != null && value.GetType() == dp.PropertyType)
                return (double)value;

            return null;
        }
    }

    public sealed class FixedColumn : LayoutColumn
    {
        /// <summary>
        /// Registered without metadata, so the default is 0.0. IsFixedColumn tests for a local
        /// value, not for a nonzero width.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.RegisterAttached("Width",
                typeof(double), typeof(FixedColumn));

        private FixedColumn() { }

        public static double GetWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(WidthProperty);
        }

        public static void SetWidth(DependencyObject obj, double width)
        {
            obj.SetValue(WidthProperty, width);
        }

        public static bool IsFixedColumn(GridViewColumn column)
        {
            // A null column is simply reported as not fixed here, whereas GetFixedWidth passes
            // null on to the base helper, which throws ArgumentNullException.
            if (column == null)
                return false;

            return HasPropertyValue(column, WidthProperty);
        }

        public static double? GetFixedWidth(GridViewColumn column)
        {
            return GetColumnWidth(column, WidthProperty);
        }

        /// <summary>
        /// Returns the same column so the call can be chained while columns are built.
        /// </summary>
        public static GridViewColumn ApplyWidth(GridViewColumn gridViewColumn, double width)
        {
            SetWidth(gridViewColumn, width);
            return gridViewColumn;
        }
    }

    public abstract class ConverterGridViewColumn : GridViewColumn, IValueConverter
    {
        private readonly Type bindingType;

        protected ConverterGridViewColumn(Type bindingType)
        {
            if (bindingType == null)
                throw new ArgumentNullException("bindingType");

            this.bindingType = bindingType;
            // A binding with no Path binds to the row's data item itself; OneWay matches
            // ConvertBack being unsupported.
            var b = new Binding
            {
                Mode = System.Windows.Data.BindingMode.OneWay,
                Converter = this
            };

            DisplayMemberBinding = b;

        }

        public Type BindingType
        {
            get { return this.bindingType; }
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each row item must be of BindingType or a type assignable to it; anything else
            // throws InvalidOperationException before the subclass sees it.
            if (!this.bindingType.IsAssignableFrom(value.GetType()))
                throw new InvalidOperationException();

            return ConvertValue(value);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// 將Value轉換成Text
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected abstract object ConvertValue(object value);
    }

    /// <summary>
    /// 轉換為影像
    /// </summary>
    public abstract class ImageGridViewColumn : GridViewColumn, IValueConverter
    {


        protected ImageGridViewColumn() : this(Stretch.None)
        {
        }

        /// <summary>
        /// 轉換為影像
        /// </summary>
        /// <param name="imageStretch"></param>
        protected ImageGridViewColumn(Stretch imageStretch)
        {
            // The cell template is built in code: a single Image whose Source comes from the row
            // item through this converter.
            var image = new FrameworkElementFactory(typeof(Image));

            var bImageSource = new Binding();
            bImageSource.Converter = this;
            bImageSource.Mode = BindingMode.OneWay;

            var bStretch = new Binding();
            // A binding with only a Source yields that constant, so every cell uses the Stretch
            // given to the constructor; the parameterless constructor passes Stretch.None.
            bStretch.Source = imageStretch;

            image.SetBinding(Image.SourceProperty, bImageSource);
            image.SetBinding(Image.StretchProperty, bStretch);
            CellTemplate = new DataTemplate
            {
                VisualTree = image
            };
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No type check is made here, so subclasses receive the raw row item.
            return GetImageSource(value);
        }

        /// <summary>
        /// 獲取影像
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected abstract ImageSource GetImageSource(object value);

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
