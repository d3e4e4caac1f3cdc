/*
 * Window that lists coupons through its coupon control and sizes itself by how many coupons it is
 * given.
 */
using System.Collections.Generic;
using System.Windows;
using ZalnoVel.BizModel.Entity;

namespace ZalnoVel.UI
{
    /// <summary>
    /// CouponWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CouponWindow : AnimationWindow
    {
        public CouponWindow()
        {
            InitializeComponent();

            // The coupon control is given this window as its parent.
            coupon.RegistParent(this);
        }

        public void SetCoupons(ICollection<ZalnoVel.BizModel.Entity.Coupon> cs)
        {
            coupon.SetCoupons(cs);
            // One coupon gives a height of 230, two give 260, and any other count, including zero,
            // gives 290.
            if (cs.Count == 1)
            {
                this.Height = 230;
            }
            else if (cs.Count == 2)
            {
                this.Height = 260;
            }
            else
            {
                this.Height = 290;
            }
        }

        public void SetTitle(string title)
        {
            Title = title;
        }
    }
}
