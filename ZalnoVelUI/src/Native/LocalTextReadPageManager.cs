/*
 * Loads a local text book's bookmarks and chapter list into a reading-page view model and returns
 * the text of a chosen chapter. LoadChapter keeps the split chapter list, which holds each
 * chapter's start and end line. GetReadingContent reads that line range back from the file, so
 * LoadChapter should run first. Changes to the view-model collections go through
 * UIDispatcher.Invoke_Syn.
 */
namespace ZalnoVel.UI.Native
{
    using System.Collections.Generic;
    using ZalnoVel.BizModel.DataModel;
    using ZalnoVel.BizModel.Entity;
    using ZalnoVel.BizModel.ViewModel;
    using ZalnoVel.BizService.DataBase;
    using ZalnoVel.BizService.TextSplit;
    using ZalnoVel.Common.Utils;
    public class LocalTextReadPageManager
    {
        private LocalTextReadPageViewModel _viewModel;
        private LocalBookEx BookData;
        /// <summary>
        /// LoadChapter fills this list, and GetReadingContent reads it by position; it is null
        /// until LoadChapter runs or when splitting yields null.
        /// </summary>
        private List<SplitedChapterInfo> ChapterDatas;
        public ICollection<Bookmark_LocalText> BookmarkDatas;
        public LocalTextReadPageManager(LocalTextReadPageViewModel _viewModel,
         LocalBookEx book)
        {
            this._viewModel = _viewModel;
            BookData = book;
        }

        public void LoadBookmarks()
        {
            // Bookmarks are looked up by the view model's current book path, not by BookData.
            BookmarkDatas = DBService.FetchAllBookmarks_LocalText(_viewModel.CurrentBook.LocalBookEntity.FilePath);
            // Clearing first keeps repeated loads from duplicating entries.
            UIDispatcher.Invoke_Syn(() => { _viewModel.Bookmarks.Clear(); });
            foreach (var item in BookmarkDatas)
            {
                UIDispatcher.Invoke_Syn(() => { _viewModel.Bookmarks.Add(item); });
            }
        }
        public void LoadChapter()
        {
            ChapterDatas = TxtChapterSpliter.Splite(BookData.LocalBookEntity.FilePath,"");
            _viewModel.ChaptersDict.Clear();
            if (ChapterDatas == null)
            {
                return;
            }
            foreach (var item in ChapterDatas)
            {
                ChapterData Cdata = new ChapterData();

                Cdata.ChapterId = item.ChapterId;
                Cdata.ChapterName = item.ChapterName;
                Cdata.IsGroupTitle = false;//No Sub Catalog
                Cdata.IsCurrentChapter = false;
                // Every chapter of a local text file is already on disk, so each is marked
                // downloaded, ordered and not VIP.
                Cdata.IsDownLoaded = true;
                Cdata.IsOrder = true;
                Cdata.IsVip = false;

                UIDispatcher.Invoke_Syn(() => { _viewModel.Chapters.AddItem(Cdata); });

                // The dictionary gives lookup by chapter id alongside the ordered Chapters list.
                _viewModel.ChaptersDict.Add(item.ChapterId, Cdata);
            }
        }
        internal string GetReadingContent(int index)
        {
            int StartLineNumber = 0;
            int EndLineNumber = 0;
            // Before LoadChapter, or for an index at or past the count, both line numbers stay 0
            // and that range is passed to GetContent.
            if (ChapterDatas != null && index < ChapterDatas.Count)
            {
                var chapter = ChapterDatas[index];
                StartLineNumber = chapter.StartLineNumber;
                EndLineNumber = chapter.EndLineNumber;
            }
            
            return TxtChapterSpliter.GetContent(BookData.LocalBookEntity.FilePath, StartLineNumber, EndLineNumber);
        }



    }
}
