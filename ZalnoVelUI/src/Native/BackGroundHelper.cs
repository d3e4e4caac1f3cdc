/*
 * Builds the brushes and widths for a themed background made of three parts: a left strip, a
 * middle area and a right strip. They are exposed as change-notifying properties through
 * BindableBase.SetProperty so views can bind to them. SetImage selects a theme by name. Each case
 * either clears the side parts (KongLRImage, KongLImage) or builds side brushes, and every case
 * then builds the middle brush. Each brush loads a PNG through GlobalUtil.GetImageSource and uses
 * an absolute viewport of the given width and height, so the image repeats at that fixed pixel
 * size. The constructor applies the "default" theme.
 */
using System;
using System.Linq;
using System.Windows.Media;
using ZalnoVel.BizModel.DataModel;

using ZalnoVel.Common.Utils;
using System.Windows;

namespace ZalnoVel.UI.Native
{
    public class BackGroundHelper : BindableBase
    {
        #region 长宽
        /// <summary>
        /// Width of the left strip; it is 0 whenever the theme has no left image. _rightWith plays
        /// the same role for the right strip.
        /// </summary>
        private double _leftWith;
        private double _rightWith;
        #endregion 长宽

        #region 图片
        /// <summary>
        /// Middle, left and right brushes; the left and right brushes are null when a theme clears
        /// them.
        /// </summary>
        private ImageBrush _mImage;
        private ImageBrush _lImage;
        private ImageBrush _rImage;
        #endregion 图片

        public double LeftWith
        {
            get { return _leftWith; }
            set { SetProperty(ref _leftWith, value); }
        }

        public double RightWith
        {
            get { return _rightWith; }
            set { SetProperty(ref _rightWith, value); }
        }

        public ImageBrush MImage
        {
            get { return _mImage; }
            set { SetProperty(ref _mImage, value); }
        }

        public ImageBrush LImage
        {
            get { return _lImage; }
            set { SetProperty(ref _lImage, value); }
        }

        public ImageBrush RImage
        {
            get { return _rImage; }
            set { SetProperty(ref _rImage, value); }
        }

        /// <summary>
        /// Static, so one counter is shared by every instance; SetImage puts it back to 0 once it
        /// equals the number of entries in ImageNames (14).
        /// </summary>
        public static int index = 0;

        #region 构造函数
        /// <summary>
        /// Lists the theme names that SetImage's switch recognizes, with "default" as the last
        /// entry.
        /// </summary>
        public string[] ImageNames = new string[] {"black", "blue", "brief", "comfort","green", 
            "ink", "kraftpaper", "red", "sakura", "summer", "sweet", "white", "wood", "default"};

        public BackGroundHelper()
        {
            // SetImage is called without an argument, so it takes the "default" branch.
            SetImage();
        }

        #endregion 构造函数

        #region 功能方法
        public void SetImage(string imageName = "default")
        {
            if (index == ImageNames.Count())
            {
                index = 0;                
            }
            // Any name not listed in the cases, including null, falls through to the default
            // theme.
            switch (imageName)
            {
                case "black":
                    KongLRImage();
                    CreateMImage(6, 6, "black5");
                    break;
                case "blue":
                    KongLRImage();
                    CreateMImage(69, 69, "blue5");
                    break;
                case "brief":
                    KongLRImage();
                    CreateMImage(2, 3, "brief5");
                    break;
                case "comfort":
                    KongLRImage();
                    CreateMImage(5, 5, "comfort5");
                    break;
                case "green":
                    KongLRImage();
                    CreateMImage(57, 57, "green5");
                    break;
                // The ink, kraftpaper and wood cases are the only ones that tile an image on both
                // sides as well as in the middle.
                case "ink":
                    CreateLImage(44, 15, "ink1");
                    CreateRImage(44, 15, "ink3");
                    CreateMImage(21, 18, "ink5");
                    break;
                case "kraftpaper":
                    CreateLImage(106, 93, "kraftpaper1");
                    CreateRImage(106, 93, "kraftpaper3");
                    CreateMImage(28, 28, "kraftpaper5");
                    break;
                case "red":
                    KongLRImage();
                    CreateMImage(5, 5, "red5");
                    break;
                case "sakura":
                    KongLRImage();
                    CreateMImage(6, 6, "sakura5");
                    break;
                // The summer case clears only the left side; its right image is drawn once without
                // tiling (mark = true) and spans 142 by 400 units.
                case "summer":
                    KongLImage();
                    CreateRImage(142, 400, "summer3", true);
                    CreateMImage(3, 3, "summer5");
                    break;
                case "sweet":
                    KongLRImage();
                    CreateMImage(42, 42, "sweet5");
                    break;
                case "white":
                    KongLRImage();
                    CreateMImage(10, 10, "white5");
                    break;
                case "wood":
                    CreateLImage(288, 230, "wood1");
                    CreateRImage(288, 230, "wood3");
                    CreateMImage(206, 230, "wood5");
                    break;
                // Clears both sides and tiles the default middle image.
                default:
                    KongLRImage();
                    CreateMImage(11, 11, "default5");
                    break;
            }
        }

        private string GetImagePath(string imageName)
        {
            return "pack://siteoforigin:,,,/Resources/Images/" + imageName + ".png";
        }

        #region 赋空
        private void KongLRImage()
        {
            // The chained assignment sets RightWith and then LeftWith to 0, and both setters raise
            // change notifications.
            LeftWith = RightWith = 0;
            LImage = null;
            RImage = null;
        }
       
        /// <summary>
        /// Leaves the right side untouched, so the caller must set RImage itself, as the summer
        /// case does.
        /// </summary>
        private void KongLImage()
        {
            LeftWith = 0;
            LImage = null;
        }
        #endregion 赋空

        #region 图片设置

        private void CreateLImage(double with, double height, string imageName)
        {
            string lPath = GetImagePath(imageName);


            // Only the width is published as a property; the height is used only for the brush
            // viewport.
            LeftWith = with;
            // ViewportUnits.Absolute makes each tile exactly with × height device-independent
            // units, and TileMode.Tile repeats it across whatever area the brush fills.
            LImage = new ImageBrush()
            {
                ImageSource = GlobalUtil.GetImageSource(lPath),
                Viewport = new Rect(0, 0, with, height),
                ViewportUnits = BrushMappingMode.Absolute,
                TileMode = TileMode.Tile
            };
        }
        /// <summary>
        /// 创建右图
        /// </summary>
        /// <param name="with"></param>
        /// <param name="height"></param>
        /// <param name="imageName"></param>
        /// <param name="mark">true不平铺</param>
        private void CreateRImage(double with, double height, string imageName, bool mark = false)
        {
            string rPath = GetImagePath(imageName);
            // RightWith is set the same way whether or not the image is tiled.
            RightWith = with;

            // When mark is true, TileMode.None draws the image once inside its viewport rectangle
            // and leaves the rest of the area unpainted.
            if (mark)
            {
                RImage = new ImageBrush()
                {
                    ImageSource = GlobalUtil.GetImageSource(rPath),
                    Viewport = new Rect(0, 0, with, height),
                    ViewportUnits = BrushMappingMode.Absolute,
                    TileMode = TileMode.None
                };
            }
            else
            {
                RImage = new ImageBrush()
                {
                    ImageSource = GlobalUtil.GetImageSource(rPath),
                    Viewport = new Rect(0, 0, with, height),
                    ViewportUnits = BrushMappingMode.Absolute,
                    TileMode = TileMode.Tile
                };
            }
          
        }

        /// <summary>
        /// 设置绘图区背景
        /// </summary>
        /// <param name="with"></param>
        /// <param name="height"></param>
        /// <param name="imageName"></param>
        private void CreateMImage(double with, double height, string imageName)
        {
            string path = GetImagePath(imageName);
            // The middle brush is always tiled; it is replaced on every SetImage call and never
            // cleared.
            MImage = new ImageBrush()
            {
                ImageSource = GlobalUtil.GetImageSource(path),
                Viewport = new Rect(0, 0, with, height),
                ViewportUnits = BrushMappingMode.Absolute,
                TileMode = TileMode.Tile
            };
        }
        #endregion 图片
       
        #endregion 功能方法
    }
}
