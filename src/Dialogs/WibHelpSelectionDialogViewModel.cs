/*
 * View model for a dialog that lists help entries. On opening it takes a list of WibHelpLevel
 * items and replaces each HelpTitle that names a localized string with that string. Choosing an
 * entry runs ShowWibHelpCommand with a local path, which is turned into a file URL and opened in
 * the help web dialog. Failures are only logged.
 */
using System;
using System.Collections.ObjectModel;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Utilities;
using Prism;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using Microsoft.Extensions.Logging;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
	public class WibHelpSelectionDialogViewModel : DialogViewModelBase
	{
		#region Variable
		private ILogger _logger { get; set; }
		private IDialogService _dialogService;
		private ObservableCollection<WibHelpLevel> _wibHelpLevels;
		private DelegateCommand<string> _showWibHelpCommand;
		private WibHelpLevel _selectedHelp;
		#endregion

		#region Property
		public ObservableCollection<WibHelpLevel> WibHelpLevels
		{
			get => _wibHelpLevels; 
			set => SetProperty(ref _wibHelpLevels, value);
		}

		public DelegateCommand<string> ShowWibHelpCommand
		{
			get => _showWibHelpCommand;
			set => SetProperty(ref _showWibHelpCommand, value);
		}

		public WibHelpLevel SelectedHelp
		{
			get => _selectedHelp; set => SetProperty(ref _selectedHelp, value);
		}
		#endregion

		#region Construct

		public WibHelpSelectionDialogViewModel(IDialogService dialogService)
		{
			_dialogService = dialogService;
			ShowWibHelpCommand = new DelegateCommand<string>(ShowWibHelpInBrowser);
      _logger = CommonLogger.GetCurrent<WibHelpSelectionDialogViewModel>();
		}
		#endregion

		#region Commad
		private void ShowWibHelpInBrowser(string url)
		{
			try
			{
				url = @"file://127.0.0.1/" + url.Substring(0, 1) + @"$" + url.Substring(2);
				url = url.Replace("\\", "/");
				_dialogService.ShowWibHelpWebDialog(new DialogParameters
				{
					{"HelpUrl", url},
					{"Title", Strings.WibHelpTitle},
					{"From", @"Alert"},
				});
			}
			catch (Exception e)
			{  
        _logger.LogError(e.Message);
			}
		}
    #endregion

    public override void OnDialogOpened(IDialogParameters parameters)
    {
      base.OnDialogOpened(parameters);
      // Without this key, WibHelpLevels stays as it was, which is null on first open.
      if (!parameters.ContainsKey("WibHelpLevels"))
      {
        return;
      }
      WibHelpLevels = new ObservableCollection<WibHelpLevel>(parameters.GetValue<System.Collections.Generic.List<WibHelpLevel>>("WibHelpLevels"));

      //change url title if it is defined in the localization resource.
      foreach (var wibHelpLevel in WibHelpLevels)
      {
        // GetString returns null for an unknown key, so titles with no resource entry keep their
        // text.
        string value = Strings.ResourceManager.GetString(wibHelpLevel.HelpTitle);
        if (!string.IsNullOrEmpty(value))
        {
          wibHelpLevel.HelpTitle = value;
        }
      }
    }
	}
}
