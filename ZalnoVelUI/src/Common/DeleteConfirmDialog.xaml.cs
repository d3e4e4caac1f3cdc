/*
 * Confirmation dialog for deleting an item. Callers set the message text and choose which of the
 * two message lines and the "tip again" checkbox are visible. When the window loads, it picks its
 * height and layout from that combination. Either button stores the choice in IsOKButtonProperty,
 * sets TipAgain from the checkbox, and calls HideWindowAnimation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI.Common
{
    public partial class DeleteConfirmDialog : AnimationWindow, INotifyPropertyChanged
    {
        private string msgContent2;
        public string MsgContent2
        {
            set { this.SetProperty(ref msgContent2, value, "MsgContent2"); }
            get { return this.msgContent2; }
        }

        private string msgContent1;
        public string MsgContent1
        {
            set { this.SetProperty(ref msgContent1, value, "MsgContent1"); }
            get { return this.msgContent1; }
        }

        private bool isChecked = false;
        public bool IsChecked
        {
            set { this.SetProperty(ref isChecked, value, "IsChecked"); }
            get { return this.isChecked; }
        }

        /// <summary>
        /// Set only by the button handlers, as the inverse of IsChecked, so ticking the box yields
        /// false.
        /// </summary>
        public bool TipAgain { get; set; }

        public DeleteConfirmDialog()
            : base()
        {
            this.InitializeComponent();
            // With the window as its own DataContext, the XAML can bind to MsgContent1,
            // MsgContent2 and IsChecked.
            this.DataContext = this;

            // Sizing waits for Loaded so that visibility set by the Set/Show methods after
            // construction is already in place.
            this.Loaded += DeleteConfirmDialog_Loaded;
        }

        void DeleteConfirmDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Case 1: all three parts are visible, so the window grows to 248 and the button row's
            // bottom margin becomes 6.
            if (this.PART_MsgContent1.Visibility == this.PART_MsgContent2.Visibility
                && this.PART_MsgContent2.Visibility == this.PART_CboxTipAgain.Visibility
                && this.PART_CboxTipAgain.Visibility == Visibility.Visible)
            {
                this.Height = 248;
                this.PART_BtnsContainer.Margin = new Thickness(this.PART_BtnsContainer.Margin.Left, this.PART_BtnsContainer.Margin.Top,
                    this.PART_BtnsContainer.Margin.Right, 6);
            }

            // Case 2: the tip and checkbox are visible but the first message is not, so the
            // local-book layout is used and sized to its text; an ActualHeight of 40 gives 198 +
            // 40 - 20 = 218.
            if (this.PART_MsgContent2.Visibility == this.PART_CboxTipAgain.Visibility
                && this.PART_MsgContent1.Visibility != this.PART_CboxTipAgain.Visibility
                && this.PART_CboxTipAgain.Visibility == Visibility.Visible)
            {
                this.PART_LocalBookContainer.Visibility = Visibility.Visible;
                this.PART_CommonContainer.Visibility = Visibility.Collapsed;
                // Forces a layout pass so ActualHeight reflects the newly visible text.
                this.PART_MsgContentLocal.UpdateLayout();
                this.Height = 198 + PART_MsgContentLocal.ActualHeight - 20;
            }

            // Case 3: none of the three parts shows, so the height becomes 160. Combinations that
            // match no case keep the XAML height.
            if (this.PART_MsgContent1.Visibility == this.PART_CboxTipAgain.Visibility
                && this.PART_MsgContent2.Visibility != Visibility.Visible
                && this.PART_CboxTipAgain.Visibility != Visibility.Visible)
            {
                this.Height = 160;
            }
        }

        public void SetMessageContent2Visibility(bool show)
        {
            this.PART_MsgContent2.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowTipAgain(bool show)
        {
            this.PART_CboxTipAgain.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetMessageContent1Visibility(bool show)
        {
            this.PART_MsgContent1.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetBookName(string bookName)
        {
            // The localized resource is a format string whose placeholder receives bookName.
            this.MsgContent1 = string.Format(StringUtils.GetStringByID("SID_SHELF_DELETECONFIRM"), bookName);
        }

        /// <summary>
        /// Also shows the checkbox, which leads Loaded into case 1 or case 2 depending on the first
        /// message.
        /// </summary>
        public void SetTipContent(string content)
        {
            this.MsgContent2 = content;
            this.PART_MsgContent2.Visibility = Visibility.Visible;
            this.ShowTipAgain(true);
        }

        private void BtnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = false;
            this.TipAgain = !this.IsChecked;
            this.HideWindowAnimation();
        }

        private void BntOk_Clicked(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = true;
            this.TipAgain = !this.IsChecked;
            this.HideWindowAnimation();
        }

        #region Event Handler
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when the value is unchanged; object.Equals treats two
        /// nulls as equal.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, string propertyName)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            this.OnPropertyChanged(propertyName);

            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
