/*
 * Drives the export confirmation dialog. OnDialogOpened stores the "FolderPath" parameter, and
 * OpenFolderCommand opens that folder through the shell if it still exists, or otherwise shows an
 * error notification and closes the dialog with "false".
 */
using Pegasus.Client.Core.Resources.Localization;
using Prism.Services.Dialogs;
using Prism.Commands;
using System.Windows;
using Prism.Mvvm;
using System.IO;
using System.Diagnostics;
using Pegasus.Client.Core.Infrastructure.MessageBoxService;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class ExportConfirmationViewModel : DialogViewModelBase
    {
        private string _linkText;
        private string _folderPath;

        /// <summary>
        /// Expression-bodied, so every read of the property creates a new command instance.
        /// </summary>
        public DelegateCommand OpenFolderCommand => new DelegateCommand(ExecuteOpenFolder);

        public string LinkText
        {
            get => _linkText;
            set => SetProperty(ref _linkText, value);
        }

        public string FolderPath
        {
            get => _folderPath;
            set => SetProperty(ref _folderPath, value);
        }
        private IDialogService _dialogService;

        public ExportConfirmationViewModel(IDialogService dialogService)
        {
            Title = Strings.strExportConfirmation;
            this._dialogService = dialogService;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            parameters.TryGetValue<string>("FolderPath", out string folderPath);
            FolderPath = folderPath;
        }

        private void ExecuteOpenFolder()
        {
            if (Directory.Exists(FolderPath))
            {
                // Process.Start with a directory path hands it to the shell, which opens the
                // folder.
                Process.Start(FolderPath);
            }
            else
            {

                // Null-conditional: with no dispatcher no notification is shown, but the dialog
                // still closes.
                Application.Current.Dispatcher?.Invoke(() =>
                {
                    _dialogService.ShowNotification(Strings.Error, Strings.FolderHasBeenDeleted);
                });
                CloseDialog("false");
            }
        }
    }
}
