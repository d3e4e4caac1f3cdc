/*
 * Holds the local shelf's book lists for binding: all books, the current search result, the
 * updatable list, a dictionary keyed by string, and a syncing flag. The constructor creates all
 * four collections empty; nothing here keeps them in step, so callers fill and update each one
 * themselves.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.Entity;

namespace ZalnoVel.BizModel.ViewModel
{
    /// <summary>
    /// 本地书架数据
    /// </summary>
    public class LocalShelfPageViewModel : BindableBase
    {
        /// <summary>
        /// 用户账号里的书籍
        /// </summary>
        public ObservableCollection<LocalBook> UserBooks { get; set; }
        /// <summary>
        /// 用户在搜索框里出的书籍，默认为UserBooks里的所有数据
        /// </summary>
        public ObservableCollection<LocalBook> SearchResult { get; set; }
        /// <summary>
        /// 在列表头部的可更新的书籍列表，默认会包含所有收藏了的书籍
        /// </summary>
        public ObservableCollection<LocalBook> UpdateResult { get; set; }
        /// <summary>
        /// 根据用户书籍编号进行索引获取的数据
        /// </summary>
        public Dictionary<string, LocalBook> UserBooksDict { get; set; }
        /// <summary>
        /// Reads straight from UserBooksDict, so a key that is absent throws KeyNotFoundException
        /// instead of returning null.
        /// </summary>
        public LocalBook this[string key]
        {
            get { return UserBooksDict[key]; }
        }

        private bool _isSyncing;
        /// <summary>
        /// 是否正在进行同步
        /// </summary>
        public bool IsSyncing
        {
            get { return _isSyncing; }
            // Only IsSyncing raises change notification; assigning a new collection to one of the
            // list properties does not.
            set { SetProperty(ref _isSyncing, value, "IsSyncing"); }
        }

        public LocalShelfPageViewModel()
        {
            UserBooks = new ObservableCollection<LocalBook>();
            SearchResult = new ObservableCollection<LocalBook>();
            UpdateResult = new ObservableCollection<LocalBook>();
            UserBooksDict = new Dictionary<string, LocalBook>();
        }
    }
}
