/*
 * Drives the help WebBrowser that the view attaches. On open it navigates to the HelpUrl
 * parameter, sets the title and the title icon, and offers back, forward and home commands. Back
 * and forward are enabled according to the browser's own history, and the view refreshes them
 * after each navigation.
 */
using Pegasus.Client.Core.Resources;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class WibHelpWebDialogViewModel : DialogViewModelBase
    {
        private string _titleImageSource;
        private DelegateCommand _previousPageCommand;
        private DelegateCommand _nextPageCommand;
        private DelegateCommand _homePageCommand;
        /// <summary>
        /// Set by the view's constructor; every navigation in this class goes through it.
        /// </summary>
        public WebBrowser WibHelpWebBrowser { get; set; }
        /// <summary>
        /// Kept so that the home command can return to the starting page.
        /// </summary>
        public string HelpUrl { get; set; }
        public string TitleImageSource
        {
            get => _titleImageSource;
            set { SetProperty(ref _titleImageSource, value); }
        }

        #region DelegateCommand

        public DelegateCommand PreviousPageCommand { get => _previousPageCommand; set => SetProperty(ref _previousPageCommand, value); }
        public DelegateCommand NextPageCommand
        {
            get => _nextPageCommand;
            set => SetProperty(ref _nextPageCommand, value);
        }
        public DelegateCommand HomePageCommand
        {
            get => _homePageCommand;
            set => SetProperty(ref _homePageCommand, value);
        }
        #endregion


        public WibHelpWebDialogViewModel()
        {
            PreviousPageCommand = new DelegateCommand(ExecutePreviousPageCommand, CanExecutePreviousPageCommand);
            NextPageCommand = new DelegateCommand(ExecuteNextPageCommand, CanNextPageCommand);
            HomePageCommand = new DelegateCommand(GoHome);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            if (parameters.TryGetValue("HelpUrl", out string url))
            {
                HelpUrl = url;
            }
            if (parameters.ContainsKey("Title"))
            {
                Title = parameters.GetValue<string>("Title");
            }

            // new Uri throws if HelpUrl is null or not a valid absolute URI, so callers must pass
            // "HelpUrl".
            WibHelpWebBrowser.Source = new Uri(HelpUrl);

            // The "From" parameter picks the title icon: "Help" and "Alert" each map to an image
            // key, and any other value leaves TitleImageSource unchanged.
            if (parameters.ContainsKey("From"))
            {
                var from = parameters.GetValue<string>("From");
                if (from == "Help")
                {
                    TitleImageSource = ApplicationResources.GetImageUriByKey("HelpImageSource");
                }
                else if (from == "Alert")
                {
                    TitleImageSource = ApplicationResources.GetImageUriByKey("Info2XImageSource");
                }
                else
                {
                    return;
                }
                   
            }
           
        }

        private void GoHome()
        {
            WibHelpWebBrowser.Source = new Uri(HelpUrl);
        }

        #region NextPage

        private bool CanNextPageCommand()
        {
            // Returns false while no browser is attached, so the command can be queried before the
            // view sets it.
            return WibHelpWebBrowser != null && WibHelpWebBrowser.CanGoForward;
        }

        private void ExecuteNextPageCommand()
        {
            WibHelpWebBrowser.GoForward();
        }
        #endregion

        #region PreviewPage

        private bool CanExecutePreviousPageCommand()
        {
            // Uses the same null check as forward, and is true only when the browser has history
            // to go back to.
            return WibHelpWebBrowser != null && WibHelpWebBrowser.CanGoBack;
        }

        private void ExecutePreviousPageCommand()
        {
            WibHelpWebBrowser.GoBack();
        }
        #endregion
    }
}
