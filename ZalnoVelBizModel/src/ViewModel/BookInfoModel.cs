/*
 * Holds a book's name, author, latest chapter name and update time for display. Each setter goes
 * through SetProperty from BindableBase, which stores the value in its backing field.
 */
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.ViewModel
{
    public class BookInfoModel : BindableBase
    {

        private string _bookName;
        public string BookName
        {
            get { return _bookName; }
            set { SetProperty(ref _bookName, value); }
        }

        private string _authorName;
        public string AuthorName
        {
            get { return _authorName; }
            set { SetProperty(ref _authorName, value); }
        }

        private string _lastUpdateChaperName;
        public string LastUpdateChapterName
        {
            get { return _lastUpdateChaperName; }
            set { SetProperty(ref _lastUpdateChaperName, value); }
        }

        /// <summary>
        /// The update time is kept as a string, so no date parsing or formatting happens here.
        /// </summary>
        private string _lastUpdateTime;
        public string LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { SetProperty(ref _lastUpdateTime, value); }
        }
    }
}
