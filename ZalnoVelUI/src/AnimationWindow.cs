/*
 * Base window that fades and scales itself in when it loads and out before it closes, by animating
 * its own Opacity and ScaleTimes dependency properties with one shared Storyboard.
 * ShowWindowAnimation picks the owner and taskbar settings, hooks Loaded through
 * AdjustWindowStartUpLocation and then shows the window modally or not; the Loaded handler runs
 * PrepareWindowAnimation. Closing goes through HideWindowAnimation, whose fade's Completed handler
 * sets DialogResult from IsOKButtonProperty and closes the window. Subclasses can veto the hide in
 * WindowLeftAnimation_Before and react to the end of the show in WindowShowAnimation_Completed.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ZalnoVel.Common.Utils;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace ZalnoVel.UI
{
    public class AnimationWindow : Window
    {
        #region delegate

        /// <summary>
        /// Callback type for the two public title-button fields below; it takes no arguments and
        /// returns a bool.
        /// </summary>
        public delegate bool TitleButtonDelegate();

        #endregion

        #region private members

        /// <summary>
        /// Durations in seconds: 0.2 for the scale and fade in, 0.3 for the fade out, which is also
        /// when the closing scale keyframes end.
        /// </summary>
        private const double m_StoryboardShowTime = 0.2;
        private const double m_StoryboardHideTime = 0.3;
        /// <summary>
        /// Chooses the DialogResult written when the hide animation completes: true by default,
        /// false when set to false before HideWindowAnimation runs.
        /// </summary>
        private bool m_bIsOKButton = true;

        #endregion

        #region public members

        public TitleButtonDelegate m_dCloseButtonDelegate;
        public TitleButtonDelegate m_dMinButtonDelegate;

        #endregion

        #region public properties

        public bool IsOKButtonProperty
        {
            get { return m_bIsOKButton; }
            set { m_bIsOKButton = value; }
        }

        #endregion

        #region dependency properties

        /// <summary>
        /// Registered under the name CloseButtonVisibility, which is the name bindings and styles
        /// use; the constructor sets it to Visible.
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisisbilityProperty =
          DependencyProperty.Register("CloseButtonVisibility",
                                      typeof(Visibility),
                                      typeof(AnimationWindow));

        public Visibility CloseButtonVisibility
        {
            get { return (Visibility)GetValue(CloseButtonVisisbilityProperty); }
            set { SetValue(CloseButtonVisisbilityProperty, value); }
        }

        /// <summary>
        /// Unlike the close button, the minimize button is collapsed unless a caller or style sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty MinButtonVisibilityProperty =
            DependencyProperty.Register("MinButtonVisibility",
                                        typeof(Visibility),
                                        typeof(AnimationWindow),
                                        new PropertyMetadata(Visibility.Collapsed));

        public Visibility MinButtonVisibility
        {
            get { return (Visibility)GetValue(MinButtonVisibilityProperty); }
            set
            {
                SetValue(MinButtonVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty MinButtonToolTipProperty =
            DependencyProperty.Register("MinButtonToolTip",
                                        typeof(string),
                                        typeof(AnimationWindow));

        public string MinButtonToolTip
        {
            get { return (string)GetValue(MinButtonToolTipProperty); }
            set { SetValue(MinButtonToolTipProperty, value); }
        }

        /// <summary>
        /// Animated from 0 to 1 on show and through the keyframes on hide; the constructor sets it
        /// to 0, so it holds 0 until the show animation runs.
        /// </summary>
        public static readonly DependencyProperty ScaleTimesProperty =
            DependencyProperty.Register("ScaleTimes",
                                        typeof(double),
                                        typeof(AnimationWindow));

        // 放大倍数
        public double ScaleTimes
        {
            get { return (double)GetValue(ScaleTimesProperty); }
            set { SetValue(ScaleTimesProperty, value); }
        }

        /// <summary>
        /// Set by PrepareWindowAnimation to half of Width and Height, e.g. 200 and 150 for a 400 by
        /// 300 window.
        /// </summary>
        public static readonly DependencyProperty CenterXProperty =
            DependencyProperty.Register("CenterX",
                                        typeof(double),
                                        typeof(AnimationWindow));

        public double CenterX
        {
            get { return (double)GetValue(CenterXProperty); }
            set { SetValue(CenterXProperty, value); }
        }

        public static readonly DependencyProperty CenterYProperty =
            DependencyProperty.Register("CenterY",
                                        typeof(double),
                                        typeof(AnimationWindow));

        public double CenterY
        {
            get { return (double)GetValue(CenterYProperty); }
            set { SetValue(CenterYProperty, value); }
        }

        #endregion

        #region Constructors

        public AnimationWindow()
        {
            CloseButtonVisibility = Visibility.Visible;
            ScaleTimes = 0;
        }

        #endregion

        #region private method

        /// <summary>
        /// Shared by the show and hide animations; both Begin it on this window, so their children
        /// animate this window's own ScaleTimes and Opacity.
        /// </summary>
        Storyboard m_sb = new Storyboard();

        #endregion

        #region show animation

        /// <summary>
        /// Runs its body on the UI dispatcher through UIDispatcher.Invoke_Syn. r stays null for a
        /// non-modal show or a null ShowDialog result, and both map to false; a modal call returns
        /// the DialogResult once the window closes.
        /// </summary>
        public bool ShowWindowAnimation(bool modal = true, bool showInTaskbar = false)
        {
            bool? r = null;
            UIDispatcher.Invoke_Syn(new System.Threading.ThreadStart(delegate
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                this.ShowInTaskbar = showInTaskbar;
                //父窗口最大化或最小化时,改变子窗口弹出位置
                if (System.Windows.Application.Current.MainWindow.Visibility == Visibility.Visible)
                {
                    this.Owner = System.Windows.Application.Current.MainWindow;
                }
                //最小化时
                if (this.Owner == null || this.Owner.Visibility == Visibility.Collapsed || this.Owner.WindowState == WindowState.Minimized)
                {
                    this.ShowInTaskbar = true;
                }

                // Must come before ShowDialog or Show: it hooks Loaded, which starts the show
                // animation.
                AdjustWindowStartUpLocation(this);
                if (modal)
                {
                    r = ShowDialog();
                }
                else
                {
                    Show();
                }
            }));

            if (r == null)
                return false;
            else
                return (bool)r;
        }

        /// <summary>
        /// Called from the Loaded handler. It puts the render origin at the centre, adds a 0.2 s
        /// scale and a 0.2 s fade from 0 to 1 to the shared storyboard and starts it as
        /// controllable on this window.
        /// </summary>
        public void PrepareWindowAnimation()
        {
            this.CenterX = this.Width / 2;
            this.CenterY = this.Height / 2;

            this.RenderTransformOrigin = new Point(0.5, 0.5);

            // “缩放、变透明度”变化（合并后）
            DoubleAnimation scaleAnimation
                = GlobalUtil.CreateDoubleAnimation(0, 1, m_StoryboardShowTime);

            DoubleAnimation tranAnimation
                = GlobalUtil.CreateDoubleAnimation(0, 1, m_StoryboardShowTime);

            m_sb.Children.Add(scaleAnimation);
            m_sb.Children.Add(tranAnimation);

            Storyboard.SetTargetProperty(scaleAnimation, new PropertyPath("ScaleTimes"));
            Storyboard.SetTargetProperty(tranAnimation, new PropertyPath("Opacity"));

            // WindowShowAnimation_Completed is subscribed on the storyboard itself, not on one
            // animation.
            m_sb.Completed += WindowShowAnimation_Completed;
            m_sb.SpeedRatio = 1.0;
            //开始动画
            m_sb.Begin(this, true);
        }

        #endregion

        #region hide animation

        /// <summary>
        /// Starts the closing animation instead of closing at once; the window closes only from
        /// WindowLeftAnimation_Completed. Returning false from WindowLeftAnimation_Before leaves
        /// the window open.
        /// </summary>
        public void HideWindowAnimation()
        {
            // “放大、变透明度”变化
            if (!WindowLeftAnimation_Before())
                return;

            // Grows the longer side by 25 units at the first keyframe: a 400 by 300 window gives
            // (400 + 25) / 400 = 1.0625.
            double scaleValue;
            if (this.ActualHeight > this.ActualWidth)
                scaleValue = (this.ActualHeight + 25) / this.ActualHeight;
            else
                scaleValue = (this.ActualWidth + 25) / this.ActualWidth;

            DoubleAnimationUsingKeyFrames scaleAnimation = new DoubleAnimationUsingKeyFrames();
            // The first keyframe reaches that scale after 0.09 s; the second ends at 0.3 s.
            scaleAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(scaleValue, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.09))));
            scaleAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(m_StoryboardHideTime, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(m_StoryboardHideTime))));

            DoubleAnimation tranAnimation
                = GlobalUtil.CreateDoubleAnimation(1, 0, m_StoryboardHideTime);

            // Completion is taken from the fade animation, which carries the close logic.
            tranAnimation.Completed += WindowLeftAnimation_Completed;

            // Removes the show animations so only the hide pair runs.
            m_sb.Children.Clear();
            m_sb.Children.Add(scaleAnimation);
            m_sb.Children.Add(tranAnimation);

            Storyboard.SetTargetProperty(scaleAnimation, new PropertyPath("ScaleTimes"));
            Storyboard.SetTargetProperty(tranAnimation, new PropertyPath("Opacity"));
            
            m_sb.SpeedRatio = 1.0;
            //开始动画
            m_sb.Begin(this, true);
        }

        #endregion

        #region virtual methods

        protected virtual void WindowShowAnimation_Completed(object sender, EventArgs e)
        {

        }

        protected virtual bool WindowLeftAnimation_Before()
        {
            return true;
        }

        /// <summary>
        /// GlobalUtil.IsModel guards the DialogResult write; WPF throws when DialogResult is set on
        /// a window not shown as a dialog, so the try logs that case instead of stopping the close.
        /// </summary>
        protected virtual void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            if (GlobalUtil.IsModel(this))
            {
                
                try
                {
                    if (IsOKButtonProperty)
                    {
                        this.DialogResult = true;
                        
                    }
                    else
                    {
                        this.DialogResult = false;
                    }
                }
                catch (Exception ex)
                {
                    GlobalTrace.CommonLog.Error(ex.Message);
                }
            }
            // Close runs in both branches, and GlobalUtil.ForceGC is called after it.
            this.Close();
            //显示中止后，强制垃圾回收
            GlobalUtil.ForceGC();
        }

        #endregion

        #region public method

        /// <summary>
        /// Whatever window is passed, the handler added to its Loaded calls this instance's
        /// PrepareWindowAnimation.
        /// </summary>
        public void AdjustWindowStartUpLocation(System.Windows.Window window)
        {
            window.Loaded += new RoutedEventHandler(window_Loaded);
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            PrepareWindowAnimation();
        }

        #endregion

        #region protected method

        /// <summary>
        /// Walks up the visual tree starting from the parent of dObject and returns the first
        /// Window found, or null at the root; dObject itself is never returned, even if it is a
        /// Window.
        /// </summary>
        protected Window GetParentWindow(DependencyObject dObject)
        {

            while (dObject != null)
            {
                dObject = VisualTreeHelper.GetParent(dObject);

                if (dObject is Window)
                {
                    return dObject as Window;
                }
            }

            return null;
        }
        #endregion
    }
}
