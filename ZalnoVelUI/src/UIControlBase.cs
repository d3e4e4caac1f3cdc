using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Base for controls that load their own XAML layout when constructed and raise a bubbling
    /// RemoveControl event when Escape is pressed.
    /// </summary>
    public abstract class UIControlBase : ContentControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// * as a general principal, invoke InitializeComponent in the contructor of a derived class
        /// * This property is used to set the uri for Application.LoadComponent
        /// </summary>
        /// <param name="xaml">DataTemplate or other Xaml in resource folder</param>
        public UIControlBase(string xaml)
        {
            m_xaml = xaml;
            // This runs inside the base constructor, so an override of InitializeComponent runs
            // before the derived constructor body has set anything.
            InitializeComponent();
        }

        /// <summary>
        /// call LoadComponent method
        /// sure m_xaml is a relative path inside the resource folder,
        /// the uri is built as "/UI;component/resource/" + m_xaml
        /// </summary>
        /// <exception cref="System.Windows.Markup.XamlParseException"/>
        public virtual void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }

            if (string.IsNullOrEmpty(m_xaml))
            {
                return;
            }
            m_contentLoaded = true;
            Uri resourceUri = new Uri("/UI;component/" + "resource/" + m_xaml, UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceUri);
        }

        /// <summary>
        /// Set before LoadComponent is called, so a load that throws is not retried on a later
        /// call.
        /// </summary>
        protected bool m_contentLoaded;

        public bool IsContentLoaded { get { return m_contentLoaded; } }

        /// <summary>
        /// Left empty, so LoadComponent connects no named elements or XAML event handlers to
        /// members of this class.
        /// </summary>
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
        }

        /// <summary>
        /// 重写ApplyTemplete()
        /// </summary>
        public override void OnApplyTemplate()
        {
        }

        String m_xaml;
        static readonly Type m_typeofThis;
        public static readonly RoutedEvent RemoveControlEvent;
       
        /// <summary>
        /// The class handler is registered with handledEventsToo true, but OnRemoveControlThunk
        /// ignores events already marked handled.
        /// </summary>
        static UIControlBase()
        {
            m_typeofThis = typeof(UIControlBase);

            // Register Routed Event
            RemoveControlEvent = System.Windows.EventManager.RegisterRoutedEvent(
                     "RemoveControl",
                     RoutingStrategy.Bubble,
                     typeof(System.Windows.RoutedEventHandler),
                     m_typeofThis);

            //register class handler
            System.Windows.EventManager.RegisterClassHandler(m_typeofThis, RemoveControlEvent, new RoutedEventHandler(OnRemoveControlThunk), true);
        }

        public event RoutedEventHandler RemoveControl
        {
            add { AddHandler(RemoveControlEvent, value); }
            remove { RemoveHandler(RemoveControlEvent, value); }
        }

        /// <summary>
        /// 用于发射(raise)定义好的事件
        /// </summary>
        /// <param name="revent"></param>
        internal void RaiseEventImpl(RoutedEvent revent)
        {
            RoutedEventArgs e = new RoutedEventArgs(revent, this);
            RaiseEvent(e);
        }

        private static void OnRemoveControlThunk(object sender, RoutedEventArgs e)
        {
            // As RemoveControl bubbles, each enclosing UIControlBase gets OnRemoveControl until
            // some handler marks the event handled.
            if (e.Handled == false)
            {
                UIControlBase control = sender as UIControlBase;
                if (control != null)
                {
                    control.OnRemoveControl(e);
                }
            }
        }

        /// <summary>
        /// 移除当前ToolWindow，需要重写
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnRemoveControl(RoutedEventArgs e)
        {
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Acts only when the keyboard device also reports Escape as down, not just when e.Key
            // says so.
            if ((Keyboard.GetKeyStates(Key.Escape) & KeyStates.Down) > 0)
            {
                switch (e.Key)
                {
                    case Key.Escape:
                        // Marking the key handled stops Escape from reaching KeyDown handlers; the
                        // RemoveControl event raised next is separate and still bubbles.
                        e.Handled = true;
                        RaiseEventImpl(RemoveControlEvent);
                        break;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

    }
}
