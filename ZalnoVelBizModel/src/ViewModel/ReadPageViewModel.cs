/*
 * Holds the reading-page state for one book: the current Book, the chapter list (both as a
 * GroupedObservableCollection and as a dictionary keyed by int), bookmarks, and position and
 * progress values. RpId, BookId and the last read chapter fall back to 0 while no book is set.
 * RefreshGroups rebuilds ChaptersGroup from Chapters.OrginalCollection, so it must run after the
 * chapters change for the grouped view to match. Clear empties the collections but leaves
 * CurrentBook and the position values as they were.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Documents;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.Entity;
using Book = ZalnoVel.BizModel.DataModel.Book;
using ZalnoVel.BizModel.ReadConfig;

namespace ZalnoVel.BizModel.ViewModel
{
    public class ReadPageViewModel : BindableBase
    {
        #region property

        public ReadPageViewModel()
        {
            Chapters = new GroupedObservableCollection();
            ChaptersDict = new Dictionary<int, ChapterData>();
            Bookmarks = new ObservableCollection<Bookmark>();
            BookmarksInCurrentChapter = new List<Bookmark>();
            // -1 means no chapter is selected yet, because 0 would be the first chapter.
            CurrentChapterIndex = -1;
        }

        public void SetCurrentBook(Book currentBook)
        {
            CurrentBook = currentBook;
        }

        /// <summary>
        /// 全局设置自动购买默认值
        /// </summary>
        public void SetAutoBuy(bool isAutoBuy)
        {
            // With no book set the call does nothing. The flag is stored on the Book object
            // itself, not on this view model.
            if (CurrentBook == null)
            {
                return;
            }

            CurrentBook.IsAutoBuy = isAutoBuy;
        }

        /// <summary>
        /// 获取最近阅读的章节
        /// </summary>
        public int GetLastReadChapterId()
        {
            // Returns 0 when no book is set, the same as for a book whose LastReadChapterId is 0,
            // so callers cannot tell the two cases apart.
            if (CurrentBook == null)
            {
                return 0;
            }

            return CurrentBook.LastReadChapterId;
        }

        public Book CurrentBook { get; set; }

        public int RpId
        {
            get
            {
                if (CurrentBook == null)
                {
                    return 0;
                }

                return CurrentBook.RpId;
            }
        }

        public int BookId
        {
            get
            {
                if (CurrentBook == null)
                {
                    return 0;
                }

                return CurrentBook.BookId;
            }
        }

        public ChapterData CurrentChapter { get; set; }

        public int CurrentChapterIndex { get; set; }

        public int CurrentPageIndex { get; set; }

        public int TotalPageCount { get; set; }

        public string BookName { get; set; }

        public GroupedObservableCollection Chapters { get; set; }

        public IDictionary<int, ChapterData> ChaptersDict { get; set; }

        public ObservableCollection<ChapterGroup<ChapterData>> ChaptersGroup { get; set; }

        /// <summary>
        /// Sorts all chapters by ChapterId, then groups them by VolumeName. GroupBy keeps the order
        /// in which each key first appears, so volumes follow their lowest chapter id and chapters
        /// stay sorted within each group. For example, ids 3(B), 1(A), 2(B) give A:[1], B:[2, 3].
        /// </summary>
        public void RefreshGroups()
        {
            var chapterGroups = new ObservableCollection<ChapterGroup<ChapterData>>();
            var chapterGroupsKeyValue =
                Chapters.OrginalCollection.OrderBy(item => item.ChapterId)
                    .GroupBy(item => item.VolumeName)
                    .Select(g => new { GroupName = g.Key, Items = g });

            foreach (var group in chapterGroupsKeyValue)
            {
                var chapterGroup = new ChapterGroup<ChapterData>();
                chapterGroup.Key = group.GroupName;
                foreach (var item in group.Items)
                {
                    chapterGroup.Add(item);
                }

                chapterGroups.Add(chapterGroup);
            }
            // The whole collection is replaced. ChaptersGroup is an auto-property without
            // SetProperty, so bound views see the new groups only when they read the property
            // again.
            ChaptersGroup = chapterGroups;
        }

        private int _expectedIndex;

        public int ExpectChapterId { get; set; }

        public int ExpectedIndex
        {
            get { return _expectedIndex; }
            set
            {
                // ExpectChapterId is assigned first, so if the lookup at this index fails,
                // _expectedIndex keeps its old value. The index counts positions in
                // Chapters.OrginalCollection, not chapter ids.
                ExpectChapterId = Chapters.OrginalCollection[value].ChapterId;
                _expectedIndex = value;
            }
        }

        private string _pageProgress;
        public string PageProgress
        {
            get { return _pageProgress; }
            set { SetProperty(ref _pageProgress, value); }
        }

        private string _chapterProgress;
        public string ChapterProgress
        {
            get { return _chapterProgress; }
            set { SetProperty(ref _chapterProgress, value); }
        }

        private double _percentageOfProgress;
        public double PercentageOfProgress
        {
            get { return _percentageOfProgress; }
            set { SetProperty(ref _percentageOfProgress, value); }
        }

        private Paragraph _readingContent;
        public Paragraph ReadingContent
        {
            get { return _readingContent; }
            set { SetProperty(ref _readingContent, value); }
        }

        private Paragraph _readingContentCopy;
        /// <summary>
        /// This property is used to refresh flip book data
        /// </summary>
        public Paragraph ReadingContentCopy
        {
            get { return _readingContentCopy; }
            set { SetProperty(ref _readingContentCopy, value); }
        }

        private int _readChapterNum;
        public int ReadChapterNum
        {
            get { return _readChapterNum; }
            set { SetProperty(ref _readChapterNum, value); }
        }

        private string _currentContent;
        public string CurrentContent
        {
            get { return _currentContent; }
            set { SetProperty(ref _currentContent, value); }
        }

        public ObservableCollection<Bookmark> Bookmarks { get; set; }

        /// <summary>
        /// A plain List, unlike Bookmarks, so adding to it raises no collection-change notice.
        /// </summary>
        public List<Bookmark> BookmarksInCurrentChapter { get; set; }

        private bool _showBookmark;
        public bool ShowBookmark
        {
            get { return _showBookmark; }
            set { SetProperty(ref _showBookmark, value); }
        }

        /// <summary>
        /// Empties the chapters, the chapter dictionary and both bookmark lists. CurrentBook, the
        /// indexes, the progress values and ChaptersGroup are kept, and ChaptersGroup needs
        /// RefreshGroups to match the emptied Chapters again.
        /// </summary>
        public void Clear()
        {
            Chapters.ResetCollection();
            ChaptersDict.Clear();
            Bookmarks.Clear();
      
            BookmarksInCurrentChapter.Clear();
        }

        public int WindowWidth { get; set; }

        #endregion
    }

    /// <summary>
    /// One volume's group as built by RefreshGroups: Key holds the volume name. Items are stored as
    /// object, so T does not limit what can be added.
    /// </summary>
    public class ChapterGroup<T> : ObservableCollection<object>
    {
        public string Key { get; set; }
    }
}
