/*
 * Implements a templated integer spin box: an int Value clamped to MinimumValue..MaximumValue,
 * mirrored as text in ValueString and edited through a TextBox that the template supplies as
 * PART_EditableTextBox. Value and ValueString feed each other through their change callbacks.
 * Changes to the limits or to Mask push Value back through coercion. Keystrokes are filtered
 * twice: PreviewKeyDown drops keys other than digits, editing and sign or separator keys, then
 * PreviewTextInput rebuilds the text itself, clamps it and places the caret. Up and Down run
 * class-level routed commands that step Value by ValueChangeOnTime, pastes of anything but a
 * positive integer are emptied, and ZeroValue is raised whenever the text parses to 0.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Markup;


namespace ZalnoVel.UI
{
    /// <summary>
    /// OnApplyTemplate subscribes to this part through EditableTextBox, so a template without a
    /// TextBox under this name leaves EditableTextBox null and OnApplyTemplate throws.
    /// </summary>
    [TemplatePart(Name = "PART_EditableTextBox", Type = typeof(TextBox))]
    public class NumericTextBox : Control
    {
        /// <summary>
        /// Defaults for the dependency properties below. DefaultValue is also what an empty
        /// ValueString resets Value to, and DefaultChange is both the default step and the text
        /// written into an emptied TextBox.
        /// </summary>
        private const int DefaultMinValue = 0;
        private const int DefaultValue = 0;
        private const int DefaultMaxValue = 10000;
        private const int DefaultChange = 1;

        #region Fields

        //定义此控件的类型
        private static readonly Type m_typeofThis = typeof(NumericTextBox);
        /// <summary>
        /// Public flag that the Up and Down commands and a click on the text area set to true; this
        /// class never sets it back to false.
        /// </summary>
        public bool m_IsValueChanged = false;

        #endregion // Fields

        #region Commands

        /// <summary>
        /// Created once by InitializeCommands in the static constructor and exposed through
        /// IncreaseCommand and DecreaseCommand.
        /// </summary>
        private static RoutedCommand m_increaseCommand;
        private static RoutedCommand m_decreaseCommand;

        #endregion // Commands

        #region Dependency Properties

        /// <summary>
        /// Defaults to 0. CoerceValue clamps every value into the current limits, and
        /// OnValueChanged raises ValueChanged and refreshes ValueString.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
                           DependencyProperty.Register("Value", typeof(int), m_typeofThis,
                           new PropertyMetadata(DefaultValue, OnValueChanged, CoerceValue));

        /// <summary>
        /// Text form of Value, null by default. Writing it parses into Value, and every change of
        /// Value writes it back.
        /// </summary>
        public static readonly DependencyProperty ValueStringProperty = DependencyProperty.Register("ValueString", typeof(string), m_typeofThis,
                                                                                                             new PropertyMetadata(null, OnValueStringChanged));

        /// <summary>
        /// Registered as attached properties but read and written through the MinimumValue and
        /// MaximumValue instance properties. A change re-validates Value through ValidateTextBox,
        /// and the defaults give the range 0..10000.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.RegisterAttached("MinimumValue", typeof(int), m_typeofThis,
                                                                                                             new PropertyMetadata(DefaultMinValue, OnMinimumValueChangedCallback));

        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.RegisterAttached("MaximumValue", typeof(int), m_typeofThis,
                                                                                                             new PropertyMetadata(DefaultMaxValue, OnMaximumValueChangedCallback));

        /// <summary>
        /// Step used by OnIncrease and OnDecrease, default 1. Its change callback does nothing, so
        /// a new step only takes effect at the next Up or Down.
        /// </summary>
        public static readonly DependencyProperty ValueChangeOnTimeProperty = DependencyProperty.RegisterAttached("ValueChangeOnTime", typeof(int), m_typeofThis,
                                                                                                             new PropertyMetadata(DefaultChange, OnValueChangeOnTime));
        /// <summary>
        /// No default value is given, so Mask starts at MaskType.Any, and the symbols IsSymbolValid
        /// accepts depend on it.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.RegisterAttached("Mask", typeof(MaskType), m_typeofThis,
                                                                                                             new PropertyMetadata(OnMaskChangedCallback));



        /// <summary>
        /// Any accepts all typed text. Integer accepts digits and the culture's negative sign, and
        /// Decimal also accepts the culture's decimal separator.
        /// </summary>
        public enum MaskType
        {
            Any,
            Integer,
            Decimal
        }

        /// <summary>
        /// Runs after coercion, so args hold clamped values. Updating ValueString re-enters
        /// UpdateValue, which sets Value to the same number; WPF raises no change for an equal
        /// value, so the round trip ends there.
        /// </summary>
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericTextBox thisControl = (NumericTextBox)obj;

            Int32 oldValue = (Int32)args.OldValue;
            Int32 newValue = (Int32)args.NewValue;

            //raise routed event ValueChanged
            RoutedPropertyChangedEventArgs<int> e = new RoutedPropertyChangedEventArgs<int>(oldValue, newValue, ValueChangedEvent);
            thisControl.OnValueChanged(e);

            thisControl.UpdateValueString();
        }

        //当value改变的时候触发route
        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<int> args)
        {
            // Bubbles ValueChanged from this control; an override that skips this base call
            // suppresses the event.
            RaiseEvent(args);
        }

        private static object CoerceValue(DependencyObject element, object value)
        {
            // Computes Max(MinimumValue, Min(MaximumValue, value)): with limits 0..10000, 12000
            // becomes 10000 and -5 becomes 0. If the minimum exceeds the maximum, the minimum
            // wins, so limits 10..5 turn 7 into 10.
            int newValue = (Int32)value;

            NumericTextBox thisControl = (NumericTextBox)element;

            //如果要设置的值小于最小值，则设置成最小值
            //如果要设置的值大于最大值，则设置成最大值
            newValue = Math.Max(thisControl.MinimumValue, Math.Min(thisControl.MaximumValue, newValue));

            return newValue;
        }

        private static void OnValueStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //如果ValueString值改变了，则更新Value
            NumericTextBox thisControl = (NumericTextBox)d;
            thisControl.UpdateValue();
        }

        //修改Value值
        private void UpdateValue()
        {
            // Null or empty text resets Value to 0, which coercion raises to MinimumValue if that
            // is higher.
            if (String.IsNullOrEmpty(ValueString))
            {
                //如果Value值为空，则统一显示0
                SetValue(ValueProperty, DefaultValue);
                return;
            }

            // int.Parse uses the current culture and throws FormatException for text such as "1.5"
            // and OverflowException beyond Int32 range. A parsed number is then clamped by
            // CoerceValue.
            SetValue(ValueProperty, int.Parse(ValueString));
        }
        //修改ValueString值
        private void UpdateValueString()
        {
            // Formats with the current culture, so a negative Value carries that culture's
            // negative sign.
            SetValue(ValueStringProperty, Value.ToString());
        }

        //当MinimumValue最小值改变后运行
        private static void OnMinimumValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericTextBox numericBox = d as NumericTextBox;
            ValidateTextBox(numericBox);
        }

        //当MaximumValue最大值改变后运行
        private static void OnMaximumValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericTextBox numericBox = d as NumericTextBox;
            ValidateTextBox(numericBox);
        }
        //Time计时
        private static void OnValueChangeOnTime(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        //当Mask盖子改变
        private static void OnMaskChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericTextBox numericBox = d as NumericTextBox;
            ValidateTextBox(numericBox);
        }

        //检查文本框
        private static void ValidateTextBox(NumericTextBox numericBox)
        {
            // With Mask left at Any, the enum's default, the current Value is only re-coerced
            // against the new limits.
            if (numericBox.Mask != MaskType.Any)
            {
                // Value.ToString() is always an integer string, so ValidateValue returns the same
                // digits under both masks, and assigning Value sends them through CoerceValue
                // against the new limits.
                string result = numericBox.ValidateValue(numericBox.Mask, numericBox.Value.ToString(), numericBox.MinimumValue, numericBox.MaximumValue);
                numericBox.Value = Convert.ToInt32(result);
            }
            else
            {
                // Re-runs CoerceValue on the current value; for example, Value 500 with
                // MaximumValue lowered to 300 becomes 300.
                numericBox.CoerceValue(ValueProperty);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Replaces the TextBox's own insertion. It builds the would-be text from the current text,
        /// the selection and the typed symbol, then clamps it, trims leading zeros, writes it back
        /// and places the caret. Symbols that IsSymbolValid rejects are simply swallowed.
        /// </summary>
        public void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox numericTextBox = sender as TextBox;
            bool valid = IsSymbolValid(Mask, e.Text);
            e.Handled = !valid;

            if (valid)
            {
                int selectionIndex = numericTextBox.CaretIndex;
                string text = numericTextBox.Text;
                bool skipValidation = false;
                int selectionLength = 0;
                // Any selection is cut out first and the caret moved to its start, so the typed
                // symbol replaces it.
                if (numericTextBox.SelectionLength > 0)
                {
                    text = text.Substring(0, numericTextBox.SelectionStart) + text.Substring(numericTextBox.SelectionStart + numericTextBox.SelectionLength);
                    selectionIndex = numericTextBox.SelectionStart;
                }
                // Existing separators are removed so that at most one remains, and the caret moves
                // left for each one that stood before it.
                if (e.Text == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                {
                    while (true)
                    {
                        int pos = text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                        if (pos == -1)
                            break;
                        text = text.Substring(0, pos) + text.Substring(pos + 1);
                        if (selectionIndex > pos)
                            selectionIndex--;
                    }
                    // A separator typed at the very start, or right after a negative sign, gets a
                    // 0 in front; for example, "-" with the caret at 1 becomes "-0".
                    if (selectionIndex == 0)
                    {
                        text = "0" + text;
                        selectionIndex++;
                    }
                    else if (selectionIndex == 1 && string.Empty + text[0] == CultureInfo.CurrentCulture.NumberFormat.NegativeSign)
                    {
                        text = CultureInfo.CurrentCulture.NumberFormat.NegativeSign + "0" + text.Substring(1);
                        selectionIndex++;
                    }
                    // At the end of the text, the separator plus a 0 is appended and that 0 is
                    // left selected so the next digit overtypes it. With a period separator, "12"
                    // becomes "12.0" with the caret at 3 and one character selected. Elsewhere the
                    // separator falls through to the normal insertion below.
                    if (selectionIndex == text.Length)
                    {
                        selectionLength = 1;
                        skipValidation = true;
                        text = text + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0";
                        selectionIndex++;
                    }
                }
                else if (e.Text == CultureInfo.CurrentCulture.NumberFormat.NegativeSign)
                {
                    // The negative sign toggles: if the text already has one, every sign is
                    // removed; otherwise one is prepended. The caret shifts by one either way, and
                    // the sign is never inserted at the caret.
                    skipValidation = true;
                    if (numericTextBox.Text.Contains(CultureInfo.CurrentCulture.NumberFormat.NegativeSign))
                    {
                        text = text.Replace(CultureInfo.CurrentCulture.NumberFormat.NegativeSign, string.Empty);
                        if (selectionIndex != 0)
                            selectionIndex--;
                    }
                    else
                    {
                        text = CultureInfo.CurrentCulture.NumberFormat.NegativeSign + numericTextBox.Text;

                        selectionIndex++;
                    }
                }
                if (!skipValidation)
                {
                    // Normal case: insert the typed text at the caret and step past it. For
                    // example, "15" with the caret at 1 and "2" typed gives "125" with the caret
                    // at 2.
                    text = text.Substring(0, selectionIndex) + e.Text + (selectionIndex < numericTextBox.Text.Length ? text.Substring(selectionIndex) : string.Empty);
                    selectionIndex++;
                }

                try
                {
                    // Convert.ToInt32 accepts only integer text in the current culture, so
                    // anything it rejects, including text that contains a decimal separator, lands
                    // in the catch and becomes "0".
                    int value = Convert.ToInt32(text);
                    int validValue = ValidateLimits(MinimumValue, MaximumValue, value);
                    // An out-of-range number is replaced by its limit: with limits 0..100, typing
                    // 3 after the 1 of "12" gives 132, which is shown as "100". A zero without a
                    // separator, such as "-0" or "000", becomes "0".
                    if (value != validValue)
                        text = validValue.ToString();
                    else if (value == 0 && !text.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                        text = "0";
                }
                catch
                {
                    text = "0";
                }
                // Strips leading zeros unless a separator follows, keeping the caret over the same
                // digit, so "05" becomes "5".
                while (text.Length > 1 && text[0] == '0' && string.Empty + text[1] != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                {
                    text = text.Substring(1);
                    if (selectionIndex > 0)
                        selectionIndex--;
                }
                // Same stripping after a negative sign, so "-07" becomes "-7".
                while (text.Length > 2 && string.Empty + text[0] == CultureInfo.CurrentCulture.NumberFormat.NegativeSign && text[1] == '0' && string.Empty + text[2] != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                {
                    text = CultureInfo.CurrentCulture.NumberFormat.NegativeSign + text.Substring(2);
                    if (selectionIndex > 1)
                        selectionIndex--;
                }
                // Clamping can shorten the text below the caret position, so the caret is pulled
                // back to the end.
                if (selectionIndex > text.Length)
                    selectionIndex = text.Length;
                // Writing Text raises TextChanged, which refills empty text and raises ZeroValue
                // for zero.
                numericTextBox.Text = text;
                numericTextBox.CaretIndex = selectionIndex;
                numericTextBox.SelectionStart = selectionIndex;
                numericTextBox.SelectionLength = selectionLength;
                // Marks the input handled so the TextBox does not insert e.Text again; the text
                // written above already contains it.
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Returns the trimmed text when it parses under the mask, and an empty string when it is
        /// null, empty or fails to parse. Any returns the trimmed text without a check.
        /// </summary>
        private string ValidateValue(MaskType mask, string value, int min, int max)
        {
            if (String.IsNullOrEmpty(value))
                return string.Empty;

            value = value.Trim();

            // perform pattern checks
            switch (mask)
            {
                case MaskType.Integer:
                    try
                    {
                        // Parses only to test the text; the trimmed string itself is what gets
                        // returned.
                        Convert.ToInt64(value);
                        return value;
                    }
                    catch
                    {
                        return string.Empty;
                    }

                case MaskType.Decimal:
                    try
                    {
                        Convert.ToDouble(value);
                        return value;
                    }
                    catch
                    {
                        return string.Empty;
                    }

                default:
                    return value;
            }
        }

        /// <summary>
        /// Returns min for values below min and max for values above max, testing min first; within
        /// range the value comes back unchanged. With min above max, a low value gets min and a
        /// high value gets max. The result still passes through Value's own coercion once it is
        /// assigned.
        /// </summary>
        private int ValidateLimits(int min, int max, int value)
        {
            if (!min.Equals(Double.NaN) && (value < min))
                return min;

            if (!max.Equals(Double.NaN) && (value > max))
                return max;
            if (String.IsNullOrEmpty(value.ToString()))
                return 1;

            return value;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once for the type. It creates the commands, points the default style key at this
        /// type so a style keyed to NumericTextBox supplies the template, and adds class handlers.
        /// The mouse-down handler passes true for handledEventsToo, so it still runs after the
        /// inner TextBox has handled the click.
        /// </summary>
        static NumericTextBox()
        {
            InitializeCommands();

            DefaultStyleKeyProperty.OverrideMetadata(m_typeofThis, new FrameworkPropertyMetadata(m_typeofThis));
            EventManager.RegisterClassHandler(m_typeofThis, Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseDownThunk), true);
            EventManager.RegisterClassHandler(m_typeofThis, DataObject.PastingEvent, new DataObjectPastingEventHandler(OnDataObjectPasting), true);
        }

        #region Constructors
        public NumericTextBox()
        {
        }

        #endregion // Constructors
        #endregion

        #region Properties

        //控件定义模板后显示的控件，这样可以覆盖此控件
        public TextBox EditableTextBox
        {
            // Looked up on every access; returns null until a template is applied, or when the
            // template has no TextBox named PART_EditableTextBox.
            get { return GetTemplateChild("PART_EditableTextBox") as TextBox; }
        }
        #endregion

        #region Operations

        /// <summary>
        /// Each template application subscribes four handlers to the template's TextBox.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //侦听这个控件设置的事件
            EditableTextBox.PreviewTextInput += new TextCompositionEventHandler(TextBox_PreviewTextInput);
            EditableTextBox.TextChanged += new TextChangedEventHandler(EditableTextBox_TextChanged);
            EditableTextBox.PreviewKeyDown += new KeyEventHandler(EditableTextBox_PreviewKeyDown);
            EditableTextBox.KeyUp += new KeyEventHandler(EditableTextBox_KeyUp);
        }

        #endregion // Operation

        #region Value
        //控件的值
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        //控件的字符串显示值
        public string ValueString
        {
            get { return (string)GetValue(ValueStringProperty); }
            set { SetValue(ValueStringProperty, value); }
        }
        
        public int MinimumValue
        {
            get { return (int)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }
        public int MaximumValue
        {
            get { return (int)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }
        /// <summary>
        /// Step for the Up and Down commands; a negative step reverses their direction.
        /// </summary>
        public int ValueChangeOnTime
        {
            get { return (int)GetValue(ValueChangeOnTimeProperty); }
            set { SetValue(ValueChangeOnTimeProperty, value); }
        }

        public MaskType Mask
        {
            get { return (MaskType)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        #endregion // Value

        #region Commands

        public static RoutedCommand IncreaseCommand
        {
            get { return m_increaseCommand; }
        }

        public static RoutedCommand DecreaseCommand
        {
            get { return m_decreaseCommand; }
        }

        /// <summary>
        /// Up and Down are bound on the TextBox class, so in any TextBox these keys raise the
        /// commands. The commands route up from the focused TextBox, and here only the class
        /// bindings on NumericTextBox execute them.
        /// </summary>
        private static void InitializeCommands()
        {
            // Increase Command
            m_increaseCommand = new RoutedCommand("IncreaseCommand", m_typeofThis);
            CommandManager.RegisterClassCommandBinding(
                m_typeofThis,
                new CommandBinding(m_increaseCommand, OnIncreaseCommand));
            CommandManager.RegisterClassInputBinding(
                typeof(TextBox), new InputBinding(m_increaseCommand, new KeyGesture(Key.Up)));

            // Decrease Command
            m_decreaseCommand = new RoutedCommand("DecreaseCommand", m_typeofThis);
            CommandManager.RegisterClassCommandBinding(
                m_typeofThis,
                new CommandBinding(m_decreaseCommand, OnDecreaseCommand));
            CommandManager.RegisterClassInputBinding(
                typeof(TextBox), new InputBinding(m_decreaseCommand, new KeyGesture(Key.Down)));
        }

        /// <summary>
        /// sender is the NumericTextBox whose class binding caught the routed command; any other
        /// sender is ignored.
        /// </summary>
        private static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            NumericTextBox curControl = sender as NumericTextBox;
            if (curControl != null)
            {
                curControl.m_IsValueChanged = true;
                curControl.OnIncrease();
            }
        }

        private static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            NumericTextBox curControl = sender as NumericTextBox;
            if (curControl != null)
            {
                curControl.m_IsValueChanged = true;
                curControl.OnDecrease();
            }
        }

        protected virtual void OnIncrease()
        {
            // Adds the step and clamps: Value 9998, step 5 and limits 0..10000 give 10003, then
            // 10000.
            Value = ValidateLimits(MinimumValue, MaximumValue, Value + ValueChangeOnTime);
        }

        protected virtual void OnDecrease()
        {
            // Subtracts the step and clamps: Value 2, step 5 and limits 0..10000 give -3, then 0.
            Value = ValidateLimits(MinimumValue, MaximumValue, Value - ValueChangeOnTime);
        }

        /// <summary>
        /// Under Integer and Decimal, a single negative sign passes, and under Decimal so does the
        /// decimal separator. Any other text passes only if every character satisfies Char.IsDigit.
        /// An empty string passes because the loop finds nothing to reject.
        /// </summary>
        private bool IsSymbolValid(MaskType mask, string str)
        {
            switch (mask)
            {
                case MaskType.Any:
                    return true;

                case MaskType.Integer:
                    if (str == CultureInfo.CurrentCulture.NumberFormat.NegativeSign)
                        return true;
                    break;

                case MaskType.Decimal:
                    if (str == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator || str == CultureInfo.CurrentCulture.NumberFormat.NegativeSign)
                        return true;
                    break;
            }

            if ((mask.Equals(MaskType.Integer)) || (mask.Equals(MaskType.Decimal)))
            {
                foreach (char c in str)
                    if (!Char.IsDigit(c))
                        return false;
                return true;
            }

            return false;
        }
        #endregion // Commands
        
        #region Events

        /// <summary>
        /// Handlers receive the old and new Value as RoutedPropertyChangedEventArgs&lt;int&gt;,
        /// bubbling up from this control.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<int> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
        #region Routed Events

        /// <summary>
        /// Raised from OnValueChanged after each effective change of Value; both values are already
        /// clamped.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), m_typeofThis);

        /// <summary>
        /// Raised by EditableTextBox_TextChanged whenever the TextBox text parses to 0, independent
        /// of Value.
        /// </summary>
        public static readonly RoutedEvent ZeroValueEvent =
              EventManager.RegisterRoutedEvent("ZeroValue", RoutingStrategy.Bubble, typeof(RoutedEventHandler), m_typeofThis);
        #endregion

        //点击鼠标
        private static void OnMouseDownThunk(object sender, MouseButtonEventArgs e)
        {
            // A click from outside focuses the control and counts as handled if focus moved. When
            // the string form of the click's original source ends in "TextBoxView", the editable
            // text is focused and fully selected.
            NumericTextBox numericBox = (NumericTextBox)sender;
            if (!numericBox.IsKeyboardFocusWithin)
            {
                e.Handled = numericBox.Focus() || e.Handled;
            }
            if (e.OriginalSource.ToString().EndsWith("TextBoxView"))
            {
                numericBox.m_IsValueChanged = true;
                numericBox.EditableTextBox.Focus();
                numericBox.EditableTextBox.SelectAll();
            }
        }

        //粘贴对象
        private static void OnDataObjectPasting(object sender, DataObjectPastingEventArgs e)
        {
            // An invalid paste is not cancelled but swapped for an empty text object, so the paste
            // goes ahead and inserts nothing.
            if (!IsDataValid(e.DataObject))
            {
                DataObject dataText = new DataObject();
                dataText.SetText(string.Empty);
                e.DataObject = dataText;
                e.Handled = false;
            }
        }

        //是否粘贴成功
        private static bool IsDataValid(IDataObject data)
        {
            // Accepts only non-blank text that int.TryParse reads as a number above zero. "42"
            // passes, while "0", "-3", "1.5" and out-of-range text fail, as does data with no text
            // format.
            bool result = false;

            if (data != null)
            {
                string dataText = data.GetData(DataFormats.Text) as string;

                if (!string.IsNullOrEmpty(dataText?.Trim()))
                {
                    int value = -1;

                    if (int.TryParse(dataText, out value) && value > 0)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }
        
        private void EditableTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the key-up is marked handled, which stops it routing further; the deletion
            // itself happens on key down, which PreviewKeyDown lets through.
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shift is not checked, so shifted digit keys pass here; the characters they produce are
        /// filtered later by TextBox_PreviewTextInput.
        /// </summary>
        private void EditableTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Lets through only top-row and keypad digits, Backspace, Left, Right, Delete, Up,
            // Down, Tab, minus and separator keys. Every other key is swallowed before the TextBox
            // sees it.
            if ((e.Key >= Key.D0) && (e.Key <= Key.D9)) //0 -9
            { }
            else
                 if ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9)) //0 - 9
            { }
            else
                     if ((e.Key == Key.Back) || (e.Key == Key.Right) || (e.Key == Key.Left) || (e.Key == Key.Delete)
                         || (e.Key == Key.Up) || (e.Key == Key.Down) || (e.Key == Key.Tab)
                         || (e.Key == Key.OemMinus) || (e.Key == Key.Subtract)
                         || (e.Key == Key.OemPeriod) || (e.Key == Key.OemComma) || (e.Key == Key.Decimal))  //back right left delete up down tab minus separator
            { }
            else
                e.Handled = true;
        }

        //该空间值改变后执行的事件
        public event RoutedEventHandler ZeroValue
        {
            add { AddHandler(ZeroValueEvent, value); }
            remove { RemoveHandler(ZeroValueEvent, value); }
        }
        //textbox的text改变了
        private void EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox currTextBox = sender as TextBox;

            // An emptied box is refilled with DefaultChange, "1". That assignment raises
            // TextChanged again, where "1" parses as non-zero and nothing more happens.
            if (String.IsNullOrEmpty(currTextBox.Text))
            {
                currTextBox.Text = DefaultChange.ToString();
                return;
            }

            int value;
            // Text that is not an integer, such as "1.5", is left as it is and raises nothing.
            if (!int.TryParse(currTextBox.Text, out value))
                return;

            // Fires on every text change that parses to zero; for example, deleting the 5 from
            // "50" leaves "0" and raises ZeroValue.
            if (value == 0)
            {
                RoutedEventArgs newEvent = new RoutedEventArgs(ZeroValueEvent);
                this.RaiseEvent(newEvent);
            }
        }

        #endregion // Event Handling
    }
}
