/*
 * Backs the main page with the first book's name, author and description, and with four object
 * collections for shelf, activity, toplist and category items.
 */
using System.Collections.ObjectModel;
using ZalnoVel.Common.Misc;

namespace ZalnoVel.BizModel.ViewModel
{
    /// <summary>
    /// Built on BindBase rather than BindableBase: each string setter stores the value and calls
    /// Notify with its property name on every assignment, even when the value is unchanged.
    /// </summary>
    public class MainPageViewModel : BindBase
    {
        private string _firstBookDesc;
        public string FirstBookDesc
        {
            get { return _firstBookDesc; }
            set
            {
                _firstBookDesc = value;
                Notify("FirstBookDesc");
            }
        }

        private string _firstBookAuthor;
        public string FirstBookAuthor
        {
            get { return _firstBookAuthor; }
            set
            {
                _firstBookAuthor = value;
                Notify("FirstBookAuthor");
            }
        }

        private string _firstBookName;
        public string FirstBookName
        {
            get { return _firstBookName; }
            set
            {
                _firstBookName = value;
                Notify("FirstBookName");
            }
        }

        public ObservableCollection<object> BookshelfData { get; set; }
        public ObservableCollection<object> ActivityData { get; set; }
        public ObservableCollection<object> ToplistData { get; set; }
        public ObservableCollection<object> CategoryData { get; set; }

        /// <summary>
        /// All four collections start empty. They are auto-properties without notification, so
        /// views see items added or removed, but not a collection that is swapped for a new one.
        /// </summary>
        public MainPageViewModel()
        {
            BookshelfData = new ObservableCollection<object>();
            ActivityData = new ObservableCollection<object>();
            ToplistData = new ObservableCollection<object>();
            CategoryData = new ObservableCollection<object>();
        }
    }
}
