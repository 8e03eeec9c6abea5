/*
 * Backs a confirmation dialog for loading a data viewer database; it reuses the import
 * confirmation title and, like the import dialog, shows the text passed as the "Msg" parameter.
 */
using Pegasus.Client.Core.Resources.Localization;
using Prism.Services.Dialogs;
using Prism.Commands;
using Prism.Mvvm;
using Pegasus.Client.Core.Infrastructure.MessageBoxService;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class LoadDataViewerDatabaseConfirmationViewModel : DialogViewModelBase
    {
        private string _linkText;
        private string msg;
        public string LinkText
        {
            get => _linkText;
            set => SetProperty(ref _linkText, value);
        }
        private IDialogService _dialogService;

        public string Msg
        {
            get => msg;
            set => SetProperty(ref msg, value);
        }

        public LoadDataViewerDatabaseConfirmationViewModel(IDialogService dialogService)
        {
            Title = Strings.ImportConfirmation;
            this._dialogService = dialogService;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            // This local msg shadows the field of the same name; the value reaches the field
            // through the Msg property, which raises change notification.
            parameters.TryGetValue<string>("Msg", out string msg);
            Msg = msg;
        }
    }
}
