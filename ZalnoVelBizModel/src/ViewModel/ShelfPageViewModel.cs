/*
 * Holds the bookshelf page state: the user's books, search and update results, an ad list, the
 * selected book, the shelf type, the sync state, context-menu flags and counters. UserBooksDict
 * gives lookup by string key and the indexer reads only from it. UserBooks is a separate
 * collection, so code that adds or removes books must keep both in step. The scalar properties go
 * through SetProperty, while the collections are plain auto-properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.Entity;
using Book = ZalnoVel.BizModel.DataModel.Book;

namespace ZalnoVel.BizModel.ViewModel
{
    public class ShelfPageViewModel : BindableBase
    {
        #region .ctor
        public ShelfPageViewModel()
        {
            UserBooks = new ObservableCollection<Book>();
            SearchResult = new ObservableCollection<Book>();
            UpdateResult = new ObservableCollection<Book>();
            UserBooksDict = new Dictionary<string, Book>();
            // CurrentBook starts as an empty Book rather than null, so bindings have an object
            // from the start.
            CurrentBook = new Book();
        }
        #endregion
        #region Collection
        /// <summary>
        /// 保存当前所拥有的书籍
        /// </summary>
        public ObservableCollection<Book> UserBooks { get; set; }

        /// <summary>
        /// 保存当前搜索菜单下的SearchResult
        /// </summary>
        public ObservableCollection<Book> SearchResult { get; set; }

        /// <summary>
        /// 保存当前搜索菜单下的UpdateResult
        /// </summary>
        public ObservableCollection<Book> UpdateResult { get; set; }

        public Dictionary<string, Book> UserBooksDict { get; set; }

        /// <summary>
        /// AdList is not created in the constructor, so it stays null until it is assigned.
        /// CurrentAdIndex is a position in this list.
        /// </summary>
        public ICollection<AdItemExt> AdList { get; set; }

        public int CurrentAdIndex { get; set; }

        /// <summary>
        /// Reads only the dictionary. As with any Dictionary indexer, a missing key throws
        /// KeyNotFoundException and a null key throws ArgumentNullException. Use
        /// UserBooksDict.TryGetValue when the book may be absent.
        /// </summary>
        public Book this[string key]
        {
            get
            {
                return UserBooksDict[key];
            }
        }

        #endregion

        #region property
        /// <summary>
        /// Starts at SyncState.NONE (0), the enum default, because the constructor does not set it.
        /// </summary>
        private SyncState _syncState;

        public SyncState SyncState
        {
            get { return _syncState; }
            set { SetProperty(ref _syncState, value); }
        }

        private bool _isCtxReadEnabled;
        public bool IsCtxReadEnabled
        {
            get { return _isCtxReadEnabled; }
            set { SetProperty(ref _isCtxReadEnabled, value); }
        }

        private bool _isCtxDownEnabled;
        public bool IsCtxDownEnabled
        {
            get { return _isCtxDownEnabled; }
            set { SetProperty(ref _isCtxDownEnabled, value); }
        }

        private bool _isCtxDelEnabled;
        public bool IsCtxDelEnabled
        {
            get { return _isCtxDelEnabled; }
            set { SetProperty(ref _isCtxDelEnabled, value); }
        }

        private Book _currentBook;
        public Book CurrentBook
        {
            get { return _currentBook; }
            set { SetProperty(ref _currentBook, value); }
        }

        private ShelfType _shelfType;
        public ShelfType ShelfType
        {
            get { return _shelfType; }
            set { SetProperty(ref _shelfType, value); }
        }

        private int _downloadedCount ;
        public int DownloadedCount
        {
            get { return _downloadedCount; }
            set { SetProperty(ref _downloadedCount, value); }
        }

        private int _scanCount;
        public int ScanCount
        {
            get { return _scanCount; }
            set { SetProperty(ref _scanCount, value); }
        }

        private int _invalidateCount;
        public int InvalidateCount
        {
            get { return _invalidateCount; }
            set { SetProperty(ref _invalidateCount, value); }
        }


        #endregion
    }
}
