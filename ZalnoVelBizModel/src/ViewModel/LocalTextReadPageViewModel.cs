/*
 * Holds reading state for one local text book: the book, the grouped chapters, a chapter lookup by
 * int key, all bookmarks and those in the current chapter, page and chapter positions, and the
 * current content. The constructor takes the book and starts every collection empty. Clear empties
 * the four collections again but leaves the book, the indexes, CurrentChapter and the content
 * unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.Entity;

namespace ZalnoVel.BizModel.ViewModel
{
    public class LocalTextReadPageViewModel : BindableBase
    {
        public LocalTextReadPageViewModel(LocalBookEx book)
        {
            CurrentBook = book;
            Chapters = new GroupedObservableCollection();
            ChaptersDict = new Dictionary<int, ChapterData>();
            Bookmarks = new ObservableCollection<Bookmark_LocalText>();
            BookmarksInCurrentChapter = new List<Bookmark_LocalText>();

            // -1 means no chapter is selected yet, so code must check for it before using the
            // index to look up a chapter.
            CurrentChapterIndex = -1;
        }
        public LocalBookEx CurrentBook { get; set; }
        public GroupedObservableCollection Chapters { get; set; }
        public IDictionary<int, ChapterData> ChaptersDict { get; set; }
        public ObservableCollection<Bookmark_LocalText> Bookmarks { get; set; }
        public List<Bookmark_LocalText> BookmarksInCurrentChapter { get; set; }

        /// <summary>
        /// Page index and count are plain properties, so changing them raises no notification,
        /// unlike ShowBookmark and CurrentContent.
        /// </summary>
        public int CurrentPageIndex { get; set; }
        public int TotalPageCount { get; set; }
        private bool _showBookmark;
        public bool ShowBookmark { get { return _showBookmark; } set { SetProperty(ref _showBookmark, value, "ShowBookmark"); } }

        public int CurrentChapterIndex { get; set; }

        private string _currentContent;
        /// <summary>
        /// 当前章节内容
        /// </summary>
        public string CurrentContent
        {
            get
            {
                return _currentContent;
            }
            set
            {
                SetProperty(ref _currentContent, value, "CurrentContent");
            }
        }

        public void Clear()
        {
            ChaptersDict.Clear();
            // The grouped chapter collection is emptied through its own ResetCollection method
            // rather than Clear.
            Chapters.ResetCollection();
            Bookmarks.Clear();
            BookmarksInCurrentChapter.Clear();
        }

        public ChapterData CurrentChapter { get; set; }
    }
}
