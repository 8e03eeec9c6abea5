/*
 * View for the help browser dialog. It makes the dialog window taken from the service locator
 * owned by the main window and centered on it. It then hands its WebBrowser to the view model so
 * the navigation commands can drive it.
 */
using CommonServiceLocator;
using Pegasus.Client.Core.Infrastructure;
using Prism.Services.Dialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Interaction logic for WibHelpWebDialog.xaml
    /// </summary>
    public partial class WibHelpWebDialog : UserControl
    {
        public WibHelpWebDialogViewModel ViewModel { get; set; }
        public WibHelpWebDialog()
        {
            InitializeComponent();
            var window = ServiceLocator.Current.GetInstance<IDialogWindow>() as Window;
            if (window != null)
            {
                window.Owner = GlobalSettings.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // This depends on DataContext already holding a WibHelpWebDialogViewModel after
            // InitializeComponent; the direct cast throws otherwise. The browser must be attached
            // here, before OnDialogOpened navigates.
            ViewModel = (WibHelpWebDialogViewModel)DataContext;
            ViewModel.WibHelpWebBrowser = WibHelpBrowser;
        }

        private void WibHelpBrowser_OnNavigated(object sender, NavigationEventArgs e)
        {
            // Back and forward availability change after each navigation, so the command states are refreshed.
            ViewModel.PreviousPageCommand.RaiseCanExecuteChanged();
            ViewModel.NextPageCommand.RaiseCanExecuteChanged();
        }
    }
}
