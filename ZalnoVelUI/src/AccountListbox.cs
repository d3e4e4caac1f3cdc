/*
 * Gives a list box a fisheye effect on mouse hover: the hovered item keeps full height and its
 * neighbours shrink vertically. OnMouseMove hit-tests the pointer to a ListBoxItem and rewrites
 * the ScaleY of each container's Border ScaleTransform. It then asks the containing panel to
 * re-measure, so slot heights follow the new scales.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace ZalnoVel.UI
{
    public sealed class AccountListbox : ListBox
    {
        /// <summary>
        /// Index of the last hovered item; items are rescaled only when the hovered index differs
        /// from it.
        /// </summary>
        private int lastIndex;
        private object m_lockObject = new object();
        public AccountListbox()
            : base()
        {
        }
        /// <summary>
        /// Only ScaleY changes, so items squash vertically without narrowing; the container's first
        /// visual child must be a Border with a ScaleTransform.
        /// </summary>
        private void SetScaleTransform(object element, double zoom)
        {
            var border = VisualTreeHelper.GetChild(element as ListBoxItem, 0) as Border;
            var st = border.RenderTransform as ScaleTransform;
            st.SetValue(ScaleTransform.ScaleXProperty, 1.00);
            st.SetValue(ScaleTransform.ScaleYProperty, zoom);
        }
        /// <summary>
        /// Walks up the visual tree from the hit element; reaching the list box itself means the
        /// point lies outside every item, so the result is null.
        /// </summary>
        private ListBoxItem GetItemAtLocation(Point point)
        {
            UIElement element = InputHitTest(point) as UIElement;
            while (element != null)
            {
                if (element == this)
                {
                    return null;
                }
                else if (element is ListBoxItem)
                {
                    return (ListBoxItem)element;
                }
                else
                {
                    element = VisualTreeHelper.GetParent(element) as UIElement;
                }
            }
            return null;
        }
        // Called when the mouse is moved.
        protected override void OnMouseMove(MouseEventArgs e)
        {
            ListBoxItem item = GetItemAtLocation(e.GetPosition(this));
            if (item != null)
            {
                int index = this.ItemContainerGenerator.IndexFromContainer(item);
                if (index != this.lastIndex)
                {
                    lastIndex = index;
                    int t = 0;
                    ListBoxItem listboxItem;
                    // Covers the hovered item and the ones above it, with t counting steps away;
                    // hovering index 4 gives 1.0 at 4, 0.95 at 3 and 0.90 at 2, 1 and 0.
                    for (int i = index; i >= 0; --i, ++t)
                    {
                        listboxItem = this.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        double zoom = 1.0;
                        switch ((t > 2 ? 2 : t))
                        {
                            case 0:
                                zoom = 1.0;
                                break;
                            case 1:
                                zoom = 0.95;
                                break;
                            case 2:
                                zoom = 0.90;
                                break;
                        }
                        SetScaleTransform(listboxItem, zoom);
                    }
                    t = 1;
                    // Below the hovered item, t restarts at one step away: the next item gets 0.95
                    // and every later one 0.90.
                    for (int j = index + 1; j < Items.Count; ++j, ++t)
                    {
                        listboxItem = this.ItemContainerGenerator.ContainerFromIndex(j) as ListBoxItem;
                        SetScaleTransform(listboxItem, t == 1 ? 0.95 : 0.90);
                    }
                    // Changing a scale alone does not redo layout, so the items panel is
                    // invalidated and re-measures its slots.
                    var panel = VisualTreeHelper.GetParent(item) as Panel;
                    panel.InvalidateMeasure();
                }
            }
        }
    }
}
