/*
 * Turns a ProgressBar's Value and its rendered size into ring geometry, exposed as dependency
 * properties a template can bind to. Two things call ComputeViewModelProperties: a change of
 * Value, reported through the overridden Value metadata, and every SizeChanged event. That method
 * rewrites Angle, Percent, the centre, the radii and Diameter together from Value, Minimum,
 * Maximum, ActualWidth, ActualHeight and HoleSizeFactor. The geometry properties are outputs of
 * that method, so values set on them from outside last only until the next recompute.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ZalnoVel.UI
{
    public class CircularProgressBar : ProgressBar
    {
        /// <summary>
        /// Holds Angle as a fraction of a full turn, from 0 at Minimum to 1 at Maximum, and is
        /// written by ComputeViewModelProperties.
        /// </summary>
        public static readonly DependencyProperty PercentProperty = DependencyProperty.Register("Percent", typeof(double), typeof(CircularProgressBar), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register("Diameter", typeof(double), typeof(CircularProgressBar), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(CircularProgressBar), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register("InnerRadius", typeof(double), typeof(CircularProgressBar), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty CentreXProperty = DependencyProperty.Register("CentreX", typeof(double), typeof(CircularProgressBar), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty CentreYProperty = DependencyProperty.Register("CentreY", typeof(double), typeof(CircularProgressBar), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(CircularProgressBar), new UIPropertyMetadata(0.0));
        /// <summary>
        /// Scales Radius to give InnerRadius and is only read by ComputeViewModelProperties, so 0.5
        /// makes the hole half the ring's radius.
        /// </summary>
        public static readonly DependencyProperty HoleSizeFactorProperty = DependencyProperty.Register("HoleSizeFactor", typeof(double), typeof(CircularProgressBar), new UIPropertyMetadata(0.0));


        static CircularProgressBar()
        {
            // Makes the control look up a style keyed by its own type instead of using
            // ProgressBar's default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircularProgressBar), new FrameworkPropertyMetadata(typeof(CircularProgressBar)));
            ValueProperty.OverrideMetadata(typeof(CircularProgressBar), new FrameworkPropertyMetadata(OnValuePropertyChanged));
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as CircularProgressBar)).ComputeViewModelProperties();
        }
        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        public double Diameter
        {
            get { return (double)GetValue(DiameterProperty); }
            set { SetValue(DiameterProperty, value); }
        }
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }
        public double CentreX
        {
            get { return (double)GetValue(CentreXProperty); }
            set { SetValue(CentreXProperty, value); }
        }

        public double CentreY
        {
            get { return (double)GetValue(CentreYProperty); }
            set { SetValue(CentreYProperty, value); }
        }
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        public double HoleSizeFactor
        {
            get { return (double)GetValue(HoleSizeFactorProperty); }
            set { SetValue(HoleSizeFactorProperty, value); }
        }
        public CircularProgressBar()
        {
            // The direct call below runs before layout, when ActualWidth and ActualHeight are
            // still 0, so the centre, radii and Diameter stay 0 until this handler fires after the
            // first layout pass.
            this.SizeChanged += (s, e) => { ComputeViewModelProperties(); };
            ComputeViewModelProperties();
        }


        protected virtual void ComputeViewModelProperties()
        {
            // Maps Value linearly onto 0 to 360 degrees: with Minimum 0, Maximum 100 and Value 25,
            // Angle is 90 and Percent below becomes 0.25.
            Angle = (Value - Minimum) * 360.0 / (Maximum - Minimum);

            CentreX = ActualWidth / 2;
            CentreY = ActualHeight / 2;

            // Taking the smaller half-side keeps the circle inside a non-square box. A 200 by 100
            // control gives a centre of (100, 50), Radius 50 and Diameter 100, and with
            // HoleSizeFactor 0.5 an InnerRadius of 25.
            Radius = Math.Min(CentreX, CentreY);

            Diameter = Radius * 2;

            InnerRadius = Radius * HoleSizeFactor;

            Percent = Angle / 360.0;
        }

    }
}
