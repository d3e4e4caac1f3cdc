/*
 * Lays out items from an ItemsControl as a virtualized grid of fixed-size cells (ChildSizeX ×
 * ChildSizeY), scrolling vertically through IScrollInfo. Measure first updates the extent and
 * viewport. It then chooses an item range around the visible rows plus a buffer, creates
 * containers for that range through ItemContainerGenerator, and removes containers outside it.
 * Arrange places every realized child by its item index at an unscrolled position. Scrolling does
 * not move children: SetVerticalOffset clamps the offset, shifts the TranslateTransform used as
 * RenderTransform, and invalidates measure so the realized range follows. Horizontal scrolling is
 * not supported, and _offset.X serves as a left margin for centering the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.Specialized;

namespace ZalnoVel.UI
{
    /// <summary>
    /// index is an item index; typeIndex is 0 when that item's container is realized in
    /// MeasureOverride and 1 when CleanUpItems removes it.
    /// </summary>
    public delegate void VirtualizingTilePanelCallBack(int index, int typeIndex);
    public class VirtualizingTilePanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Optional; when it is null, no notifications are sent.
        /// </summary>
        public VirtualizingTilePanelCallBack m_callback { get; set; }

        // A panel must declare and define the ScrollOwner property to implement the IScrollInfo interface
        private ScrollViewer _owner;

        // A panel must declare and maintain the CanHorizontallyScroll and CanVertiallyScroll
        // properties to implement the IScrollInfo interface.
        private bool _canHScroll;
        private bool _canVScroll;

        // Viewport information that must be declared and maintained to implement the IScrollInfo interface.
        private TranslateTransform _trans = new TranslateTransform();
        /// <summary>
        /// _offset.Y is the vertical scroll position; _offset.X is a horizontal margin computed in
        /// UpdateScrollInfo, not a scroll position.
        /// </summary>
        private Point _offset;
        /// <summary>
        /// Total grid size in pixels, recomputed from the item count on each measure and arrange.
        /// </summary>
        private Size _extent = new Size(0, 0);
        /// <summary>
        /// The size most recently passed to measure or arrange; its height is the visible window
        /// used by every scroll calculation.
        /// </summary>
        private Size _viewport = new Size(0, 0);
        private Size _finalSize = new Size(0, 0);

        public VirtualizingTilePanel()
        {
            // Children are arranged at unscrolled coordinates, and this transform applies the
            // vertical scroll when they are rendered.
            RenderTransform = _trans;
        }

        // Role of this is to copy the attributes of the ItemsPresenter.
        public static readonly DependencyProperty ChildSizeXProperty =
          DependencyProperty.RegisterAttached("ChildSizeX", typeof(Double), typeof(VirtualizingTilePanel),
          new FrameworkPropertyMetadata(200.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Defaults to 200 and is flagged AffectsMeasure and AffectsArrange, so changing either
        /// cell size lays the grid out again.
        /// </summary>
        public static readonly DependencyProperty ChildSizeYProperty =
          DependencyProperty.RegisterAttached("ChildSizeY", typeof(Double), typeof(VirtualizingTilePanel),
          new FrameworkPropertyMetadata(200.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double ChildSizeX { get { return (double)GetValue(ChildSizeXProperty); } set { SetValue(ChildSizeXProperty, value); } }
        public double ChildSizeY { get { return (double)GetValue(ChildSizeYProperty); } set { SetValue(ChildSizeYProperty, value); } }

        //size Measuring for ItemsPresenter grow as needed to contain content - how do we handle
        // Infinity case for the availableSize
        protected override Size MeasureOverride(Size availableSize)
        {
            // With an unbounded size there is no window to virtualize, so the panel reports a
            // single cell size and realizes nothing.
            if (availableSize.Width == Double.PositiveInfinity || availableSize.Height == Double.PositiveInfinity)
            {
                return GetChildSize();
            }

            // Must run before GetVisibleRange, which reads the _extent, _viewport and _offset
            // values refreshed here.
            UpdateScrollInfo(availableSize);
            int firstVisibleItemIndex, lastVisibleItemIndex;
            GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            // Get the generator position of the first visible item
            GeneratorPosition startPos = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            // get index where we'd insert the child for this position.
            int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;

            // allowStartAtRealizedItem is true, so containers that already exist come back with
            // isNewlyRealized false and are only measured again.
            using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                UIElement child = null;
                bool isNewlyRealized = false;
                for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; itemIndex++, childIndex++)
                {
                    child = generator.GenerateNext(out isNewlyRealized) as UIElement;

                    if (isNewlyRealized)
                    {
                        // Inserting at childIndex keeps InternalChildren in item order, which
                        // ArrangeOverride and CleanUpItems depend on because they map child
                        // position i to GeneratorPosition(i, 0).
                        if (childIndex >= children.Count)//add
                            AddInternalChild(child);
                        else//insert
                            InsertInternalChild(childIndex, child);
                        // Applies the item's template and data to the new container before it is
                        // measured.
                        generator.PrepareItemContainer(child);
                        if (m_callback != null)
                        {
                            m_callback(itemIndex, 0);
                        }
                    }
                    // Every child, new or reused, is measured at the fixed cell size regardless of
                    // its content.
                    child.Measure(GetChildSize());
                }
            }
            // Any exception raised while removing containers is caught and discarded, and measure
            // still completes.
            try
            {
                CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);
            }
            catch (Exception)
            {
            }
            // The panel claims all of the available space rather than the extent.
            return availableSize;
        }

        //Arrange the children
        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            // Refreshes the extent, viewport and _offset.X for the final size before any position
            // is computed.
            UpdateScrollInfo(finalSize);

            UIElement child = null;
            int itemIndex = 0;
            UIElementCollection children = InternalChildren;
            for (int i = 0; i < children.Count; i++)
            {
                child = children[i];
                // GeneratorPosition(i, 0) names the i-th realized container, and the generator
                // maps it back to its item index.
                itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                ArrangeChild(itemIndex, child, finalSize);
            }
            return finalSize;
        }

        private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            // Walking backwards means removing child i does not shift the children still to be
            // visited.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                // For example, with a wanted range of 3..17, the container for item 20 is removed.
                if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                {
                    if (m_callback != null)
                    {
                        // The callback runs before the generator and children list drop the
                        // container.
                        m_callback(itemIndex, 1);
                    }
                    // The generator and InternalChildren are trimmed together so their positions
                    // stay aligned.
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    GeneratorPosition pos = args.Position;
                    // When Position.Index is negative, OldPosition.Index is used as the child
                    // index instead.
                    if (pos.Index<0)
                    {
                        RemoveInternalChildRange(args.OldPosition.Index, args.ItemUICount);
                    }
                    else
                    {
                        RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    }
                    
                    break;
                case NotifyCollectionChangedAction.Move:
                    // A moved item's container is dropped from its old position; measure
                    // regenerates it at the new one.
                    RemoveInternalChildRange(args.OldPosition.Index, args.ItemUICount);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Scrolls back to the top; SetVerticalOffset invalidates measure, which then
                    // rebuilds the containers.
                    SetVerticalOffset(0);
                    break;
                case NotifyCollectionChangedAction.Add:
                    // Nothing is done for Add; the next measure realizes any new items that fall
                    // in range.
                    break;
            }
        }

        /// <summary>
        /// Example: width 650 with ChildSizeX 200 gives 3 per row; 10 items need ceil(10/3) = 4
        /// rows, so with ChildSizeY 200 the extent is 600 × 800.
        /// </summary>
        private Size CalculateExtent(Size availableSize, int itemCount)
        {
            int childrenPerRow = CalculateChildrenPerRow(availableSize);
            // See how big we are
            return new Size(childrenPerRow * ChildSizeX, ChildSizeY * Math.Ceiling((double)itemCount / childrenPerRow));
        }

        private void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            int childrenPerRow = CalculateChildrenPerRow(_extent);
            // Example: offset 450, ChildSizeY 200, 3 per row and viewport height 500 give first =
            // floor(2.25)·3 = 6 and last = ceil(950/200)·3 − 1 = 14.
            firstVisibleItemIndex = ((int)Math.Floor(_offset.Y / ChildSizeY) * childrenPerRow);
            lastVisibleItemIndex = (int)Math.Ceiling((_offset.Y + _viewport.Height) / ChildSizeY) * childrenPerRow - 1;
            // The buffer is half a viewport's worth of items; in the example above,
            // (int)(3·500/200·0.5) = 3, widening the range to 3..17.
            int more = (int)(childrenPerRow * ViewportHeight / ChildSizeY * 0.5);
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);

            firstVisibleItemIndex = ((firstVisibleItemIndex - more) > 0) ? (firstVisibleItemIndex - more) : 0;
            // The upper bound is clamped to the last item; with no items it becomes −1, so
            // MeasureOverride's loop runs zero times.
            lastVisibleItemIndex = ((lastVisibleItemIndex + more) < itemsControl.Items.Count - 1) ? (lastVisibleItemIndex + more) : (itemsControl.Items.Count - 1);
        }

        /// <summary>
        /// Computes the same rows as GetVisibleRange but without the buffer, giving only the items
        /// the viewport actually covers.
        /// </summary>
        public void GetVisibleRangeTrue(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            int childrenPerRow = CalculateChildrenPerRow(_extent);
            double childSizeY = ChildSizeY;
            firstVisibleItemIndex = ((int)Math.Floor(_offset.Y / childSizeY) * childrenPerRow);
            lastVisibleItemIndex = (int)Math.Ceiling((_offset.Y + _viewport.Height) / childSizeY) * childrenPerRow - 1;
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);

            firstVisibleItemIndex = firstVisibleItemIndex < 0 ? 0 : firstVisibleItemIndex;
            lastVisibleItemIndex = lastVisibleItemIndex < (itemsControl.Items.Count - 1) ? lastVisibleItemIndex : (itemsControl.Items.Count - 1);
        }


        private Size GetChildSize()
        {
            return new Size(ChildSizeX, ChildSizeY);
        }

        private void ArrangeChild(int itemIndex, UIElement child, Size finalSize)
        {
            int childrenPerRow = CalculateChildrenPerRow(finalSize);
            // Example: item 7 with 3 per row is row 2, column 1.
            // _offset.X shifts the whole grid sideways.
            int row = itemIndex / childrenPerRow;
            int column = itemIndex % childrenPerRow;
            // The y position ignores scrolling, because the render transform applies it.
            child.Arrange(new Rect(column * ChildSizeX + _offset.X, row * ChildSizeY, ChildSizeX, ChildSizeY));
        }

        private int CalculateChildrenPerRow(Size availableSize)
        {
            // Figure out how many children fit on each row
            int childrenPerRow;
            // With unbounded width, every current child goes on one row.
            if (availableSize.Width == Double.PositiveInfinity)
                childrenPerRow = this.Children.Count;
            else
                childrenPerRow = Math.Max(1, (int)Math.Floor(availableSize.Width / ChildSizeX));

            return childrenPerRow;
        }

        public bool IsScrollBarVisible()
        {
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            int itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;
            // Reports whether the grid, laid out for the current viewport, is taller than that
            // viewport.
            return this.CalculateExtent(_viewport, itemCount).Height > this.ViewportHeight ? true : false;
        }
       

        private void UpdateScrollInfo(Size availableSize)
        {
            // See how many items there are
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            // An empty ItemsControl counts as 0 items, which makes the extent height 0.
            int itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;

            Size extent = CalculateExtent(availableSize, itemCount);

            // Update extent
            if (extent != _extent)
            {
                _extent = extent;
            }

            // Update viewport
            if (availableSize != _viewport)
            {
                _viewport = availableSize;
            }

            // If the content shrank so the window now runs past the end, the offset is pulled back
            // so the last row sits at the bottom.
            if (VerticalOffset + this._viewport.Height > this.ExtentHeight && this.ExtentHeight > this._viewport.Height)
            {
                SetVerticalOffset(this.ExtentHeight - this._viewport.Height);
            }

            // When all the content fits in the viewport, any leftover scroll is reset to the top.
            if (this._viewport.Height > this.ExtentHeight && VerticalOffset > 0d)
            {
                SetVerticalOffset(0d);
            }

            int childrenPerRow = CalculateChildrenPerRow(_viewport);
            // With one row or less, the left margin is a fixed 5; otherwise half the leftover
            // width centers the grid. For example, (650 % 200) / 2 = 25, using integer arithmetic.
            if (itemCount <= childrenPerRow)
            {
                this._offset.X = 5d;
            }
            else
            {
                this._offset.X = (((int)availableSize.Width % ((int)this.ChildSizeX))) / 2;
            }

            // Tells the ScrollViewer to read the extent, viewport and offset again.
            if (_owner != null)
                _owner.InvalidateScrollInfo();
        }

        #region IScrollInfo Members

        public ScrollViewer ScrollOwner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public bool CanHorizontallyScroll
        {
            get { return _canHScroll; }
            set { _canHScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return _canVScroll; }
            set { _canVScroll = value; }
        }

        public double HorizontalOffset
        {
            get { return _offset.X; }
        }

        public double VerticalOffset
        {
            get { return _offset.Y; }
        }

        public double ExtentHeight
        {
            get { return _extent.Height; }
        }

        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        /// <summary>
        /// Line and wheel scrolling move by a third of a cell height; page scrolling moves by the
        /// viewport height.
        /// </summary>
        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - ChildSizeY/3);
        }

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + ChildSizeY/3);
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - _viewport.Height);
        }

        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + _viewport.Height);
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - ChildSizeY/3);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + ChildSizeY/3);
        }

        /// <summary>
        /// Horizontal scrolling is not supported; this and the other horizontal IScrollInfo methods
        /// throw.
        /// </summary>
        public void LineLeft()
        {
            throw new InvalidOperationException();
        }

        public void LineRight()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Finds the realized child that is the given visual, scrolls just enough to bring its row
        /// into view, and returns the rectangle unchanged; a visual that is not a child causes no
        /// scrolling.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            for (int childIndex = 0; childIndex < InternalChildren.Count; childIndex++)
            {
                if (InternalChildren[childIndex] == visual)
                {
                    IItemContainerGenerator generator = this.ItemContainerGenerator;
                    ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
                    int itemIndex = 0;
                    GeneratorPosition genPos = new GeneratorPosition(childIndex, 0);
                    itemIndex = generator.IndexFromGeneratorPosition(genPos);
                    int childrenPerRow = CalculateChildrenPerRow(_viewport);
                    int row = (itemIndex / childrenPerRow);
                    // If the row lies wholly above the window, the offset aligns the row's top
                    // with the top of the viewport.
                    if ((row + 1) * ChildSizeY <= _offset.Y)
                    {
                        SetVerticalOffset(row*ChildSizeY);
                        break;
                    }

                    // If the row is cut off at the top, its top is aligned the same way.
                    if ((row + 1) * ChildSizeY > _offset.Y && row * ChildSizeY <= _offset.Y)
                    {
                        SetVerticalOffset(row * ChildSizeY);
                        break;
                    }

                    // If the row lies wholly below the window, its bottom is aligned with the
                    // bottom of the viewport.
                    if (row * ChildSizeY >= (_offset.Y + ViewportHeight))
                    {
                        SetVerticalOffset((row + 1) * ChildSizeY - ViewportHeight);
                        break;
                    }

                    // If the row is cut off at the bottom, its bottom is aligned the same way.
                    if ((row + 1) * ChildSizeY > (_offset.Y + ViewportHeight)
                        && row * ChildSizeY <= (_offset.Y + ViewportHeight))
                    {
                        SetVerticalOffset((row + 1) * ChildSizeY  - ViewportHeight);
                        break;
                    }

                    // The row is already fully visible, so the offset is left as it is.
                    break;
                }
            }
            return rectangle;
        }

        public void MouseWheelLeft()
        {
            throw new InvalidOperationException();
        }

        public void MouseWheelRight()
        {
            throw new InvalidOperationException();
        }

        public void PageLeft()
        {
            throw new InvalidOperationException();
        }

        public void PageRight()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Does nothing, because the horizontal position comes only from UpdateScrollInfo.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
        }

        public void SetVerticalOffset(double offset)
        {
            // Clamps the offset: negative values, or any value when the content fits, become 0;
            // values past the end are capped. For example, extent 800 and viewport 500 turn 400
            // into 300.
            if (offset < 0 || _viewport.Height >= _extent.Height)
            {
                offset = 0;
            }
            else if (offset + _viewport.Height >= _extent.Height)
            {
                offset = _extent.Height - _viewport.Height;
            }

            if (_owner != null)
                _owner.InvalidateScrollInfo();

            // Moving the transform up by the offset scrolls the rendered children without
            // arranging them again.
            _trans.Y = -offset;
            _offset.Y = offset;

            // Triggers a new measure so the realized range follows the new offset.
            InvalidateMeasure();
        }
        #endregion
    }
}
