/*
 * Holds the values a status bar binds to: nickname, new message count, sync state, coupon tip,
 * gift animation visibility and a jump flag.
 */
namespace ZalnoVel.BizModel.DataModel
{
    /// <summary>
    /// 状态栏View对应的数据
    /// </summary>
    public class StatusBarModel : BindableBase
    {
        /// <summary>
        /// 昵称
        /// </summary>
        private string _nickName = string.Empty;
        /// <summary>
        /// 新消息数目
        /// </summary>
        private int _updateNum = 0;
        /// <summary>
        /// 同步状态
        /// </summary>
        private SyncState _syncState;
        /// <summary>
        /// 优惠券TIP提示
        /// </summary>
        private string _couponTipDesc;
        /// <summary>
        /// 是否显示礼头动画
        /// </summary>
        private bool _giftGifVisible = false;
        /// <summary>
        /// 用户是否可以跳转，可能存在二次授权的情况
        /// </summary>
        private bool _needJump = true;

        /// <summary>
        /// Each bindable property writes its field through SetProperty, passing the field by
        /// reference and its own property name, so the name string must match the property.
        /// </summary>
        public int UpdateNum
        {
            set
            {
                SetProperty(ref _updateNum, value, "UpdateNum");
            }
            get { return this._updateNum; }
        }

        public string NickName
        {
            get { return this._nickName; }
            set
            {
                SetProperty(ref _nickName, value, "NickName");
            }
        }

        /// <summary>
        /// SyncState has no initializer, so it starts at the enum's default value.
        /// </summary>
        public SyncState SyncState
        {
            get { return this._syncState; }
            set
            {
                SetProperty(ref _syncState, value, "SyncState");
            }
        }

        public string CouponTipDesc
        {
            get { return this._couponTipDesc; }
            set
            {
                SetProperty(ref _couponTipDesc, value, "CouponTipDesc");
            }
        }

        public bool GiftGifVisible
        {
            get { return this._giftGifVisible; }
            set
            {
                SetProperty(ref _giftGifVisible, value, "GiftGifVisible");
            }
        }

        /// <summary>
        /// NeedJump assigns its field directly instead of calling SetProperty, so it does not go
        /// through the path the other properties use. It starts as true.
        /// </summary>
        public bool NeedJump
        {
            get
            {
                return this._needJump;
            }
            set
            {
                this._needJump = value;
            }
        }
    }
}
