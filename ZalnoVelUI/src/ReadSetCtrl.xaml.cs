/*
 * Builds the reading-settings panel and keeps it in step with the shared ReadPageTheme instance,
 * which is the panel's binding source. The constructor fills the font-size and font-family combo
 * boxes, marks the radio buttons that match the stored theme, then binds MainGrid to that theme.
 * Background radio buttons write a name plus foreground and title colours into the theme.
 * Page-turn radio buttons set its TurnPageStyle. Plus and minus buttons move the line-height and
 * page-width sliders by 5, stopping at their limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI.Common;
using System.Windows.Threading;

namespace ZalnoVel.UI
{
    /// <summary>
    /// 阅读设置
    /// </summary>
    public partial class ReadSetCtrl : UserControl
    {
        /// <summary>
        /// Maps display name to font family and is the ItemsSource of MyFontFamily, so each key is
        /// a label shown in the list and each value is the family that gets selected.
        /// </summary>
        private Dictionary<string, FontFamily> myfamily;

        public ReadSetCtrl()
        {
            InitializeComponent();

            #region 初始化字号列表、字体列表
            // The lists are filled before InitControlState and before the DataContext is set, so
            // the combo boxes already have items when the bound theme values are applied.
            GetFontSizeList();
            GetFontFamilyList();
            #endregion

            #region 初始化设置
            InitControlState();
            #endregion

            MainGrid.DataContext = readpageTheam;
        }
        /// <summary>
        /// A field initializer, so it has already run when the constructor body starts, and
        /// readpageTheam is set before InitControlState reads it.
        /// </summary>
        public ReadPageTheme readpageTheam = ReadPageTheme.Instance;

        #region 设置辅助

        /// <summary>
        /// 初始化设置
        /// </summary>
        public void InitControlState()
        {
           
            // t is the background's position along the scrolling strip, used for the scroll offset
            // at the end; the first five names keep t at 0 and need no scroll.
            int t = 0;
            switch (readpageTheam.PageBackGroudName)
            {
                case "default": DrawRadioButton0.IsChecked = true; break;
                case "kraftpaper": DrawRadioButton1.IsChecked = true; break;
                case "brief": DrawRadioButton2.IsChecked = true; break;
                case "sakura": DrawRadioButton3.IsChecked = true; break;


                case "white": DrawRadioButton4.IsChecked = true; break;
                case "summer": DrawRadioButton5.IsChecked = true; t = 1; break;
                case "comfort": DrawRadioButton6.IsChecked = true; t = 2; break;
                case "wood": DrawRadioButton7.IsChecked = true; t = 3; break;
                case "blue": DrawRadioButton8.IsChecked = true; t = 4; break;
                case "green": DrawRadioButton9.IsChecked = true; t = 5; break;
                case "red": DrawRadioButton10.IsChecked = true; t = 6; break;
                case "ink": DrawRadioButton11.IsChecked = true; t = 7; break;
                case "sweet": DrawRadioButton12.IsChecked = true; t = 8; break;
                case "black": DrawRadioButton13.IsChecked = true; t = 9; break;
                // An unknown or missing name falls back to the "default" button.
                default: DrawRadioButton0.IsChecked = true; break;
            }

            // Setting IsChecked here raises the Checked handlers below, which write the same style
            // back into the theme.
            switch (readpageTheam.TurnPageStyle)
            {
                case TurnPageStyleEnum.NoStyle: NoStyleRadioButton.IsChecked = true; break;
                case TurnPageStyleEnum.FadeStyle: FadeStyleRadioButton.IsChecked = true; break;
                case TurnPageStyleEnum.PageStyle: break;
            }

            // Scrolls in steps of 49 so the selected background is in view; for "green", t is 5
            // and the offset is 49 * 5 = 245.
            bgScrollViewer.ScrollToHorizontalOffset(49 * t);
        }

        #endregion

        #region 翻页效果

        private void NoStyleRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                readpageTheam.TurnPageStyle = TurnPageStyleEnum.NoStyle;
            }
            catch
            {

            }
        }

        private void FadeStyleRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            readpageTheam.TurnPageStyle = TurnPageStyleEnum.FadeStyle;

        }

        /// <summary>
        ///关闭按钮
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// default
        /// </summary>
        private void DrawRadioButton0_OnClick(object sender, RoutedEventArgs e)
        {
            // The third and fifth colour arguments are the same in every call; SetReadPageTheme
            // writes only the name, foreground and title colour into the theme.
            SetReadPageTheme("default", "#3d1800", "#ada399", "#C1C1C1", "#E0E0E0", "#C1C1C1");
        }

        /// <summary>
        /// kraftpaper
        /// </summary>
        private void DrawRadioButton1_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("kraftpaper", "#422106", "#a5774a", "#bf8a52", "#d4b891", "#bf8a52");
        }

        /// <summary>
        /// brief
        /// </summary>
        private void DrawRadioButton2_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("brief", "#3a3932", "#b1b0ad", "#A4A4A4", "#C9C9C9", "#A4A4A4");
        }

        /// <summary>
        /// sakura
        /// </summary>
        private void DrawRadioButton3_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("sakura", "#6d4456", "#caa7b7", "#C996AD", "#E4BCCE", "#C996AD");
        }

        /// <summary>
        /// white
        /// </summary>
        private void DrawRadioButton4_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("white", "#000000", "#a0a0a0", "#858585", "#C9C9C9", "#858585");
        }

        /// <summary>
        /// summer
        /// </summary>
        private void DrawRadioButton5_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("summer", "#31252c", "#a79a93", "#B99176", "#DBC2B1", "#B99176");
        }

        /// <summary>
        /// comfort
        /// </summary>
        private void DrawRadioButton6_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("comfort", "#622800", "#a9987d", "#B69761", "#D4C493", "#B69761");
        }

        /// <summary>
        /// wood
        /// </summary>
        private void DrawRadioButton7_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("wood", "#4e331f", "#a87f5b", "#AF753E", "#CFAC72", "#AF753E");
        }

        /// <summary>
        /// blue
        /// </summary>
        private void DrawRadioButton8_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("blue", "#b1bbc4", "#6d8191", "#7094B5", "#496887", "#7094B5");
        }

        /// <summary>
        /// green
        /// </summary>
        private void DrawRadioButton9_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("green", "#000000", "#898d8b", "#6B8D70", "#9DBBA1", "#6B8D70");
        }

        /// <summary>
        /// red
        /// </summary>
        private void DrawRadioButton10_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("red", "#9f716d", "#704441", "#7C3B3B", "#5E1B1B", "#7C3B3B");
        }

        /// <summary>
        /// ink
        /// </summary>
        private void DrawRadioButton11_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("ink", "#2b2b2b", "#999999", "#7A7A7A", "#B0B0B0", "#7A7A7A");
        }

        /// <summary>
        /// sweet
        /// </summary>
        private void DrawRadioButton12_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("sweet", "#7a4e4b", "#caaba8", "#DAB1AB", "#E7D6D2", "#DAB1AB");
        }

        /// <summary>
        /// black
        /// </summary>
        private void DrawRadioButton13_OnClick(object sender, RoutedEventArgs e)
        {
            SetReadPageTheme("black", "#717171", "#434343", "#535353", "#353535", "#535353");
        }

        /// <summary>
        /// SetReadPageTheme
        /// </summary>
        private void SetReadPageTheme(string name, string foreGroud, string titleColor,
            string rBtnColor, string lBtnColor, string thumbColor)
        {
            // Returns without changes when there is no theme instance.
            if (readpageTheam == null)
            {
                return;
            }
            readpageTheam.PageBackGroudName = name;
            // ColorConverter parses the "#rrggbb" strings; a string it cannot parse throws before
            // the theme's foreground is updated.
            readpageTheam.PageForeGroud = new SolidColorBrush((Color)ColorConverter.ConvertFromString(foreGroud));
            readpageTheam.TitleColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(titleColor));
        }
        #endregion


        #region 字体设置

        /// <summary>
        /// 获取字号的列表
        /// </summary>
        public void GetFontSizeList()
        {
            // Key and value are the same point size, so SelectedValue gives the size as an int.
            Dictionary<int, int> dicT = new Dictionary<int, int>();
            // Sizes run from 14 to 40 inclusive, which gives 27 entries.
            for (int i = 14; i <= 40; i++)
            {
                dicT.Add(i, i);
            }
            MyFontSize.ItemsSource = dicT;
            MyFontSize.SelectedValuePath = "Key";
            MyFontSize.DisplayMemberPath = "Value";

            // Index 0 starts the list on size 14.
            MyFontSize.SelectedIndex = 0;
        }

        /// <summary>
        /// 获取字体列表
        /// </summary>
        public void GetFontFamilyList()
        {
            var fontList = Fonts.SystemFontFamilies;

            if (fontList == null)
                return;
            myfamily = new Dictionary<string, FontFamily>();
            var enFont = new Dictionary<string, FontFamily>();
            // Fonts that have a zh-cn family name are listed under that name first, and all other
            // fonts are collected separately and added after them.
            var language = XmlLanguage.GetLanguage("zh-cn");
            string fontName = "";

            foreach (var font in fontList)
            {
                if (font.FamilyNames.ContainsKey(language))
                {
                    if (font.FamilyNames.TryGetValue(language, out fontName))
                    {
                        myfamily.Add(fontName, font);
                    }
                }
                else
                {
                    // Without a zh-cn name, the font's ToString text is its label.
                    fontName = font.ToString();
                    enFont.Add(fontName, font);
                }
            }
            // When no system font already has the label stored under SID_Reader_FZFontName, a font
            // from the application's Resources/Media folder is added under that label. A failure
            // is logged and the list is built without it.
            if (!myfamily.Keys.Contains(StringUtils.GetStringByID("SID_Reader_FZFontName")))
            {
                try
                {
                    var fontFamilyCustomize = new FontFamily(
                        new Uri("pack://siteoforigin:,,,/"),
                        "./Resources/Media/#FZLanTingHeiS-R-GB");
                    myfamily.Add(StringUtils.GetStringByID("SID_Reader_FZFontName"), fontFamilyCustomize);
                }
                catch (Exception ex)
                {
                    GlobalTrace.CommonLog.Error(ex);
                }
            }
            // Fonts without a zh-cn name are added only after the Chinese-named fonts and the
            // resource font.
            foreach (var item in enFont)
            {
                myfamily.Add(item.Key, item.Value);
            }

            MyFontFamily.ItemsSource = myfamily;
            // SelectedValue is the FontFamily object, while the key is the text shown in the list.
            MyFontFamily.SelectedValuePath = "Value";
            MyFontFamily.DisplayMemberPath = "Key";
            // Selects the first entry added to the dictionary.
            MyFontFamily.SelectedIndex = 0;
        }


        #endregion

        #region 背景按钮
        /// <summary>
        /// 上一页按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPrev_Clicked(object sender, RoutedEventArgs e)
        {
            // Moves back by five steps of the same 49 used in InitControlState, which is 245.
            bgScrollViewer.ScrollToHorizontalOffset(bgScrollViewer.HorizontalOffset - 49 * 5);
        }

        /// <summary>
        /// 下一页按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNext_Clicked(object sender, RoutedEventArgs e)
        {
          bgScrollViewer.ScrollToHorizontalOffset( bgScrollViewer.HorizontalOffset + 49 * 5);
        }


        #endregion

        #region 行高设置

        /// <summary>
        /// 行高减少按钮
        /// </summary>
        private void ButtonSubLineHeightOnClick(object sender, RoutedEventArgs e)
        {
            // Lowers the value by 5 when that stays at or above the minimum, within Geq's 0.001
            // tolerance. Otherwise it snaps to the minimum: with Value 12 and Minimum 10, 7 is
            // below 10, so Value becomes 10.
            if (Geq(LineSizeSlider.Value - 5, LineSizeSlider.Minimum))
            {
                LineSizeSlider.Value -= 5;
            }
            else
            {
                LineSizeSlider.Value = LineSizeSlider.Minimum;
            }
        }

        /// <summary>
        /// 行高增加按钮
        /// </summary>
        private void ButtonAddLineHeightOnClick(object sender, RoutedEventArgs e)
        {
            // Raises the value by 5 when that stays at or below the maximum, and otherwise snaps
            // to the maximum, so repeated clicks never go past it.
            if (Geq(LineSizeSlider.Maximum, LineSizeSlider.Value + 5))
            {
                LineSizeSlider.Value += 5;
            }
            else
            {
                LineSizeSlider.Value = LineSizeSlider.Maximum;
            }
        }
        #endregion

        #region 页宽调整
        /// <summary>
        /// 页宽减少按钮
        /// </summary>
        private void ButtonSubPageWidthOnClick(object sender, RoutedEventArgs e)
        {
            // Same step of 5 and snap-to-minimum rule as the line-height buttons, applied to
            // PageWidSlider.
            if (Geq(PageWidSlider.Value - 5, PageWidSlider.Minimum))
            {
                PageWidSlider.Value -= 5;
            }
            else
            {
                PageWidSlider.Value = PageWidSlider.Minimum;
            }
        }

        /// <summary>
        /// 页宽增加按钮
        /// </summary>
        private void ButtonAddPageWidthOnClick(object sender, RoutedEventArgs e)
        {
            // Same step of 5 and snap-to-maximum rule, applied to PageWidSlider.
            if (Geq(PageWidSlider.Maximum, PageWidSlider.Value + 5))
            {
                PageWidSlider.Value += 5;
            }
            else
            {
                PageWidSlider.Value = PageWidSlider.Maximum;
            }
        }
        /// <summary>
        /// 判断value1 是否大于等于value2
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        private bool Geq(double value1, double value2)
        {
            // Gives true when value1 is at least value2 - 0.001, so small floating-point drift
            // counts as equal. For 9.9995 and 10, the difference is -0.0005, its absolute value is
            // within 0.001, and the result is true.
            value1 = value1 - value2;
            if (value1 > 0.001 || Math.Abs(value1) <= 0.001)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Passes the OnDestory call on to the scroll-speed control and both sliders.
        /// </summary>
        public void OnDestory()
        {
            ScrollSpeed.OnDestory();
            LineSizeSlider.OnDestory();
            PageWidSlider.OnDestory();
        }
    }
}
