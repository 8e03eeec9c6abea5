/*
 * Code-behind for the signature overview dialog; it only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
  /// <summary>
  /// SignatureOverviewDialog.xaml 的交互逻辑
  /// </summary>
  public partial class SignatureOverviewDialog : UserControl
  {
    public SignatureOverviewDialog()
    {
      this.InitializeComponent();
    }
  }
}
