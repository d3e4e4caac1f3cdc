/*
 * Represents one row of a chapter list as a change-notifying model. A row is either a group title
 * (IsGroupTitle, IsGroupExpanded, GroupType) or a chapter carrying catalog data, reading and
 * purchase flags, a page position, a content file path and byte buffers for its content. Catalog
 * fields come from a stored Chapter through one Merge overload, and the user's ordered, read and
 * price state comes from a UserChapter through the other. When both run, whichever runs later
 * decides Price.
 */
using ZalnoVel.BizModel.Entity;

namespace ZalnoVel.BizModel.DataModel
{
    public class ChapterData : BindableBase
    {
        #region private fields

        private bool _isGroupTitle;
        private bool _isGroupExpanded;
        private string _groupType;
        /// <summary>
        /// Starts at -1 rather than 0 until a merge or caller assigns a real id.
        /// </summary>
        private int _chapterId = -1;
        private string _chapterName = string.Empty;
        int _volumeCode;
        string _volumeName = string.Empty;
        bool _isVip;
        bool _isOrder;
        private bool _isDownLoaded;
        bool _isReading;
        bool _isReaded;
        bool _isCurrentChapter;
        /// <summary>
        /// TotalPage and NowPage are independent values; nothing here keeps NowPage within
        /// TotalPage.
        /// </summary>
        private int _totalPage;
        private int _nowPage;
        private int _price;
        private int _wordCount;       
        private string _snbPath = string.Empty;
        private byte[] _dataForDecode;
        private byte[] _decodedData;
        private bool _isFree;

        #endregion

        public bool IsGroupTitle
        {
            get { return _isGroupTitle; }
            set { SetProperty(ref _isGroupTitle, value); }
        }

        public bool IsGroupExpanded
        {
            get { return _isGroupExpanded; }
            set { SetProperty(ref _isGroupExpanded, value); }
        }

        public string GroupType
        {
            get { return _groupType; }
            set { SetProperty(ref _groupType, value); }
        }

        public int ChapterId
        {
            get { return _chapterId; }
            set { SetProperty(ref _chapterId, value); }
        }

        public string ChapterName
        {
            get { return _chapterName; }
            set
            {
                SetProperty(ref _chapterName, value);
            }
        }

        public int VolumeCode
        {
            get { return _volumeCode; }
            set
            {
                SetProperty(ref _volumeCode, value);
            }
        }

        public string VolumeName
        {
            get { return _volumeName; }
            set
            {
                SetProperty(ref _volumeName, value);
            }
        }

        public bool IsVip
        {
            get { return _isVip; }
            set
            {
                SetProperty(ref _isVip, value);
            }
        }

        public bool IsOrder
        {
            get { return _isOrder; }
            set
            {
                SetProperty(ref _isOrder, value);
            }
        }

        public bool IsDownLoaded
        {
            get { return _isDownLoaded; }
            set
            {
                SetProperty(ref _isDownLoaded, value);
            }
        }

        public bool IsReading
        {
            get { return _isReading; }
            set
            {
                SetProperty(ref _isReading, value);
            }
        }

        public bool IsReaded
        {
            get { return _isReaded; }
            set
            {
                SetProperty(ref _isReaded, value);
            }
        }

        public bool IsCurrentChapter
        {
            get { return _isCurrentChapter; }
            set
            {
                SetProperty(ref _isCurrentChapter, value);
            }
        }

        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                SetProperty(ref _totalPage, value);
            }
        }

        public int NowPage
        {
            get { return _nowPage; }
            set
            {
                SetProperty(ref _nowPage, value);
            }
        }

        /// <summary>
        /// 价格
        /// </summary>
        public int Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        /// <summary>
        /// 字数
        /// </summary>
        public int WordCount
        {
            get { return _wordCount; }
            set { SetProperty(ref _wordCount, value); }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string SNBPath
        {
            get
            {
              
                return _snbPath;
            }
            set
            {
                SetProperty(ref _snbPath, value);
            }
        }

        /// <summary>
        /// A plain auto-property: unlike its neighbours it raises no change notification when set.
        /// </summary>
        public bool MD5Valid { get; set; }

        /// <summary>
        /// 用于获取后解密
        /// </summary>
        public byte[] DataForDecode
        {
            get { return _dataForDecode; }
            set { SetProperty(ref _dataForDecode, value); }
        }

        /// <summary>
        /// 用于获取后解密
        /// </summary>
        public byte[] DecodedData
        {
            get { return _decodedData; }
            set { SetProperty(ref _decodedData, value); }
        }

        public bool IsFree
        {
            get { return _isFree; }
            set { SetProperty(ref _isFree, value); }
        }

        /// <summary>
        /// Fills catalog fields through the setters, so each changed value notifies. IsFree is true
        /// when the record says free or its price is 0: flag false with price 0 gives true, and
        /// flag false with price 5 gives false.
        /// </summary>
        public void Merge(Chapter chapterFromDb)
        {
            ChapterId = chapterFromDb.ChapterId;
            ChapterName = chapterFromDb.ChapterName;
            IsVip = chapterFromDb.IsVip;
            WordCount = chapterFromDb.WordCount;
            Price = chapterFromDb.price;
            VolumeCode = chapterFromDb.VolumeCode;
            VolumeName = chapterFromDb.VolumeName;
            IsFree = chapterFromDb.IsFree || chapterFromDb.price == 0;
            MD5Valid = chapterFromDb.MD5Valid;  
        }

        /// <summary>
        /// Applies per-user state for a chapter id. Price is overwritten with the user record's
        /// value, but IsFree is not recomputed from it, so IsFree keeps whatever the catalog merge
        /// set.
        /// </summary>
        public void Merge(UserChapter uchapterFromDb)
        {
            this.ChapterId = uchapterFromDb.ChapterID;
            this.IsOrder = uchapterFromDb.IsOrdered;
            this.IsReaded = uchapterFromDb.IsReaded;
            this.Price = uchapterFromDb.Price;
        }
    }
}
