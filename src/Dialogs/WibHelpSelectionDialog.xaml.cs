/*
 * Code-behind for the help selection dialog. After loading its XAML it asks the service locator
 * for an IDialogWindow; if that is a Window, it makes the main window its owner and centers it
 * there.
 */
using CommonServiceLocator;
using Pegasus.Client.Core.Infrastructure;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System.Windows;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
  /// <summary>
  /// WibHelpSelectionDialog.xaml 的交互逻辑
  /// </summary>
  public partial class WibHelpSelectionDialog
  {
    public WibHelpSelectionDialog()
    {
      InitializeComponent();

      if (ServiceLocator.Current.GetInstance<IDialogWindow>() is Window window)
      {
        window.Owner = GlobalSettings.MainWindow;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }
    }
  }
}
