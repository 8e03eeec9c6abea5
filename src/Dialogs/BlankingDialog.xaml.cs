/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	/// <summary>
	/// BlankingDialog.xaml 的交互逻辑
	/// </summary>
	public partial class BlankingDialog : UserControl
	{
		public BlankingDialog()
		{
			InitializeComponent();
		}
	}
}
