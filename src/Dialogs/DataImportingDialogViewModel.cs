/*
 * View model for the progress dialog of a data import. Code outside this class sets Total,
 * Completed and IsFinished, and each raises a change notice only when its value differs.
 * SetMessage fills the base Message, and FolderPath names the folder that the open-folder command
 * acts on. If that folder no longer exists, the command shows an error notification and closes the
 * dialog with "false".
 */
using System.Windows;
using Client.Utilities;
using Pegasus.Common.Utilities;
using DataStorage.SharedObjects;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Messaging.UiRequests;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.IO;
using Microsoft.Extensions.Logging;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
  public class DataImportingDialogViewModel : CustomDialogViewModelBase
  {
    private DelegateCommand _cancelImportCommand;
    private string _folderPath;
    private IDialogService _dialogService;
    private int _total;
    private int _completed;
    private bool isFinished = false;
    private bool _showImportLog;

    public override string PopupLayerName => "DataImportingDialog";

    /// <summary>
    /// The getter builds a new command each time it is read, so each binding gets its own instance.
    /// </summary>
    public DelegateCommand OpenFolderCommand => new DelegateCommand(ExecuteOpenFolder);

    public DelegateCommand CancelImportCommand
    {
      get => _cancelImportCommand; 
      set => SetProperty(ref _cancelImportCommand, value);
    }

    public string FolderPath
    {
      get => _folderPath;
      set => SetProperty(ref _folderPath, value);
    }

    public DataImportingDialogViewModel(IDialogService dialogService)
    {
      Title = Strings.ImportingTitleStr;
      _dialogService = dialogService;
      ShowImportLog = false;
    }

    public int Total
    {
      get => _total;
      set
      {
        if (_total != value)
        {
          _total = value;
          RaisePropertyChanged(nameof(Total));
        }
      }
    }

    public int Completed
    {
      get => _completed;
      set
      {
        if (_completed != value)
        {
          _completed = value;
          RaisePropertyChanged(nameof(Completed));
        }
      }
    }

    public bool IsFinished
    {
      get => isFinished;
      set
      {
        if (isFinished != value)
        {
          isFinished = value;
          RaisePropertyChanged(nameof(IsFinished));
        }
      }
    }

    public bool ShowImportLog
    {
      get => _showImportLog; 
      set => SetProperty(ref _showImportLog, value);
    }

    public void SetMessage(string message)
    {
      Message = message;
    }

    private void ExecuteOpenFolder()
    {
			// Existence is checked at click time, so a folder removed after the import goes to the
			// else branch.
			if (Directory.Exists(FolderPath))
			{
        System.Diagnostics.Process.Start(FolderPath);
			}
      else
      {
        // Dispatcher.Invoke is synchronous, so the notification request runs on the UI thread and
        // finishes before CloseDialog is called. With no dispatcher the notification is skipped,
        // but the dialog still closes.
        Application.Current.Dispatcher?.Invoke(() =>
        {
          _dialogService.ShowNotification(Strings.Error, Strings.FolderHasBeenDeleted, null);
        });

        CloseDialog("false");
      }
    }
  }
}
