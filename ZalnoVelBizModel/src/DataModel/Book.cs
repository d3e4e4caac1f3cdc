/*
 * Holds one book as a change-notifying model for binding, filled from stored records by two Merge
 * overloads (Entity.Book, UserBook) and two Update overloads (Entity.Book, BookExt), the BookExt
 * one finishing by calling the Entity.Book one. CoverUrl is computed rather than stored; the
 * setters of CoverImgUrl, LocalCoverUrl, IsCoverDownloaded and IsBookExist pass CoverUrl as their
 * notification name so bound views re-read it. The Cover photo is rebuilt from
 * GlobalData.CoverPath and LocalCoverUrl by Update and UpdateCover, and handed to the Photo for
 * cleanup or recreation by CleanUpCover and ResetCover. URI joins RpId and BookId into one key.
 */
using System;
using System.Runtime.Serialization.Json;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.PhoebeGlobal;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizModel.DataModel
{
    public class Book : BindableBase , IBook
    {
        private int _id;
        private int _rpId;
        private int _bookId;
        /// <summary>
        /// Name and author fields start as empty strings, while the other string fields stay null
        /// until a merge, update or caller fills them.
        /// </summary>
        private string _bookName =  string.Empty;
        private string _bookNamePinyin = string.Empty;
        private string _authorName = string.Empty;
        private string _authorNamePinyin = string.Empty;
        private DateTime _lastReadTime;
        private string _updates;
        private string _lastUpdateTime;
        private string _lastUpdateChapterName;
        private string _coverImgUrl;
        private string _localCoverUrl;
        private Photo _cover;
        private bool _coverLoaded;
        private bool _hasUpdate;
        private double _downloadPercent;
        private int _readPercent;
        private bool _detailLoaded;
        private BookStatus _bookStatus;
        private bool _downloadError;
        private int _localChapterCount;
        private int _chapterCount;
        private bool _isChapterInfoExists;
        private int _unReadChapterCount;
        private int _totalReadableChapterCount;
        private bool _isCoverDownloaded;
        private bool _showOverlayer;
        private string _billingType;
        private BOOK_FORMAT _bookFormat;
        private bool _isAutoBuy;
        private bool _isSubscibled;
        private int _status;
        private int _lastReadChapterId;
        private bool _isReserved;
        /// <summary>
        /// Defaults to true, so CoverUrl uses the remote-or-local branch until the book is marked
        /// missing; only then does it return DeleteLocalCoverUrl.
        /// </summary>
        private bool _isBookExist = true;
        private string _updateShelfStatusTime;
        private string _deleteLocalCoverUrl;
        private bool _isLocalBook;

        public int Id
        {
            get { return _id; }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        public int RpId
        {
            get { return _rpId; }
            set
            {
                SetProperty(ref _rpId, value);
            }
        }

        public int BookId
        {
            get { return _bookId; }
            set
            {
                SetProperty(ref _bookId, value);
            }
        }

        public string BookName
        {
            get { return _bookName; }
            set
            {
                SetProperty(ref _bookName, value);
            }
        }

        public string BookNamePinyin
        {
            get { return _bookNamePinyin; }
            set
            {
                SetProperty(ref _bookNamePinyin, value);
            }
        }

        public string AuthorName
        {
            get { return _authorName; }
            set
            {
                SetProperty(ref _authorName, value);
            }
        }

        public string AuthorNamePinyin
        {
            get { return _authorNamePinyin; }
            set
            {
                SetProperty(ref _authorNamePinyin, value);
            }
        }

        public DateTime LastReadTime
        {
            get { return _lastReadTime; }
            set
            {
                SetProperty(ref _lastReadTime, value);
            }
        }

        public string Updates
        {
            get { return _updates; }
            set
            {
                SetProperty(ref _updates, value);
            }
        }

        public string LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set
            {
                SetProperty(ref _lastUpdateTime, value);
            }
        }

        public string LastUpdateChapterName
        {
            get { return _lastUpdateChapterName; }
            set
            {
                SetProperty(ref _lastUpdateChapterName, value);
            }
        }

        public string CoverImgUrl
        {
            get { return _coverImgUrl; }
            set
            {
                // Passes CoverUrl as the notification name because the derived CoverUrl returns
                // this value while the cover is not downloaded.
                SetProperty(ref _coverImgUrl, value, "CoverUrl");
            }
        }

        public string LocalCoverUrl
        {
            get { return _localCoverUrl; }
            set
            {
                // Also notifies under CoverUrl, which joins this name onto GlobalData.CoverPath
                // once the cover is downloaded for a non-local book.
                SetProperty(ref _localCoverUrl, value, "CoverUrl");
            }
        }

        /// <summary>
        /// Three cases: an existing book with no downloaded cover gives the remote CoverImgUrl; an
        /// existing book with a downloaded cover gives a path under GlobalData.CoverPath; a book
        /// marked missing gives DeleteLocalCoverUrl. For example CoverPath "D:\covers", IsLocalBook
        /// false and LocalCoverUrl "7_42.jpg" yield "D:\covers\7_42.jpg".
        /// </summary>
        public string CoverUrl
        {
            get 
            { 
                if (_isBookExist)
                {
                    if (!IsCoverDownloaded)
                    {
                        return CoverImgUrl;
                    }
                    // For local books the file name comes from CoverImgUrl rather than
                    // LocalCoverUrl.
                    return GlobalData.CoverPath + "\\" + (IsLocalBook ? CoverImgUrl : LocalCoverUrl); 
                }

                return DeleteLocalCoverUrl;
            }
        }

        public Photo Cover
        {
            get { return _cover; }
            set
            {
                // When a cover already exists the new value is stored and "Cover" is raised
                // directly, even if the same Photo instance is assigned again; only an assignment
                // onto a null cover goes through SetProperty.
                if (_cover != null)
                {
                    _cover = value;
                    OnPropertyChanged("Cover");
                }
                else
                {
                    SetProperty(ref _cover, value);
                }
            }
        }

        public bool CoverLoaded
        {
            get { return _coverLoaded; }
            set
            {
                SetProperty(ref _coverLoaded, value);
            }
        }

        public bool HasUpdate
        {
            get { return _hasUpdate; }
            set
            {
                SetProperty(ref _hasUpdate, value);
            }
        }

        public double DownloadPercent
        {
            get { return _downloadPercent; }
            set
            {
                SetProperty(ref _downloadPercent, value);
            }
        }

        public int ReadPercent
        {
            get { return _readPercent; }
            set
            {
                SetProperty(ref _readPercent, value);
            }
        }

        public bool DetailLoaded
        {
            get { return _detailLoaded; }
            set
            {
                SetProperty(ref _detailLoaded, value);
            }
        }

        /// <summary>
        /// Separate from the integer Status property; Update(Entity.Book) fills Status from the
        /// record's BookStatus and never touches this enum property.
        /// </summary>
        public BookStatus BookStatus
        {
            get { return _bookStatus; }
            set
            {
                SetProperty(ref _bookStatus, value);
            }
        }

        public bool DownloadError
        {
            get { return _downloadError; }
            set
            {
                SetProperty(ref _downloadError, value);
            }
        }

        public int LocalChapterCount
        {
            get { return _localChapterCount; }
            set
            {
                SetProperty(ref _localChapterCount, value);
            }
        }

        public int ChapterCount
        {
            get { return _chapterCount; }
            set
            {
                SetProperty(ref _chapterCount, value);
            }
        }

        public bool IsChapterInfoExists
        {
            get { return _isChapterInfoExists; }
            set
            {
                SetProperty(ref _isChapterInfoExists, value);
            }
        }

        public int UnReadChapterCount
        {
            get { return _unReadChapterCount; }
            set
            {
                SetProperty(ref _unReadChapterCount, value);
            }
        }

        public int TotalReadableChapterCount
        {
            get { return _totalReadableChapterCount; }
            set
            {
                SetProperty(ref _totalReadableChapterCount, value);
            }
        }

        public bool IsCoverDownloaded
        {
            get { return _isCoverDownloaded; }
            set
            {
                // Switching this flag moves CoverUrl between the remote address and the local
                // path, so CoverUrl is the notification name.
                SetProperty(ref _isCoverDownloaded, value, "CoverUrl");
            }
        }

        public bool ShowOverlayer
        {
            get { return _showOverlayer; }
            set
            {
                SetProperty(ref _showOverlayer, value);
            }
        }

        public string BillingType
        {
            get { return _billingType; }
            set
            {
                SetProperty(ref _billingType, value);
            }
        }

        public BOOK_FORMAT BookFormat
        {
            get { return _bookFormat; }
            set
            {
                SetProperty(ref _bookFormat, value);
            }
        }

        public bool IsAutoBuy
        {
            get { return _isAutoBuy; }
            set
            {
                SetProperty(ref _isAutoBuy, value);
            }
        }

        public bool IsSubscribled
        {
            get { return _isSubscibled; }
            set
            {
                SetProperty(ref _isSubscibled, value);
            }
        }

        public int Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);
            }
        }

        public int LastReadChapterId
        {
            get { return _lastReadChapterId; }
            set
            {
                SetProperty(ref _lastReadChapterId, value);
            }
        }

        public bool IsReserved
        {
            get { return _isReserved; }
            set
            {
                SetProperty(ref _isReserved, value);
            }
        }

        public string UpdateShelfStatusTime
        {
            get { return _updateShelfStatusTime; }
            set
            {
                SetProperty(ref _updateShelfStatusTime, value);
            }
        }

        public bool IsBookExist
        {
            get { return _isBookExist; }
            set
            {
                // Clearing this flag makes CoverUrl return DeleteLocalCoverUrl, hence the CoverUrl
                // notification name.
                SetProperty(ref _isBookExist, value, "CoverUrl");
            }
        }

        public string DeleteLocalCoverUrl
        {
            get { return _deleteLocalCoverUrl; }
            set
            {
                SetProperty(ref _deleteLocalCoverUrl, value);
            }
        }

        public bool IsLocalBook
        {
            get { return _isLocalBook; }
            set
            {
                SetProperty(ref _isLocalBook, value);
            }
        }

        /// <summary>
        /// Copies identity and cover fields from a stored book. The cover URLs and IsReserved are
        /// written straight to their fields, so no notification (CoverUrl included) is raised for
        /// them, while Id, RpId, BookId and LastUpdateTime go through their setters. Name, author
        /// and counts are left unchanged.
        /// </summary>
        public void Merge(Entity.Book bookFromDb)
        {
            Id = bookFromDb.Id;
            RpId = bookFromDb.RpId;
            BookId = bookFromDb.BookId;
            this._localCoverUrl = bookFromDb.CoverImageLocalURL;
            this._coverImgUrl = bookFromDb.CoverImageUrl;
            this._isReserved = bookFromDb.IsReserved;
            this.LastUpdateTime = bookFromDb.LastUpdateChapterts;
        }

        /// <summary>
        /// Applies the user's reading state; LastReadTime is written to its field without
        /// notification, while LastReadChapterId and IsChapterInfoExists notify.
        /// </summary>
        public void Merge(UserBook ubookFromDb)
        {
            this.RpId = ubookFromDb.RpID;
            this.BookId = ubookFromDb.BookId;
            this._lastReadTime = ubookFromDb.LastReadTime;

            LastReadChapterId = ubookFromDb.LastReadChapterID;
            IsChapterInfoExists = ubookFromDb.IsChapterInfoExists;
        }

        /// <summary>
        /// Copies a stored book through the setters, so each changed value notifies. LocalCoverUrl
        /// must be set before the Photo is built, because the photo path reads it.
        /// IsCoverDownloaded is set after both URLs, so its CoverUrl notification sees their final
        /// values.
        /// </summary>
        public void Update(Entity.Book book)
        {
            this.BookId = book.BookId;
            this.RpId = book.RpId;
            this.BookName = book.BookName;
            this.BillingType = book.BillingType;
            this.LocalCoverUrl = book.CoverImageLocalURL;
            this.CoverImgUrl = book.CoverImageUrl;
            this.Cover = new Photo(GlobalData.CoverPath + "\\" + this.LocalCoverUrl);
            this.AuthorName = book.AuthorName;
            // The value is cast straight into BOOK_FORMAT; C# does not check that it is a defined
            // member.
            this.BookFormat = (BOOK_FORMAT)book.BookFormat;
            this.LocalChapterCount = book.LocalChapterCount;
            this.ChapterCount = book.ChapterCount;
            this.Status = book.BookStatus;
            this.IsCoverDownloaded = book.CoverDownloaded;
            this.Updates = book.Updatets;
            this.LastUpdateTime = book.LastUpdateChapterts;
            this.LastUpdateChapterName = book.LastUpdateChapterName;
            this.IsReserved = book.IsReserved;
            this.UpdateShelfStatusTime = book.UpdateShelfStatusTime;
            this.DetailLoaded = book.DetailDownloaded;
        }

        /// <summary>
        /// Applies reading and count fields, then runs Update(Entity.Book) on the same object, so
        /// base-record fields are applied last. Because of that order, LocalChapterCount ends with
        /// the value read through the Entity.Book type, replacing the
        /// DownloadedReadableChapterCount written above, and ChapterCount is assigned twice.
        /// </summary>
        public void Update(BookExt book)
        {
            this.LastReadTime = book.LastReadTime;
            // The unread count falls back in two steps: UnReadChapterCount, then
            // DownloadedReadableChapterCount, then ChapterCount, each used only when the one
            // before is 0. For example 4, 15, 120 gives 4; 0, 15, 120 gives 15; 0, 0, 120 gives
            // 120.
            this.UnReadChapterCount = book.UnReadChapterCount == 0 ? (book.DownloadedReadableChapterCount == 0 ?
                book.ChapterCount : book.DownloadedReadableChapterCount) : book.UnReadChapterCount;
            this.ChapterCount = book.ChapterCount;
            this.TotalReadableChapterCount = book.TotalReadableChapterCount;
            this.LocalChapterCount = book.DownloadedReadableChapterCount;
            this.IsAutoBuy = book.IsAutoBuy;
            this.IsSubscribled = book.IsSubscribled;
            this.ReadPercent = book.ReadPercent;
            this.LastReadChapterId = book.LastReadChapterId;
            this.Id = book.Id;
            this.IsChapterInfoExists = book.IsChapterInfoExists;
            this.HasUpdate = book.HasUpdate;
            Update((Entity.Book)book);
        }

        /// <summary>
        /// Does nothing before a cover has been assigned; otherwise hands cleanup to the Photo and
        /// keeps the reference in Cover.
        /// </summary>
        public void CleanUpCover()
        {
            if (_cover != null)
            {
                _cover.CleanUp();
            }
        }

        /// <summary>
        /// Null-safe like CleanUpCover; flags the existing Photo with SetNeedCreate(true) instead
        /// of replacing it, so no Cover notification is raised.
        /// </summary>
        public void ResetCover()
        {
            if (_cover != null)
            {
                _cover.SetNeedCreate(true);
            }
        }

        /// <summary>
        /// Stores the new local name, which raises CoverUrl, and replaces Cover with a Photo at
        /// CoverPath plus that name. IsCoverDownloaded is not changed, so CoverUrl shows the new
        /// name only if that flag is already true.
        /// </summary>
        public void UpdateCover(string newUrl)
        {
            this.LocalCoverUrl = newUrl;
            this.Cover = new Photo(GlobalData.CoverPath + "\\" + this.LocalCoverUrl);
        }

        /// <summary>
        /// Key of the form RpId_BookId: RpId 3 and BookId 1024 give "3_1024".
        /// </summary>
        public virtual string URI
        {
            get { return string.Format("{0}_{1}", RpId, BookId); }
        }
    }
}
