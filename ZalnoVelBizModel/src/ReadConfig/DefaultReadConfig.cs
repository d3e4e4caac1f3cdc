/*
 * Gives reader settings their starting values: font size 13, auto scroll off at speed 0, black
 * text; the other settings keep their defaults.
 */
using System.Windows.Media;
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.ReadConfig
{
    public class DefaultReadConfig : ReadConfigBase
    {
        public DefaultReadConfig()
        {
            FontSize = 13;
            AutoScrollSpeed = 0;
            IsAutoScrollScreen = false;
            Fourground = new SolidColorBrush(Colors.Black);
        }
    }
}
