/*
 * Holds one user's reading settings, keyed by UserId: font, spacing, page size and colours, day or
 * night mode, auto scrolling, page turn style and the last book read.
 */
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// 配置Entity
    /// </summary>
    [Table("Configure", Alias = "config")]
    [DB("biz")]
    public class Configure : TableBase
    {
        /// <summary>
        /// 标识谁的配置
        /// </summary>
        [Column("s_user_id", false)]
        public string UserId { get; set; }

        /// <summary>
        /// 字体大小
        /// </summary>
        [Column("f_font_size", false)]
        public double FontSize { get; set; }

        /// <summary>
        /// 倍行距
        /// </summary>
        [Column("f_line_space",false)]
        public double LineSpace { get; set; }
        /// <summary>
        /// 背景
        /// </summary>
        [Column("s_background", false)]
        public string BackGround { get; set; }
        /// <summary>
        /// 夜间 1 日间 0
        /// </summary>
         [Column("i_mode", false)]
        public int Mode { get; set; }
         /// <summary>
         /// 页面宽度
         /// </summary>
         [Column("d_pagewidth", false)]
         public double PageWidth { get; set; }
         /// <summary>
         /// 字体类型
         /// </summary>
         [Column("s_fontfamily", false)]
         public string FontFamily { get; set; }

         /// <summary>
         /// 滚屏是否是打开的
         /// </summary>
         [Column("b_is_scroll_opened", false)]
         public bool IsScrollScreenOpened { get; set; }
         /// <summary>
         /// 滚屏速度
         /// </summary>
         [Column("d_autoscroll_speed", false)]
         public double AutoScrollSpeed { get; set; }
         /// <summary>
         /// 页面背景
         /// </summary>
         [Column("s_pagebackground", false)]
         public string PageBackGround { get; set; }

         /// <summary>
         /// Colours and backgrounds are kept as plain strings, and this class does no parsing of
         /// them.
         /// </summary>
         [Column("s_pageforeground", false)]
         public string PageForeGround { get; set; }

         [Column("s_titlecolor", false)]
         public string TitleColor { get; set; }

         /// <summary>
         /// The two slider button colours are separate columns and are set independently.
         /// </summary>
         [Column("s_slider_lrbtn_color", false)]
         public string SliderLRBtnColor { get; set; }
         [Column("s_slider_rrbtn_color", false)]
         public string SliderRRBtnColor { get; set; }

         [Column("s_slider_thumb_color", false)]
         public string SliderThumbColor { get; set; }

         /// <summary>
         /// LastReadBookRpID and LastReadBookBookId form the same pair that identifies a Book by
         /// RpId and BookId, so both must be saved together to find the book again.
         /// </summary>
         [Column("i_lastread_rpid", false)]
         public int LastReadBookRpID { get; set; }
         [Column("i_lastread_bookid", false)]
         public int LastReadBookBookId { get; set; }

        /// <summary>
         /// 翻页方式 
        /// </summary>
         [Column("s_flipstyle", false)]     
         public string FlipStyle { get; set; }

    }
}
