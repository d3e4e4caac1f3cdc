/*
 * A Window base with a bindable CaptionButtonMargin: the getter returns zero while maximized and
 * the stored margin otherwise. The class raises PropertyChanged itself, and every window state
 * change re-announces the property so bindings re-read it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ZalnoVel.UI
{
    public class CustomChromeWindow : Window, INotifyPropertyChanged
    {
        private Thickness _captionButtonMargin = new Thickness(0, 0, 0, 0);

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            if (WindowState != WindowState.Maximized)
            {
                CaptionButtonMargin = new Thickness(0);
            }
            // Raised unconditionally because the getter depends on WindowState, which the setter's
            // equality check cannot see: maximizing leaves the field unchanged, yet the getter now
            // returns zero.
            OnPropertyChanged(("CaptionButtonMargin"));
        }
        public Thickness CaptionButtonMargin
        {
            get
            {
                if (WindowState == WindowState.Maximized)
                {
                    return new Thickness(0, 0, 0, 0);
                }
                else
                {
                    return _captionButtonMargin;
                }
            }
            set
            {
                if (_captionButtonMargin != value)
                {
                    _captionButtonMargin = value;
                    OnPropertyChanged(("CaptionButtonMargin"));
                }
            }
        }
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
