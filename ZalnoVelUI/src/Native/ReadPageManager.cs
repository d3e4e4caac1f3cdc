/*
 * Loads a book, its chapters, the user's book and chapter records and its bookmarks from the
 * database into the read page view model, and opens single chapter content through the SnbEngine
 * instance. LoadChaptersFromDB merges chapter rows into the view model's chapter dictionary, adds
 * new entries to the bound Chapters collection through UIDispatcher, and then merges user chapter
 * rows into entries that already exist. RpId and BookId are read from the view model and key every
 * query. GetReadingContent indexes the view model's Chapters, so chapters must be loaded before
 * content can be opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZalnoVel.BizModel;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizModel.ViewModel;
using Book = ZalnoVel.BizModel.Entity.Book;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.Native;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI.Native
{
    /// <summary>
    /// 从读看书页面逻辑的数据层或者Model层分离出业务逻辑
    /// </summary>
    public class ReadPageManager
    {
        public const char space = '　';
        public Book BookData;
        public ICollection<Chapter> ChapterDatas;

        public UserBook UBookData;
        public ICollection<UserChapter> UChapterDatas;

        public ICollection<Bookmark> BookmarkDatas;

        private SnbEngine _snbengine; 

        /// <summary>
        /// Falls back to 0 when no view model is set; the same holds for BookId.
        /// </summary>
        public int RpId
        {
            get
            {
                if (_viewModel != null)
                {
                    return _viewModel.RpId;
                }
                return 0;
            }
        }

        public int BookId
        {
            get
            {
                if (_viewModel != null)
                {
                    return _viewModel.BookId;
                }
                return 0;
            }
        }


        public ReadPageManager(ReadPageViewModel _viewModel)
        {
            this._viewModel = _viewModel;
            _snbengine = SnbEngine.Instance;
        }

        private ReadPageViewModel _viewModel;

        public void LoadChaptersFromDB()
        {
            // Locking on this instance stops two loads on the same manager from filling the fields
            // and the dictionary at the same time.
            lock (this)
            {
                BookData = DBService.FetchBookByBizPK(RpId, BookId);
                UBookData = DBService.UserUBook(ApiPoolData.Instance.SDID, RpId, BookId);
                ChapterDatas = DBService.BookChapters(RpId, BookId);
                UChapterDatas = DBService.BookUserChapters(ApiPoolData.Instance.SDID, RpId, BookId);
                foreach (var chap in ChapterDatas)
                {
                    // Existing entries are updated in place, so a second load does not add
                    // duplicate items to Chapters.
                    if (_viewModel.ChaptersDict.ContainsKey(chap.ChapterId))
                    {
                        _viewModel.ChaptersDict[chap.ChapterId].Merge(chap);
                    }
                    else
                    {
                        var Cdata = new ChapterData();
                        Cdata.Merge(chap);

                        // The bound collection is changed through UIDispatcher, while the
                        // dictionary is only changed on the calling thread.
                        UIDispatcher.Invoke_Syn(() =>
                        {
                            // 更新UI绑定的Chapters
                            _viewModel.Chapters.AddItem(Cdata);
                        });

                        _viewModel.ChaptersDict.Add(chap.ChapterId, Cdata);
                    }
                }

                // User chapter rows with no matching chapter in the dictionary are ignored.
                foreach (var uchap in UChapterDatas)
                {
                    if (_viewModel.ChaptersDict.ContainsKey(uchap.ChapterID))
                        _viewModel.ChaptersDict[uchap.ChapterID].Merge(uchap);
                }


                // 容错，当上次读到的章节是空时，把LastReadChapterID 设置成 第一章的ID
                if (UBookData != null && (UBookData.LastReadChapterID == 0 && _viewModel.Chapters.OrginalCollection.Count > 0))
                {
                    // For example, a LastReadChapterID of 0 with a first chapter id of 57 becomes
                    // 57; the change is made only on the loaded object.
                    UBookData.LastReadChapterID = _viewModel.Chapters.OrginalCollection.First().ChapterId;
                }
            }
        }

        /// <summary>
        /// 读取书签
        /// </summary>
        public void LoadBookmarks()
        {
            BookmarkDatas = DBService.FetchAllBookmarks(ApiPoolData.Instance.SDID, _viewModel.RpId, _viewModel.BookId);

            // The list is cleared first, so calling this again does not duplicate bookmarks.
            UIDispatcher.Invoke_Syn(() =>
            {
                _viewModel.Bookmarks.Clear();
            });

            ThreadStart ts = null;
            // Each bookmark is added in its own dispatcher call, and the lambda captures that
            // iteration's item.
            foreach (var item in BookmarkDatas)
            {
                ts = (() =>
                {
                    _viewModel.Bookmarks.Add(item);
                });


                UIDispatcher.Invoke_Syn(ts);
            }
        }

        /// <summary>
        /// 组装单章内容, index的内容组装放到Result中
        /// </summary>
        public int GetReadingContent(ref string result, int index)
        {
            // With 3 chapters, index 3 gives 3 < 4 and returns -1, so the valid indexes are 0 to
            // 2.
            if (_viewModel.Chapters.OrginalCollection.Count < (index + 1))
                return -1;
            // The chapter text comes back through result, and the engine's return value is passed
            // on unchanged.
            return _snbengine.OpenChapter(ApiPoolData.Instance.SDID, RpId, BookId, _viewModel.Chapters.OrginalCollection[index].ChapterId,
                                          ref result);
        }

        public void SetPageProgress()
        {
        }

        public void SetChapterProgress()
        {
        }

        public void DownContent()
        {

        }

        public void DownChapterData()
        {

        }
    }
}
