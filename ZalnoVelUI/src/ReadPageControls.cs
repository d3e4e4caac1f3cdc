using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZalnoVel.UI
{
    /// <summary>
    /// A bookmark picture on the reading pages.
    /// </summary>
    public class ZalnovelBitmap : Image
    {
    }

    /// <summary>
    /// The "please wait" layer of the reading pages: a message shown until Hide.
    /// </summary>
    public class WaitControl : ContentControl
    {
        public WaitControl()
        {
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
        }

        public void SetContent(string message)
        {
            Content = message;
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// A message shown on the reading page for a moment.
    /// </summary>
    public class MessageControl : ContentControl
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public MessageControl()
        {
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            timer.Tick += delegate
            {
                timer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public void Show(string message, int milliseconds)
        {
            Content = message;
            Visibility = Visibility.Visible;
            timer.Stop();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Start();
        }
    }
}
