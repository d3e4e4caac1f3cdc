/*
 * Holds the reading page's display settings as one shared object reached through Instance: font,
 * size, line spacing, page width, colours, page-turn style and auto-scroll. Most setters ignore a
 * repeated value and then call OnPropertyChanged. That method first sends a
 * READ_PAGE_UPDATE_READ_THEME message naming the property to LOCAL_READ_PAGE and READ_PAGE through
 * UIMaster, then raises PropertyChanged. The background and slider brush setters only store the
 * value, so their changes are announced to no one. SerializeTheme packs a subset of the settings
 * into JSON text, the extension methods store that text on bookmarks, and ParseTurnPageStyle turns
 * a stored style name back into the enum.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

using ZalnoVel.Common.Utils;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.DataStruct;


namespace ZalnoVel.UI.Common
{
    /// <summary>
    /// Settings object shared by the read pages; the Serializable attribute lets its fields be
    /// serialized as a whole.
    /// </summary>
    [Serializable]
    public class ReadPageTheme : INotifyPropertyChanged
    {
        /// <summary>
        /// Named default values for the settings; of these, the field initialisers and methods here
        /// read only DEFAULT_FONTSIZE and DEFAULT_FONTFAMILY.
        /// </summary>
        public const double DEFAULT_PAGE_WIDTH = 100;
        public const double DEFAULT_FONTSIZE = 18;
        public const bool DEFAULT_ISSCROLLSCREENOPENED = true;
        public const double DEFAULT_SCROLLSCREENSPEE = 65;
        public const double DEFAULT_LINESIZE = 40;
        public const string DEFAULT_BG = "default";
        public const string DEFAULT_FG = "#5e4f39";
        public const string DEFAULT_TITLECOLOR = "#c6bba5";
        public const string DEFAULT_SLIDERLRBTNCOLOR = "#E8E1D0";
        public const string DEFAULT_SLIDERRRBTNCOLOR = "#DCD2BC";
        public const string DEFAULT_SLIDERTHUMBCOLOR = "#DCD2BC";
        public const string DEFAULT_FONTFAMILY = "方正兰亭黑体";
        public const TurnPageStyleEnum DEFAULT_FLIPSTYLE = TurnPageStyleEnum.NoStyle;

        /// <summary>
        /// Backing field for Instance; it is null until the first read of Instance.
        /// </summary>
        private static ReadPageTheme _instance;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ReadPageTheme()
        {
            // This goes through the FontFamily setter, so constructing a theme, including the
            // first read of Instance, already sends a FontFamily message to both read pages and
            // raises PropertyChanged.
            FontFamily = new FontFamily("hflyer");
        }

        /// <summary>
        /// Replaces the shared instance with a fresh one, but only when one already exists. The
        /// object Clear is called on is not reset, and any code still holding the old reference
        /// keeps seeing the old values.
        /// </summary>
        public void Clear()
        {
            if (_instance != null)
            {
                _instance = new ReadPageTheme();
            }
        }

        /// <summary>
        /// 实体化对象
        /// </summary>
        public static ReadPageTheme Instance
        {
            get
            {
                // Created lazily on first access; later reads return the same object until Clear
                // swaps it out.
                if (_instance != null)
                {
                    return _instance;
                }
                _instance = new ReadPageTheme();
                return _instance;
            }
        }

        /// <summary>
        /// 获取一级按钮颜色
        /// </summary>
        private SolidColorBrush _cataListForeGroud = new SolidColorBrush();

        /// <summary>
        /// 获取二级按钮颜色
        /// </summary>
        private SolidColorBrush _cataListBackGroud = new SolidColorBrush();

        private FontFamily _fontFamily;

        /// <summary>
        /// Starts at DEFAULT_FONTSIZE (18), while line size starts at 5 and page width at -1 until
        /// a caller sets them.
        /// </summary>
        private double _fontSize = DEFAULT_FONTSIZE;

        private ImageBrush _pageBackGroud;

        private SolidColorBrush _pageForeGroud;

        private double _lineSize = 5;
        private double _pageWidth = -1;

        private string _pageBackGroudName = "";
        private SolidColorBrush _titleColor;
        private SolidColorBrush _sliderLRBtnColor;
        private SolidColorBrush _sliderRRBtnColor;
        private SolidColorBrush _sliderThumbColor;

        private TurnPageStyleEnum _turnPageStyle;
        private bool _isScrollScreenOpened;
        private double _scrollScreenSpeed;
        private bool _isNeedChapterToast;

        /// <summary>
        /// 阅读界面字体
        /// </summary>
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                if (Equals(_fontFamily, value))
                {
                    return;
                }
                _fontFamily = value;
                OnPropertyChanged("FontFamily");
            }
        }

        public FontFamily GetFontFamily()
        {
            // Needs FontFamily to be non-null, because ToString is called on it directly.
            string fontName = FontFamily.ToString();
            // The default font can be recognised by two names: the DEFAULT_FONTFAMILY constant or
            // the localised string SID_Reader_FZFontName. Either name maps to the font packaged
            // with the application.
            if (fontName.Equals(DEFAULT_FONTFAMILY) || fontName.Equals(StringUtils.GetStringByID("SID_Reader_FZFontName")))
            {
                // Loads the embedded font face from the application's resources folder through a
                // pack URI, so it works without that font being installed.
                return new FontFamily(new Uri("pack://application:,,,/"), "./resources/#FZLanTingHeiS-R-GB");
            }
            else
            {
                // Any other name is handed to WPF as a system font family name.
                return new FontFamily(fontName);
            }
        }

        public string GetFontFamilyName()
        {
            return FontFamily.ToString();
        }

        /// <summary>
        /// 阅读界面背景色
        /// </summary>
        public ImageBrush PageBackGroud
        {
            get { return _pageBackGroud; }
            set
            {
                if (Equals(_pageBackGroud, value))
                {
                    return;
                }

                // Unlike most setters, this one raises no PropertyChanged and sends no page
                // message.
                _pageBackGroud = value;
            }
        }

        /// <summary>
        /// 阅读界面前置色
        /// </summary>
        public SolidColorBrush PageForeGroud
        {
            get { return _pageForeGroud; }
            set
            {
                // The value is skipped when Equals finds it equal to the current brush; otherwise
                // it is stored and announced.
                if (Equals(_pageForeGroud, value))
                {
                    return;
                }

                _pageForeGroud = value;
                OnPropertyChanged("PageForeGroud");
            }
        }

        /// <summary>
        /// 标题色
        /// </summary>
        public SolidColorBrush TitleColor
        {
            get { return _titleColor; }
            set
            {
                if (Equals(_titleColor, value))
                {
                    return;
                }

                _titleColor = value;
                OnPropertyChanged("TitleColor");
            }
        }

        /// <summary>
        /// 获取一级按钮颜色
        /// </summary>
        public SolidColorBrush CataListForeGroud
        {
            get { return _cataListForeGroud; }
            set
            {
                if (Equals(_cataListForeGroud, value))
                {
                    return;
                }

                _cataListForeGroud = value;

                OnPropertyChanged("CataListForeGroud");
            }
        }

        /// <summary>
        /// 获取二级按钮颜色
        /// </summary>
        public SolidColorBrush CataListBackGroud
        {
            get { return _cataListBackGroud; }
            set
            {
                // Compares with == rather than Equals, and, like the slider brush setters below,
                // stores the value without notifying anyone.
                if (_cataListBackGroud == value)
                {
                    return;
                }

                _cataListBackGroud = value;
            }
        }

        public SolidColorBrush SliderLRBtnColor
        {
            get { return _sliderLRBtnColor; }
            set
            {
                if (value == _sliderLRBtnColor)
                {
                    return;
                }
                this._sliderLRBtnColor = value;
            }
        }

        public SolidColorBrush SliderRRBtnColor
        {
            get { return _sliderRRBtnColor; }
            set
            {
                if (Equals(value, _sliderRRBtnColor))
                {
                    return;
                }
                _sliderRRBtnColor = value;
            }
        }

        public SolidColorBrush SliderThumbColor
        {
            get { return _sliderThumbColor; }
            set
            {
                if (Equals(value, _sliderThumbColor))
                {
                    return;
                }
                _sliderThumbColor = value;
            }
        }

        /// <summary>
        /// 阅读界面字体大小
        /// </summary>
        public double FontSize
        {
            // There is no equality check here, so assigning the same size again still sends the
            // page messages and raises PropertyChanged; LineSize behaves the same way.
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// 阅读界面行间距
        /// </summary>
        public double LineSize
        {
            get { return _lineSize; }
            set
            {
                _lineSize = value;
                OnPropertyChanged("LineSize");
            }
        }

        /// <summary>
        /// 阅读界面页面宽度
        /// </summary>
        public double PageWidth
        {
            get { return _pageWidth; }
            set
            {
                // Equals on the boxed doubles skips an unchanged width, so re-applying the current
                // width causes no page update.
                if (Equals(value, _pageWidth))
                {
                    return;
                }
                _pageWidth = value;
                OnPropertyChanged("PageWidth");
            }
        }

        public TurnPageStyleEnum TurnPageStyle
        {
            get { return _turnPageStyle; }
            set
            {
                if(_turnPageStyle == value)
                {
                    return;
                }
                _turnPageStyle = value;
                OnPropertyChanged("TurnPageStyle");
            }
        }

        public bool IsScrollScreenOpened
        {
            get { return _isScrollScreenOpened; }
            set
            {
                if (_isScrollScreenOpened == value)
                {
                    return;
                }
                _isScrollScreenOpened = value;
                OnPropertyChanged("IsScrollScreenOpened");
            }
        }

        public double ScrollScreenSpeed
        {
            get { return _scrollScreenSpeed; }
            set
            {
                if (Equals(_scrollScreenSpeed, value))
                {
                    return;
                }
                _scrollScreenSpeed = value;
                OnPropertyChanged("ScrollScreenSpeed");
            }
        }

        public string PageBackGroudName
        {
            get { return _pageBackGroudName; }
            set
            {
                if (_pageBackGroudName == value)
                {
                    return;
                }
                _pageBackGroudName = value;
                OnPropertyChanged("PageBackGroudName");
            }
        }

        public bool IsNeedChapterToast
        {
            get { return _isNeedChapterToast; }
            set
            {
                if(_isNeedChapterToast==value)
                {
                    return;
                }
                _isNeedChapterToast = value;
                OnPropertyChanged("IsNeedChapterToast");
            }
        }


        /// <summary>
        /// The theme's settings as text, kept with a bookmark.
        /// </summary>
        public string SerializeTheme()
        {
            // Stores the background name, the font name, the size, line spacing and width, the
            // page-turn style as its enum name, and the foreground colour as its Color text or
            // null when no brush is set. The slider, title and list brushes and the scroll
            // settings are not included.
            return Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                PageBackGroudName, FontFamily = GetFontFamilyName(), FontSize, LineSize, PageWidth,
                TurnPageStyle = TurnPageStyle.ToString(), PageForeGroud = PageForeGroud == null ? null : PageForeGroud.Color.ToString()
            });
        }

        private void SendMessage(string propertyName)
        {
            // A single message instance is built and sent to both pages. Its payload is the
            // property name, so a page can tell which setting changed.
            PageMsg msg = new PageMsg(PAGE_MESSAGE_TYPE.READ_PAGE_UPDATE_READ_THEME, propertyName);
            UIMaster.GetUIMaster().SendMessageToPage(PAGE.LOCAL_READ_PAGE, msg);
            UIMaster.GetUIMaster().SendMessageToPage(PAGE.READ_PAGE, msg);
        }

        #region INotifyPropertyChanged 成员

        /// <summary>
        /// Occurs when property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// On property changed
        /// </summary>
        /// <param name="propertyName">property name</param>
        private void OnPropertyChanged(string propertyName)
        {
            // The pages get their message before PropertyChanged subscribers are called, so both
            // see the new value already stored.
            SendMessage(propertyName);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public static TurnPageStyleEnum ParseTurnPageStyle(string styleName)
        {
            // Reverses TurnPageStyle.ToString for the three names listed here, matched
            // case-sensitively; for example, "FadeStyle" gives FadeStyle.
            switch(styleName)
            {
                case "NoStyle":
                    return TurnPageStyleEnum.NoStyle;
                case "FadeStyle":
                    return TurnPageStyleEnum.FadeStyle;
                case "PageStyle":
                    return TurnPageStyleEnum.PageStyle;
            }
            // Any other text, such as "fadestyle" or null, falls back to NoStyle.
            return TurnPageStyleEnum.NoStyle;
        }
    }

    /// <summary>
    /// Attaches a theme's serialized text to the two bookmark types; each method returns the same
    /// bookmark it was given, so calls can be chained.
    /// </summary>
    public static class BookmarkThemeExtensions
    {
        /// <summary>
        /// Keeps the reading theme with the bookmark.
        /// </summary>
        public static ZalnoVel.BizModel.Entity.Bookmark SaveTheme(this ZalnoVel.BizModel.Entity.Bookmark bookmark, ReadPageTheme theme)
        {
            // Overwrites any theme text already on the bookmark with the theme's current settings.
            bookmark.ReadTheme = theme.SerializeTheme();
            return bookmark;
        }

        public static ZalnoVel.BizModel.Entity.Bookmark_LocalText SaveTheme(this ZalnoVel.BizModel.Entity.Bookmark_LocalText bookmark, ReadPageTheme theme)
        {
            // Works the same way as the Bookmark overload, for local text bookmarks.
            bookmark.ReadTheme = theme.SerializeTheme();
            return bookmark;
        }
    }
}
