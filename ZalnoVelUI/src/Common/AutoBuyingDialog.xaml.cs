/*
 * Code-behind for a dialog window whose content is defined entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalnoVel.UI.Common
{
	/// <summary>
	/// AutoBuyingDialog.xaml 的交互逻辑
	/// </summary>
	public partial class AutoBuyingDialog : AnimationWindow
	{
		public AutoBuyingDialog()
		{
			// Builds the XAML-defined elements; named controls stay null until this runs.
			this.InitializeComponent();
		}
	}
}
