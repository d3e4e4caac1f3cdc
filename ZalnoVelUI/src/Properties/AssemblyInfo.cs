using System.Windows;

// Default styles of the custom controls (BookItem, NumericTextBox, CircularProgressBar,
// ReadSettingSlider) come from Themes/Generic.xaml in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
