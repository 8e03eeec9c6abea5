/*
 * Backs the import confirmation dialog: its title comes from the localized strings, and
 * OnDialogOpened shows the message passed in the "Msg" parameter.
 */
using Pegasus.Client.Core.Resources.Localization;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class ImportConfirmationViewModel : DialogViewModelBase
    {
        private string _linkText;
        private string msg;
        private IDialogService _dialogService;

        public string LinkText
        {
            get => _linkText;
            set => SetProperty(ref _linkText, value);
        }

        public string Msg
        {
            get => msg;
            set => SetProperty(ref msg, value);
        }

        public ImportConfirmationViewModel(IDialogService dialogService)
        {
            Title = Strings.ImportConfirmation;
            this._dialogService = dialogService;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            // Assigning through Msg rather than the field raises the change notification the view
            // depends on.
            parameters.TryGetValue<string>("Msg", out string message);
            Msg = message;
        }
    }
}
