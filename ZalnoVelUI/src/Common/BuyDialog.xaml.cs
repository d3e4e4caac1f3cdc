/*
 * Shows a purchase dialog for either a whole book or a run of unpaid chapters, with the layout and
 * the allowed quantity range set by SetContent from the billing type. Chapter prices are turned
 * into running totals so that choosing N chapters reads the price of the Nth entry. The quantity
 * box and the two radio buttons recompute the price message as the user changes them. On confirm
 * or cancel the dialog records IsOKButtonProperty and the chosen mode and quantity, then hides
 * itself with its animation. The auto-buy checkbox saves the setting to the database and tells the
 * reading page at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.DataStruct;

namespace ZalnoVel.UI.Common
{
    /// <summary>
    /// BuyDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BuyDialog : AnimationWindow
    {
        /// <summary>
        /// Together with _bookid, passed to DBService.SetUserBookAutoBuy whenever the auto-buy
        /// checkbox changes.
        /// </summary>
        private int _rpid;
        private int _bookid;

        public BuyDialog(int rpid, int bookid, bool isAutoBuy)
        {
            _rpid = rpid;
            _bookid = bookid;
            // AutoBuy is set before InitializeComponent, so the checkbox's initial state and the
            // property already match when the control is built.
            AutoBuy = isAutoBuy;
            InitializeComponent();
            CBox_AutoBuy.IsChecked = isAutoBuy;
            PART_BuyNum.Mask = NumericTextBox.MaskType.Integer;
            this.Loaded += BuyDialog_Loaded;
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // Return is passed to UIUtil.HackCallEvent with the sure button and its Click event
            // name, so Enter acts like the confirm button. Marking it handled stops the key from
            // reaching other handlers.
            if (e.Key == Key.Return)
            {
                UIUtil.HackCallEvent(PART_sureButton, "Click", EventArgs.Empty);
                e.Handled = true;
            }
            base.OnPreviewKeyUp(e);
        }

        private void BuyDialog_Loaded(object sender, RoutedEventArgs e)
        {
            PART_BtnOk.Focus();
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // OnRender runs on each render pass, so keyboard focus goes back to the quantity box
            // every time the window is redrawn, not only once.
            PART_BuyNum.Focus();
        }

        /// <param name="maxCount">需要购买的最大章节数目</param>
        /// <param name="billingType">计费类型</param>
        /// <param name="maxValue">最大点卷数目</param>
        public void SetContent(double maxCount, string billingType, double maxValue = 0.0, ObservableCollection<OrderChapter> unPayChapters = null)
        {
            BillingType = billingType;
            // Only "0011" (whole book) and "0121" (chapters) change the layout. Any other value
            // sets only BillingType.
            switch (billingType)
            {
                case "0011":
                    Title = "购买本书";
                    PART_WholeBookContainer.Visibility = Visibility.Visible;
                    PART_SerialsContainer.Visibility = Visibility.Hidden;
                    PART_MoneyNeeded.Text = maxCount.ToString();
                    PART_MsgContent.Content = StringUtils.GetStringByID("SID_Buy_IsVipBook");
                    this.Height = 230;
                    this.Width = 380;
                    // The cast drops any fraction, so a maxCount of 12.7 gives 12 here and as the
                    // upper limit of the quantity box.
                    MaxValue = (int)maxCount;

                    //整本购买时购买数量的范围为1到maxCount
                    PART_BuyNum.MinimumValue = 1;
                    PART_BuyNum.MaximumValue = (int)maxCount;
                    break;
                case "0121":
                    Title = "购买本章";
                    PART_WholeBookContainer.Visibility = Visibility.Hidden;
                    PART_SerialsContainer.Visibility = Visibility.Visible;
                    MaxChapterCount = maxCount;
                    // Used as the upper limit of the quantity box, one step per unpaid chapter.
                    var cpCount = unPayChapters != null ? unPayChapters.Count : 0;


                    PriceCollection = new ObservableCollection<OrderChapter>();

                    if (unPayChapters != null && unPayChapters.Count > 0)
                    {
                        // lp carries the running total. Prices 3, 5 and 2 become 3, 8 and 10, so
                        // entry N holds the cost of buying the first N chapters. The caller's
                        // OrderChapter items are changed in place.
                        var lp = 0;
                        foreach (var up in unPayChapters)
                        {
                            up.Price += lp;
                            lp = up.Price;

                            PriceCollection.Add(up);
                        }

                        // With the default quantity of 1, the first running total is the price of
                        // a single chapter.
                        PayValue = PriceCollection[0].Price;
                        PAET_PriceMessage.Text = string.Format("购买{0}章，消费{1}点卷", 1, PayValue);

                        PART_BuyNum.MinimumValue = 1;
                        PART_BuyNum.MaximumValue = cpCount;
                    }
                    else
                    {
                        // With no unpaid chapter list, only the all-chapters option can be chosen.
                        // The quantity range is pinned to 0, and the message shows maxCount
                        // chapters for maxValue.
                        PART_DownRadio.IsChecked = true;
                        PART_UpRadio.IsEnabled = false;
                        PART_BuyNum.MinimumValue = 0;
                        PART_BuyNum.MaximumValue = 0;
                        PAET_PriceMessage.Text = string.Format("购买{0}章，消费{1}点卷", maxCount, maxValue);
                    }

                    // MaxValue is shown again when the whole-book radio button is checked.
                    MaxValue = (int)maxValue;
                    PART_MsgContent.Content = StringUtils.GetStringByID("SID_Buy_IsVipChapter");
                    break;
            }
        }

        public double MaxChapterCount { get; set; }

        public string BillingType { get; set; }

        /// <summary>
        /// 指定购买的章节价格
        /// </summary>
        public int PayValue { get; set; }

        private int MaxValue { get; set; }

        private ObservableCollection<OrderChapter> PriceCollection { get; set; }

        public bool AutoBuy { get; set; }

        #region C#依赖属性

        /// <summary>
        /// The default "1" matches the minimum quantity of 1 used when unpaid chapters exist.
        /// </summary>
        public static readonly DependencyProperty BuyQuantityProperty = DependencyProperty.Register("BuyQuantity", typeof(string), typeof(BuyDialog), new UIPropertyMetadata("1"));

        public string BuyQuantity
        {
            get { return GetValue(BuyQuantityProperty) as string; }
            set { SetValue(BuyQuantityProperty, value); }
        }

        public static readonly DependencyProperty BuyAllChapterProperty = DependencyProperty.Register("BuyAllChapter", typeof(bool), typeof(BuyDialog), new UIPropertyMetadata(false));

        /// <summary>
        /// Set by the confirm button: true when the down radio button is checked, meaning all
        /// chapters are bought.
        /// </summary>
        public bool BuyAllChapter//购买全本章节
        {
            get { return (bool)GetValue(BuyAllChapterProperty); }
            set { SetValue(BuyAllChapterProperty, value); }
        }

        #endregion C#依赖属性

        #region 控件响应事件

        private void PART_sureButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            // IsChecked is a nullable bool, so a null (indeterminate) state goes to the else
            // branch and counts as buying all chapters.
            if (PART_DownRadio.IsChecked == false)
            {
                BuyAllChapter = false;
            }
            else
            {
                BuyAllChapter = true;
                // In all-chapters mode the quantity becomes the chapter count as text, for example
                // 12 becomes "12", whatever the box held.
                BuyQuantity = MaxChapterCount.ToString();
            }

            HideWindowAnimation();
        }

        private void PART_cancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }

        private void NTBox_ZeroValue(object sender, RoutedEventArgs e)
        {
            NumericTextBox ntBox = sender as NumericTextBox;
            // When the box reaches zero, its value and its visible text are both reset to 1.
            ntBox.Value = 1; // Defalut Value
            ntBox.EditableTextBox.Text = "1"; //Default Value
        }

        private void autoBuy_Changed(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) checkbox state counts as off.
            AutoBuy = CBox_AutoBuy.IsChecked.HasValue && CBox_AutoBuy.IsChecked.Value;
            // The choice is saved per user, per rpid and per book, then sent to the reading page
            // as the string "TRUE" or "FALSE".
            DBService.SetUserBookAutoBuy(ApiPoolData.Instance.SDID, _rpid, _bookid, AutoBuy);
            PageMsg msg = new PageMsg(PAGE_MESSAGE_TYPE.AUTO_BUY_CHAPTER, AutoBuy ? "TRUE" : "FALSE");

            UIMaster.GetUIMaster().SendMessageToPage(PAGE.READ_PAGE, msg);
        }

        /// <summary>
        /// C#响应PART_BuyNum.xaml_ValueChanged委托，在Siver-Light里面委托不能自动关联到控件的事件，
        /// </summary>
        private void PART_BuyNum_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            int num = e.NewValue;

            //购买数量为0时显示消费0点卷，不再计算价格
            if (num == 0)
            {
                PAET_PriceMessage.Text = string.Format("购买{0}章，消费{1}点卷", 0, 0);
                return;
            }

            // PriceCollection is null in whole-book mode, or before SetContent has run in chapter
            // mode, so the message is left unchanged.
            if (PriceCollection == null)
            {
                return;
            }

            // Quantities above the number of price entries are capped. With 3 entries, a value of
            // 5 is priced as 3 chapters.
            if (num > PriceCollection.Count)
            {
                num = PriceCollection.Count;
            }

            // Reads the running total. With totals 3, 8 and 10, a quantity of 2 gives PayValue 8.
            PayValue = PriceCollection[num - 1].Price;
            PAET_PriceMessage.Text = string.Format("购买{0}章，消费{1}点卷", num, PayValue);
        }

        /// <summary>
        /// C#响应整本书购买RadioButton点击响应事件
        /// </summary>
        private void PartBuyWholeBookRadioOnChecked(object sender, RoutedEventArgs e)
        {
            // Shows the totals passed to SetContent, not a value computed from PriceCollection.
            PAET_PriceMessage.Text = string.Format("购买{0}章，消费{1}点卷", MaxChapterCount, MaxValue);
        }

        private void PART_UpRadio_OnChecked(object sender, RoutedEventArgs e)
        {
            var num = 0;
            // If BuyQuantity is not a valid integer, num stays 0 and the zero-cost message is
            // shown.
            int.TryParse(BuyQuantity, out num);

            //购买数量为0时显示消费0点卷，不再计算价格
            if (num == 0)
            {
                PAET_PriceMessage.Text = string.Format("购买{0}章，消费{1}点卷", 0, 0);
                return;
            }

            if (PriceCollection == null)
            {
                return;
            }

            if (num > PriceCollection.Count)
            {
                num = PriceCollection.Count;
            }

            // Same lookup as the quantity handler: the running total at position num minus 1.
            PayValue = PriceCollection[num - 1].Price;
            PAET_PriceMessage.Text = string.Format("购买{0}章，消费{1}点卷", num, PayValue);
        }

        #endregion 控件响应事件
    }
}
