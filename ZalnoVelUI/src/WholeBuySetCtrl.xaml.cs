/*
 * WPF user control whose code only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalnoVel.UI
{
    /// <summary>
    /// WholeBuySetCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class WholeBuySetCtrl : UserControl
    {
        public WholeBuySetCtrl()
        {
            // Without this call the XAML content never appears.
            InitializeComponent();
        }
    }
}
