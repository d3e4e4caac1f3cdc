// Stand-in for the AvalonEdit text editor (ICSharpCode.AvalonEdit), written for this project.
// It has only the members the project uses. The editor is a Control without a template whose one
// visual child is a Border (background, border, padding) around a read-only-capable TextBox that
// shows and scrolls the text.
//
// Conventions: offsets are character offsets into Text; lines and columns are 1-based; points
// and y distances are in device-independent pixels relative to the top-left of the text area,
// that is inside the editor's Padding.

using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Utils;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// A control that holds plain text and scrolls it vertically.
    /// </summary>
    public class TextEditor : Control
    {
        /// <summary>
        /// Scroll positions this close to an edge count as being at it, so layout rounding does
        /// not keep IsTop or IsBotton false.
        /// </summary>
        private const double EdgeTolerance = 1.0;

        private readonly Border _root;
        private readonly TextArea _textArea;
        private bool _pushingText;
        private double _lineSize;

        // Scroll state as of the last scroll change, for IsTop and IsBotton on other threads.
        private volatile bool _atTop = true;
        private volatile bool _atBottom = true;

        /// <summary>
        /// Creates an empty editor.
        /// </summary>
        public TextEditor()
        {
            Document = new TextDocument();

            _textArea = new TextArea();
            Forward(_textArea, Control.ForegroundProperty, ForegroundProperty);
            Forward(_textArea, Control.FontFamilyProperty, FontFamilyProperty);
            Forward(_textArea, Control.FontSizeProperty, FontSizeProperty);
            Forward(_textArea, Control.FontStyleProperty, FontStyleProperty);
            Forward(_textArea, Control.FontWeightProperty, FontWeightProperty);
            Forward(_textArea, Control.FontStretchProperty, FontStretchProperty);
            _textArea.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            _textArea.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _textArea.TextWrapping = TextWrapping.NoWrap;
            _textArea.TextChanged += OnTextAreaTextChanged;
            _textArea.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(OnScrollChanged), true);

            _root = new Border { Child = _textArea };
            Forward(_root, Border.BackgroundProperty, BackgroundProperty);
            Forward(_root, Border.BorderBrushProperty, BorderBrushProperty);
            Forward(_root, Border.BorderThicknessProperty, BorderThicknessProperty);
            Forward(_root, Border.PaddingProperty, PaddingProperty);

            AddLogicalChild(_root);
            AddVisualChild(_root);
        }

        /// <summary>
        /// Raised when the text scrolls up or down.
        /// </summary>
        public event EventHandler VerticalOffsetChanged;

        /// <summary>
        /// The document holding the text.
        /// </summary>
        public TextDocument Document { get; }

        /// <summary>
        /// The whole text; null is taken as empty.
        /// </summary>
        public string Text
        {
            get { return Document.Text; }
            set
            {
                Document.Text = value;
                _pushingText = true;
                try
                {
                    _textArea.Text = Document.Text;
                }
                finally
                {
                    _pushingText = false;
                }
            }
        }

        /// <summary>
        /// Whether the user can change the text. False by default.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _textArea.IsReadOnly; }
            set { _textArea.IsReadOnly = value; }
        }

        /// <summary>
        /// Whether long lines wrap at the width of the text area. False by default.
        /// </summary>
        public bool WordWrap
        {
            get { return _textArea.TextWrapping != TextWrapping.NoWrap; }
            set { _textArea.TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap; }
        }

        /// <summary>
        /// When the horizontal scroll bar shows. Auto by default.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return _textArea.HorizontalScrollBarVisibility; }
            set { _textArea.HorizontalScrollBarVisibility = value; }
        }

        /// <summary>
        /// When the vertical scroll bar shows. Auto by default.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return _textArea.VerticalScrollBarVisibility; }
            set { _textArea.VerticalScrollBarVisibility = value; }
        }

        /// <summary>
        /// The height of each text line in pixels; 0 or less means the font's own line height.
        /// </summary>
        public double LineSize
        {
            get { return _lineSize; }
            set
            {
                _lineSize = value;
                if (value > 0 && !double.IsInfinity(value))
                {
                    TextBlock.SetLineHeight(_textArea, value);
                    TextBlock.SetLineStackingStrategy(_textArea, LineStackingStrategy.BlockLineHeight);
                }
                else
                {
                    _textArea.ClearValue(TextBlock.LineHeightProperty);
                    _textArea.ClearValue(TextBlock.LineStackingStrategyProperty);
                }
            }
        }

        /// <summary>
        /// How far the text is scrolled down, in pixels.
        /// </summary>
        public double VerticalOffset
        {
            get { return _textArea.VerticalOffset; }
        }

        /// <summary>
        /// Replaces the text and scrolls to the top. LoadText("") empties the editor.
        /// </summary>
        public void LoadText(string text)
        {
            Text = text;
            _textArea.ScrollToHome();
        }

        /// <summary>
        /// Shows a new text (a chapter) from the top: the same as <see cref="LoadText"/>.
        /// </summary>
        public void LoadString(string text)
        {
            LoadText(text);
        }

        /// <summary>
        /// Scrolls so the text is the given number of pixels down.
        /// </summary>
        public void ScrollToVerticalOffset(double offset)
        {
            _textArea.ScrollToVerticalOffset(offset);
        }

        /// <summary>
        /// Scrolls to the end of the text.
        /// </summary>
        public void ScrollToEnd()
        {
            _textArea.ScrollToEnd();
        }

        /// <summary>
        /// Scrolls up by one text line.
        /// </summary>
        public void LineUp()
        {
            _textArea.ScrollToVerticalOffset(Math.Max(0, _textArea.VerticalOffset - GetLineHeight()));
        }

        /// <summary>
        /// Scrolls down by one text line.
        /// </summary>
        public void LineDown()
        {
            _textArea.ScrollToVerticalOffset(_textArea.VerticalOffset + GetLineHeight());
        }

        /// <summary>
        /// Scrolls up by the height of the text area.
        /// </summary>
        public void PageUp()
        {
            _textArea.PageUp();
        }

        /// <summary>
        /// Scrolls down by the height of the text area.
        /// </summary>
        public void PageDown()
        {
            _textArea.PageDown();
        }

        /// <summary>
        /// Scrolls so the line holding the given position is the first one in view. Positions
        /// outside the text are clamped to it.
        /// </summary>
        public void ScrollTo(int line, int column)
        {
            int offset = Document.GetOffset(line, column);
            UpdateLayout();
            Rect target = _textArea.GetRectFromCharacterIndex(offset);
            Rect origin = _textArea.GetRectFromCharacterIndex(0);
            if (!target.IsEmpty && !origin.IsEmpty)
            {
                // Both rectangles are in view coordinates, so their distance is the distance
                // from the top of the text to the target line.
                _textArea.ScrollToVerticalOffset(target.Top - origin.Top);
                return;
            }
            int visualLine = _textArea.GetLineIndexFromCharacterIndex(offset);
            if (visualLine >= 0)
            {
                _textArea.ScrollToLine(visualLine);
            }
        }

        /// <summary>
        /// True when the text is scrolled all the way up. Safe to call from any thread; off the
        /// UI thread it answers from the last scroll change.
        /// </summary>
        public bool IsTop()
        {
            if (!Dispatcher.CheckAccess())
            {
                return _atTop;
            }
            return IsAtTop(_textArea.VerticalOffset);
        }

        /// <summary>
        /// True when the text is scrolled all the way down, or fits without scrolling. Safe to
        /// call from any thread; off the UI thread it answers from the last scroll change.
        /// </summary>
        public bool IsBotton()
        {
            if (!Dispatcher.CheckAccess())
            {
                return _atBottom;
            }
            return IsAtBottom(_textArea.VerticalOffset, _textArea.ViewportHeight, _textArea.ExtentHeight);
        }

        /// <summary>
        /// The offset of the first character of the displayed line that lies y pixels below the
        /// top of the text area (GetStarOffset(0) is the start of the first visible line). 0 when
        /// the text is empty or not laid out.
        /// </summary>
        public int GetStarOffset(int y)
        {
            if (Document.Text.Length == 0)
            {
                return 0;
            }
            int index = _textArea.GetCharacterIndexFromPoint(new Point(0, y), true);
            if (index < 0)
            {
                return 0;
            }
            int visualLine = _textArea.GetLineIndexFromCharacterIndex(index);
            return visualLine < 0 ? index : _textArea.GetCharacterIndexFromLineIndex(visualLine);
        }

        /// <summary>
        /// The offset of the last character of the last visible line, line break excluded. 0 when
        /// the text is empty or not laid out.
        /// </summary>
        public int GetEndOffset()
        {
            string text = Document.Text;
            if (text.Length == 0)
            {
                return 0;
            }
            int visualLine = _textArea.GetLastVisibleLineIndex();
            if (visualLine < 0 || visualLine >= _textArea.LineCount)
            {
                return 0;
            }
            int start = _textArea.GetCharacterIndexFromLineIndex(visualLine);
            int end = Math.Min(text.Length, start + _textArea.GetLineLength(visualLine));
            while (end > start && TextUtilities.IsLineBreak(text[end - 1]))
            {
                end--;
            }
            return end > start ? end - 1 : start;
        }

        /// <summary>
        /// How far into the text the line y pixels below the top of the text area starts, as
        /// GetStarOffset(y) divided by the text length (0 to 1). 0 for an empty text.
        /// </summary>
        public double GetChapterPercentage(int y)
        {
            int length = Document.Text.Length;
            if (length == 0)
            {
                return 0;
            }
            return (double)GetStarOffset(y) / length;
        }

        /// <summary>
        /// The text position nearest to a point in the text area, or null when the text is empty
        /// or not laid out.
        /// </summary>
        public TextViewPosition? GetPositionFromPoint(Point point)
        {
            if (Document.Text.Length == 0)
            {
                return null;
            }
            int index = _textArea.GetCharacterIndexFromPoint(point, true);
            if (index < 0)
            {
                return null;
            }
            return Document.GetLocation(index);
        }

        /// <summary>
        /// The line and column of a character offset (clamped to the text).
        /// </summary>
        public TextViewPosition GetPositionFromDocumentOffset(int offset)
        {
            return Document.GetLocation(offset);
        }

        /// <summary>
        /// The character offset of a line and column (clamped to the text).
        /// </summary>
        public int GetDocumentOffset(int line, int column)
        {
            return Document.GetOffset(line, column);
        }

        /// <inheritdoc />
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <inheritdoc />
        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { _root }.GetEnumerator(); }
        }

        /// <inheritdoc />
        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return _root;
        }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private static bool IsAtTop(double offset)
        {
            return offset <= EdgeTolerance;
        }

        private static bool IsAtBottom(double offset, double viewportHeight, double extentHeight)
        {
            return offset + viewportHeight >= extentHeight - EdgeTolerance;
        }

        /// <summary>
        /// Binds a property of an inner element to the same-meaning property of the editor.
        /// </summary>
        private void Forward(DependencyObject target, DependencyProperty targetProperty, DependencyProperty sourceProperty)
        {
            BindingOperations.SetBinding(target, targetProperty,
                new Binding { Source = this, Path = new PropertyPath(sourceProperty) });
        }

        private double GetLineHeight()
        {
            if (_lineSize > 0)
            {
                return _lineSize;
            }
            double spacing = FontFamily != null ? FontFamily.LineSpacing : 1.0;
            return FontSize * spacing;
        }

        private void OnTextAreaTextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing (when not read-only) changes the text box; the document follows it.
            if (!_pushingText)
            {
                Document.Text = _textArea.Text;
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            _atTop = IsAtTop(e.VerticalOffset);
            _atBottom = IsAtBottom(e.VerticalOffset, e.ViewportHeight, e.ExtentHeight);
            if (e.VerticalChange != 0)
            {
                VerticalOffsetChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
