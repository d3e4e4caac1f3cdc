using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace ZalnoVel.UI
{
    /// <summary>
    /// Stacks account items vertically; each slot's height follows the ScaleY of the ScaleTransform
    /// on the item's first visual child, which must be a Border.
    /// </summary>
    public sealed class AccountListPanel : Panel
    {
        protected override Size MeasureOverride(Size finalSize)
        {
            double actualHeight = 0;
            double heightItem = 0;
            for (int i = 0; i < Children.Count; ++i)
            {
                var item = Children[i] as ListBoxItem;
                // A first tiny measure makes sure the item's template is applied, so its Border
                // child can be read below.
                item.Measure(new Size(1, 1));
                var border = VisualTreeHelper.GetChild(item, 0) as Border;
                var st = border.RenderTransform as ScaleTransform;
                // Base item height is 25; at ScaleY 0.95 the slot is 23.75.
                heightItem = 25 * st.ScaleY;
                item.Measure(new Size(finalSize.Width, heightItem));
                // The offset grows by height times ScaleY, so a 0.95 item moves the next one down
                // by 25 × 0.95 × 0.95 ≈ 22.56.
                actualHeight += heightItem * st.ScaleY;
            }
            return new Size(finalSize.Width, actualHeight);
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            double top = 0;
            double heightItem = 0;
            for (int i = 0; i < Children.Count; ++i)
            {
                var item = Children[i];
                var border = VisualTreeHelper.GetChild(item as ListBoxItem, 0) as Border;
                var st = border.RenderTransform as ScaleTransform;
                heightItem = 25 * st.ScaleY;
                item.Arrange(new Rect(0, top, finalSize.Width, heightItem));
                // Must advance by the same amount MeasureOverride adds, or the arranged items will
                // not fit the measured height.
                top += heightItem * st.ScaleY;
            }
            return finalSize;
        }
    }
}
