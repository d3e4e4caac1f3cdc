/*
 * Holds the bindable state of a book information tip. It covers the visibility of the whole tip,
 * its detail section, its top and bottom arrows and the serializing and finished markers. It also
 * holds book name, author, last update chapter and time, the tip's margin and the arrow's
 * horizontal alignment. It has no logic of its own: callers set every value, and each setter
 * passes its own property name to SetProperty so bound views update.
 */
using System.Windows;
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.ViewModel
{
    public class BookinfoTipVM : BindableBase
    {

        #region ViewModel

        /// <summary>
        /// Visibility fields start at the enum default, Visibility.Visible, so every part of the
        /// tip shows until a caller hides it.
        /// </summary>
        private Visibility _topArrorVisibility;
        private Visibility _bottomArrorVisibility;
        private Visibility _detailVisibility;
        private string _bookName;
        private string _authorName;
        private Visibility _bookInfoTipVisibility;
        private Visibility _isSerializingVisibility;
        private Visibility _isFisishedVisibility;
        private string _lastUpdateChapter;
        private string _lastUpdateTime;
        /// <summary>
        /// Defaults to a zero Thickness, so the tip has no offset until a margin is assigned.
        /// </summary>
        private Thickness _bookInfoTipMargin;
        /// <summary>
        /// Defaults to HorizontalAlignment.Left, the enum's zero value.
        /// </summary>
        private System.Windows.HorizontalAlignment _arrowHorizontalAlignment;
        public Visibility TopArrorVisibility
        {
            get { return _topArrorVisibility; }
            set
            {
                SetProperty<Visibility>(ref _topArrorVisibility, value, "TopArrorVisibility");
            }
        }

        /// <summary>
        /// Top and bottom arrow visibilities are set separately; nothing here keeps exactly one of
        /// them visible.
        /// </summary>
        public Visibility BottomArrorVisibility
        {
            get { return _bottomArrorVisibility; }
            set
            {
                SetProperty<Visibility>(ref _bottomArrorVisibility, value, "BottomArrorVisibility");
            }
        }

        public Visibility DetailVisibility
        {
            get { return _detailVisibility; }
            set
            {
                SetProperty<Visibility>(ref _detailVisibility, value, "DetailVisibility");
            }
        }

        public string BookName
        {
            get { return _bookName; }
            set
            {
                SetProperty<string>(ref _bookName, value, "BookName");
            }
        }

        public string AuthorName
        {
            get { return _authorName; }
            set
            {
                SetProperty<string>(ref _authorName, value, "AuthorName");
            }
        }

        public Visibility BookInfoTipVisibility
        {
            get { return _bookInfoTipVisibility; }
            set
            {
                SetProperty<Visibility>(ref _bookInfoTipVisibility, value, "BookInfoTipVisibility");
            }
        }

        /// <summary>
        /// IsSerializingVisibility and IsFisishedVisibility are likewise separate, with no rule
        /// here tying one to the other.
        /// </summary>
        public Visibility IsSerializingVisibility
        {
            get { return _isSerializingVisibility; }
            set
            {
                SetProperty<Visibility>(ref _isSerializingVisibility, value, "IsSerializingVisibility");
            }
        }


        public Visibility IsFisishedVisibility
        {
            get { return _isFisishedVisibility; }
            set
            {
                SetProperty<Visibility>(ref _isFisishedVisibility, value, "IsFisishedVisibility");
            }
        }

        public string LastUpdateChapter
        {
            get { return _lastUpdateChapter; }
            set
            {
                SetProperty<string>(ref _lastUpdateChapter, value, "LastUpdateChapter");
            }
        }

        public string LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set
            {
                SetProperty<string>(ref _lastUpdateTime, value, "LastUpdateTime");
            }
        }

        public Thickness BookInfoTipMargin
        {
            get { return _bookInfoTipMargin; }
            set
            {
                SetProperty<Thickness>(ref _bookInfoTipMargin, value, "BookInfoTipMargin");
            }
        }
        public System.Windows.HorizontalAlignment ArrowHorizontalAlignment
        {
            get { return _arrowHorizontalAlignment; }
            set
            {
                SetProperty<System.Windows.HorizontalAlignment>(ref _arrowHorizontalAlignment, value, "ArrowHorizontalAlignment");
            }
        }
        #endregion
    }
}
