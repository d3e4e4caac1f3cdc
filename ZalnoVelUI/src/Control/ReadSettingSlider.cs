/*
 * A Slider whose template supplies two Borders drawn either side of the current value, sized in
 * code, and a Grid used as the coordinate space for clicks. OnApplyTemplate finds the named parts,
 * sizes both Borders from the current Value and hooks their left-button presses, and
 * OnValueChanged resizes them after each later change. A press on either Border maps the click's X
 * position within the Grid onto the Minimum to Maximum range and sets Value, which in turn
 * triggers the resize. OnDestory detaches the press handlers and has to be called by the owner to
 * release them.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace ZalnoVel.UI
{
    public class ReadSettingSlider : Slider
    {
        static ReadSettingSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ReadSettingSlider), new FrameworkPropertyMetadata(typeof(ReadSettingSlider)));
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // Changes of 0.001 or less leave the Borders as they are.
            if (Math.Abs(oldValue - newValue) <= 0.001)
            {
                return;
            }
            // A range of 0.001 or less is skipped so the width formulas below never divide by zero
            // or a near-zero span.
            if (Math.Abs(Maximum - Minimum) <= 0.001)
            {
                return;
            }
            if (null != _lefBorder)
            {
                // The left Border spans Minimum to the value. With Minimum 0, Maximum 10, a
                // 200-pixel control and Value 2.5, partWidth is 50, trimmed by DefHafWidth to 45,
                // while the right Border gets 150 trimmed to 145. A width of 5 or less is kept
                // untrimmed.
                double partWidth = (newValue - Minimum) * GetControlMax() / (Maximum - Minimum);
                if (partWidth > DefHafWidth)
                {
                    partWidth -= DefHafWidth;
                }
                _lefBorder.Width = partWidth;
            }
            if (null != _rigBorder)
            {
                double partWidth = GetControlMax() - (newValue - Minimum) * GetControlMax() / (Maximum - Minimum);
                if (partWidth > DefHafWidth)
                {
                    partWidth -= DefHafWidth;
                }
                _rigBorder.Width = partWidth;
            }
        }

        public void OnDestory()
        {
            if (null != _rigBorder)
            {
                // Removal works with a fresh delegate because delegates compare equal when they
                // share target and method.
                _rigBorder.MouseLeftButtonDown -= new MouseButtonEventHandler(RepeatButtonMouseLeftButtonDown);
            }
            if (null != _lefBorder)
            {
                _lefBorder.MouseLeftButtonDown -= new MouseButtonEventHandler(RepeatButtonMouseLeftButtonDown);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _myGrid = GetTemplateChild("ReadSettingGrid") as Grid;
            _lefBorder = GetTemplateChild("LefBorder") as Border;
            _rigBorder = GetTemplateChild("RigBorder") as Border;
            if (null != _rigBorder)
            {
                double partWidth = GetControlMax() - (Value - Minimum) * GetControlMax() / (Maximum - Minimum);
                if (partWidth > DefHafWidth)
                {
                    partWidth -= DefHafWidth;
                }
                _rigBorder.Width = partWidth;
                _rigBorder.MouseLeftButtonDown += new MouseButtonEventHandler(RepeatButtonMouseLeftButtonDown);
            }
            if (null != _lefBorder)
            {
                double partWidth = (Value - Minimum) * GetControlMax() / (Maximum - Minimum);
                if (partWidth > DefHafWidth)
                {
                    partWidth -= DefHafWidth;
                }
                _lefBorder.Width = partWidth;
                _lefBorder.MouseLeftButtonDown += new MouseButtonEventHandler(RepeatButtonMouseLeftButtonDown);
            }
        }

        private void RepeatButtonMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (null == _myGrid)
            {
                return;
            }
            Point pointOnPb = e.GetPosition(_myGrid);
            double fWidth = GetControlMax();
            double fX = pointOnPb.X;
            // Clicks outside the Grid are clamped to 0..width. On a 200-pixel control an X of 250
            // counts as 200 and yields Maximum, and a negative X yields Minimum.
            double fXLimited = ControlHelper.CheckBound(fX, fWidth);
            double fNewValue = Minimum;
            // With no usable width the click resolves to Minimum.
            if (Math.Abs(fWidth) > 0.0001)
            {
                fNewValue = fNewValue + (Maximum - Minimum) * (fXLimited / fWidth);
            }
            SyncValueAndPosition(fNewValue, Value);
        }

        private void SyncValueAndPosition(double newValue, double oldValue)
        {
            newValue = ControlHelper.CheckBound(newValue, Minimum, Maximum);
            // Differences under 0.00001 skip the assignment, so no ValueChanged is raised for a
            // value that has not really moved.
            if (Math.Abs(oldValue - newValue) < 0.00001)
            {
                return;
            }
            Value = newValue;
        }

        private const int DefHafWidth = 5;
        private Grid _myGrid;
        private Border _lefBorder;
        private Border _rigBorder;
        /// <summary>
        /// Prefers the rendered width and falls back to the declared Width before layout has
        /// produced one.
        /// </summary>
        private double GetControlMax()
        {
            if (Math.Abs(ActualWidth) > 0.0001)
            {
                return ActualWidth;
            }
            return Width;
        }

        public class ControlHelper
        {
            public static double CheckBound(double value, double max)
            {
                return CheckBound(value, 0.0, max);
            }

            /// <summary>
            /// Clamps to the range min to max, and a value equal to a bound returns that bound.
            /// </summary>
            public static double CheckBound(double value, double min, double max)
            {
                if (value <= min)
                {
                    value = min;
                }
                else if (value >= max)
                {
                    value = max;
                }
                return value;
            }
        }
    }
}
