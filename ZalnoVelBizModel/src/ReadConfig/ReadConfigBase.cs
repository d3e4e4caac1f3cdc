/*
 * Holds the reader's display settings as bindable properties. Each setter hands its backing field,
 * the new value and the property's own name to SetProperty, so any view bound to a setting is told
 * when it changes. No values are set here; DefaultReadConfig supplies starting ones.
 */
using ZalnoVel.BizModel.DataModel;
using System.Windows.Media;

namespace ZalnoVel.BizModel.ReadConfig
{
    public class ReadConfigBase : BindableBase
    {
        private int _fontSize;
        private int _contentWidth;
        private ImageBrush _background;
        private SolidColorBrush _foreground;
        private FlipEffectEnum _flipEffect;
        private bool _isAutoScrollScreen;
        private int _autoScrollSpeed;
        public int FontSize { get { return _fontSize; } set { SetProperty(ref _fontSize, value, "FontSize"); } }
        public int ContentWidth { get { return _contentWidth; } set { SetProperty(ref _contentWidth, value, "ContentWidth"); } }
        public ImageBrush Background { get { return _background; } set { SetProperty(ref _background, value, "Background"); } }
        /// <summary>
        /// The name passed is Fourground, matching the property rather than the _foreground field,
        /// so bindings and change handlers must use that spelling.
        /// </summary>
        public SolidColorBrush Fourground { get { return _foreground; } set { SetProperty(ref _foreground, value, "Fourground"); } }
        public FlipEffectEnum FlipEffect { get { return _flipEffect; } set { SetProperty(ref _flipEffect, value, "FlipEffect"); } }
        public bool IsAutoScrollScreen { get { return _isAutoScrollScreen; } set { SetProperty(ref _isAutoScrollScreen, value, "IsAutoScrollScreen"); } }
        public int AutoScrollSpeed { get { return _autoScrollSpeed; } set { SetProperty(ref _autoScrollSpeed, value, "AutoScrollSpeed"); } }
    }
}
