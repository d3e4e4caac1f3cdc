/*
 * Shows a list of coupons. SetCoupons reloads the bound collection, flags coupons whose start date
 * is today and fills in blank descriptions. It turns on the scroll bar only when more than three
 * coupons are listed. The confirm button hides the parent window with its animation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Utils;
using System.Collections.ObjectModel;
using System.Globalization;

namespace ZalnoVel.UI
{
    public partial class Coupon : LoginBase
    {
        public ObservableCollection<BizModel.Entity.Coupon> CouponInfoList
        {
            get { return couponInfoList; }
        }
        private ObservableCollection<BizModel.Entity.Coupon> couponInfoList = new ObservableCollection<BizModel.Entity.Coupon>();

        public Coupon()
        {
            InitializeComponent();
        }

        private void BtnConfirm_Clicked(object sender, RoutedEventArgs e)
        {
            if (_parent != null)
                _parent.HideWindowAnimation();
        }

        public void SetCoupons(ICollection<BizModel.Entity.Coupon> coupons)
        {
            // The list is cleared first, so repeated calls replace the coupons rather than append
            // to them.
            couponInfoList.Clear();
            foreach (BizModel.Entity.Coupon coupon in coupons)
            {
                DateTime validstartdate;
                // Validstartdate is read as yyyyMMdd, with surrounding whitespace allowed; a value
                // that cannot be parsed leaves New unchanged.
                if (DateTime.TryParseExact(coupon.Validstartdate, "yyyyMMdd",
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.AllowWhiteSpaces, out validstartdate)
                        && validstartdate.Date == DateTime.Today)
                {
                    coupon.New = true;
                }
                if (string.IsNullOrEmpty(coupon.Description))
                    coupon.Description = StringUtils.GetStringByID("SID_Coupon_UnknownCoupon");
                couponInfoList.Add(coupon);
            }
            // Three or fewer coupons fit, so the scroll bar stays hidden; with four or more it is
            // shown and content scrolls by item.
            if (couponInfoList.Count > 3)
            {
                CouponScroll.CanContentScroll = true;
                CouponScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else
            {
                CouponScroll.CanContentScroll = false;
                CouponScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }

        /// <summary>
        /// Login error notes are ignored by this view.
        /// </summary>
        public override void SetLoginErrorNote(string note)
        {
        }
    }
}
