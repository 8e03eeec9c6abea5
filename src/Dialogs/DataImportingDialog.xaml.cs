/*
 * Code-behind for the importing dialog's user control; it only loads the layout defined in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
  /// <summary>
  /// DataImportingDialog.xaml 的交互逻辑
  /// </summary>
  public partial class DataImportingDialog : UserControl
  {
    public DataImportingDialog()
    {
      InitializeComponent();
    }
  }
}
