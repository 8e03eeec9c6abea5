/*
 * Base view model for page headers: it sets the connection icon from the current connection state
 * at construction and then from system-health events, and offers commands to navigate back, exit
 * the application and open the About dialog. Services are held in protected fields so derived
 * headers share them. The icon shows the connected image only when the health signal and the
 * service check both pass; otherwise it shows the disconnected image it starts with.
 */
using NanoDropOne.Clients.Core.Interfaces.Security;
using Pegasus.Client.Core.CommonUI.About;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Infrastructure.Services;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources;
using Pegasus.Common.Contracts.MeasureEngine;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Diagnostics;
using System.Windows;

namespace Pegasus.Client.Core.CommonUI.Header
{
    public class HeaderViewModel : BindableBase
    {
        protected readonly IFileDialogService _dialogService;
        protected readonly IDispatcherService _dispatcherService;
        protected readonly IRegionManager _regionManager;
        protected readonly ISecurityService _securityService;
        protected readonly IEventAggregator _eventAggregator;
        protected const string PATH_DELIMINATOR = "/";
        protected readonly DelegateCommand ConfigureDatabaseCommand;
        protected readonly IInstrumentConfigClient _instrumentConfigClient;
        private string _errorMsg = string.Empty;
        /// <summary>
        /// Starts on the disconnected image; the constructor replaces it from the current
        /// connection state.
        /// </summary>
        private string _instrumentStatusImageSource = ApplicationResources.GetImageUriByKey("DisconnectedSource");

        public HeaderViewModel(IRegionManager regionManager,
                               ISecurityService securityService,
                               IEventAggregator eventAggregator,
                               IFileDialogService dialogService,
                               IDispatcherService dispatcherService,
                               IInstrumentConfigClient instrumentConfigClient)
        {
            _regionManager = regionManager;
            _dialogService = dialogService;
            _dispatcherService = dispatcherService;
            _securityService = securityService;
            _eventAggregator = eventAggregator;
            _instrumentConfigClient = instrumentConfigClient;

            _eventAggregator.GetEvent<PubSubEvent<ISystemHealthyStateChanged>>()
                            .Subscribe(OnHandleSystemStateUpdated);

            GoBackCommand = new DelegateCommand<string>(GoBack);
            OpenAboutCommand = new DelegateCommand(OpenAbout);
            ExitCommand = new DelegateCommand(Exit);
            DelegateCommand nullCommand = new DelegateCommand(NullCommand, () => false);
            // Sets the icon before any event arrives, so a header created while everything is up
            // does not start out showing disconnected.
            UpdateSystemStateIcon(ConnectionState.Current);
        }

        public string ErrorMsg
        {
            get { return _errorMsg; }
            set
            {
                _errorMsg = value;
                RaisePropertyChanged("ErrorMsg");
            }
        }

        private void UpdateSystemStateIcon(ConnectionState currentState)
        {
            // At construction all three must hold: instrument connected, measure server connected
            // and all services healthy; any one false selects the disconnected image.
            var systemStatus = currentState.IsInstrumentConnected && currentState.IsMeasureServerConnected && 
                               TroubleShootHelper.AllServicesStatusIsHealthy();
            InstrumentStatusImageSource = systemStatus ? ApplicationResources.GetImageUriByKey("ConnectedSource") : ApplicationResources.GetImageUriByKey("DisconnectedSource");
        }

        private void OnHandleSystemStateUpdated(ISystemHealthyStateChanged stateChanged)
        {
            // Event updates rely on the message's single IsHealthy flag instead of the instrument
            // and server flags, but still re-check the services.
            var systemStatus = stateChanged.IsHealthy && TroubleShootHelper.AllServicesStatusIsHealthy();
            InstrumentStatusImageSource = systemStatus ? ApplicationResources.GetImageUriByKey("ConnectedSource") : ApplicationResources.GetImageUriByKey("DisconnectedSource");
        }

        public string InstrumentStatusImageSource
        {
            get { return _instrumentStatusImageSource; }
            set
            {
                SetProperty(ref _instrumentStatusImageSource, value);
            }
        }
        private void NullCommand()
        {
        }

        public DelegateCommand<string> GoBackCommand { get; set; }

        private void GoBack(string parameter)
        {
            // The command parameter is the view name requested in the main content region.
            _regionManager.RequestNavigate("ContentRegion", parameter, (nr) => { var exception = nr.Error; var result = nr.Result; });
        }

        public DelegateCommand DiagnosticsCommand { get; }

        private void OpenDiagnostics()
        {
        }

        public DelegateCommand ExitCommand { get; }

        private void Exit()
        {
            // Closing the main window goes through its normal close path; without a main window
            // the command does nothing.
            if (Application.Current.MainWindow != null)
                Application.Current.MainWindow.Close();
        }

        public DelegateCommand OpenAboutCommand { get; }

        private void OpenAbout()
        {
            // A fresh About view model is built on each open, so the dialog reads current
            // configuration and starts its own registry lookup; its command then shows the dialog
            // modally.
            var viewModel = new AboutViewModel(_eventAggregator, _instrumentConfigClient, _regionManager);
            viewModel.ViewAboutCommand.Execute();
        }

        private DelegateCommand<string> BrowseToCommand { get; set; }

        private static void BrowseTo(string url)
        {
            Process.Start(url);
        }

        private static readonly object SyncLock = new object();
    }
}
