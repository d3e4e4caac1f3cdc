/*
 * Shows a window listing coupons in two groups, new and already held, each with a tip line above
 * its list. SetCoupons fills the two bound collections. It must run before the window loads,
 * because the Loaded handler sizes the window once from their counts and hides any empty group.
 * SetEvent can replace the new-coupon tip with text that names an event.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Utils;
using CouponEntity = ZalnoVel.BizModel.Entity.Coupon;

namespace ZalnoVel.UI
{
    /// <summary>
    ///CouponWindowWithTip.xaml 的交互逻辑
    /// </summary>
    public partial class CouponWindowWithTip : AnimationWindow
    {
        /// <summary>
        /// Bound from the view; the shown code never replaces either collection instance, it only
        /// changes their contents.
        /// </summary>
        public ObservableCollection<CouponEntity> OldCouponInfoList
        { get { return oldCouponInfoList; } }
        private ObservableCollection<CouponEntity> oldCouponInfoList = new ObservableCollection<CouponEntity>();

        public ObservableCollection<CouponEntity> NewCouponInfoList
        { get { return newCouponInfoList; } }
        private ObservableCollection<CouponEntity> newCouponInfoList = new ObservableCollection<CouponEntity>();

        public CouponWindowWithTip()
        {
            InitializeComponent();
            Loaded += CouponWindowWithTip_Loaded;
        }

        private void CouponWindowWithTip_Loaded(object sender, RoutedEventArgs e)
        {
            // 计算窗口高度
            // 340 基本容器高度 ，30 列表项的高度
            double height = 340;
            double lineHeight = 30;
            // An empty group removes 140 and hides its tip and scroll area. A non-empty group adds
            // 30 for each coupon after the first, capped at 90: two coupons add 30, four or more
            // add 90.
            if (newCouponInfoList.Count == 0)
            {
                PART_TipNewCoupon.Visibility = Visibility.Collapsed;
                CouponScroll.Visibility = Visibility.Collapsed;

                height -= 140;
            }
            else
            {
                height += newCouponInfoList.Count - 1 < 4 ? (newCouponInfoList.Count - 1) * lineHeight : 3 * lineHeight;
            }
            if (oldCouponInfoList.Count == 0)
            {
                PART_TipOldCoupon.Visibility = Visibility.Collapsed;
                CouponScrollOld.Visibility = Visibility.Collapsed;

                height -= 140;
            }
            else
            {
                height += oldCouponInfoList.Count - 1 < 4 ? (oldCouponInfoList.Count - 1) * lineHeight : 3 * lineHeight;
            }

            // Example: 2 new and 0 old coupons give 340 + 30 - 140 = 230, so the container gets
            // 150.
            Height = height;
            PART_Container.Height = height - 80;
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetCoupons(System.Collections.Generic.ICollection<CouponEntity> coupons)
        {
            // Clearing first makes a repeated call replace the lists rather than append to them.
            OldCouponInfoList.Clear();
            NewCouponInfoList.Clear();

            foreach (CouponEntity coupon in coupons)
            {
                if (coupon.New)
                    NewCouponInfoList.Add(coupon);
                else
                    OldCouponInfoList.Add(coupon);

                // The placeholder is written into the caller's coupon objects, not into copies
                // made here.
                if (string.IsNullOrEmpty(coupon.Description))
                    coupon.Description = StringUtils.GetStringByID("SID_Coupon_UnknownCoupon");
            }

            return;
        }

        /// <summary>
        /// 设置提示语 
        /// </summary>
        /// <param name="eventName">从后台获取的活动名称</param>
        public void SetEvent(string eventName)
        {
            // 从后台获取到活动信息后，更新界面
            if (!string.IsNullOrEmpty(eventName))
                PART_TipNewCoupon.Text = string.Format(StringUtils.GetStringByID("SID_Coupon_Event"), eventName);
        }
    }
}
