/*
 * Shows a heater warm-up dialog: from construction it asks the instrument for its cuvette settings
 * every 5 seconds, shows each heater reading with a degree sign, and closes the dialog with "true"
 * once the reading reaches 37. Replies arrive as IInstrumentConfigEvent messages; only those
 * answering GetCuvetteSettings are used. For example 36.5 just updates the text and polling
 * continues, while 37.2 closes the dialog and ends the polling loop at its next check.
 */
namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    using CommonServiceLocator;
    using Pegasus.Client.Core.Messaging;
    using Pegasus.Common.Contracts.Instrument.TransferObjects;
    using Prism.Events;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using NanoDropQC.Common.Contracts.InstrumentEngine;

    public class HeaterStatusDialogViewModel : CustomDialogViewModelBase
    {
        private readonly IInstrumentConfigClient _instrumentConfigClient;
        private const double TargetTemperature = 37;
        private CancellationTokenSource _cancellationTokenSource;
        private double _currentTemperature;

        public string CurrentTemp
        {
            get => _currentTemp;
            set => SetProperty(ref _currentTemp, value);
        }

        public string TargetTemp
        {
            get => _targetTemp;
            set => SetProperty(ref _targetTemp, value);
        }

        /// <summary>
        /// Parameterless form resolves both dependencies from the service locator.
        /// </summary>
        public HeaterStatusDialogViewModel() : this(ServiceLocator.Current.GetInstance<IInstrumentConfigClient>(),
            ServiceLocator.Current.GetInstance<IEventAggregator>())
        {
        }

        public HeaterStatusDialogViewModel(IInstrumentConfigClient instrumentConfigClient,
            IEventAggregator eventAggregator)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            TargetTemp = $"{TargetTemperature}{(char)176}C";
            _instrumentConfigClient = instrumentConfigClient;

            // Subscribing before polling starts lets the first reply reach the handler.
            eventAggregator.GetEvent<PubSubEvent<IInstrumentConfigEvent>>().Subscribe(HandleGetCuvetteSettings);

            StartPollingCurrentTemp();
        }

        private void HandleGetCuvetteSettings(IInstrumentConfigEvent message)
        {
            if (message.Config != null && message.Config.LastAction == InstrumentRequestTO.RequestType.GetCuvetteSettings)
            {
                _currentTemperature = message.Config.HeaterTempReading;

                // The reading is copied to a local so the UI-thread update shows this reply's
                // value.
                var temp = _currentTemperature;
                Application.Current.Dispatcher?.Invoke(() => CurrentTemp = $"{temp}{(char)176}C");

                if (_currentTemperature >= TargetTemperature)
                {
                    CloseDialog("true");
                }
            }
        }

        private void StartPollingCurrentTemp()
        {

            Task.Run(async () =>
            {
                // Stops when the CancellationTokenSource member is cancelled or once the stored
                // reading rises above the target; the delay also throws on cancellation, which
                // ends the task.
                while (!CancellationTokenSource.IsCancellationRequested &&
                       _currentTemperature <= TargetTemperature)
                {
                    _instrumentConfigClient.StartGetCuvetteSettingsCommand();
                    await Task.Delay(5000, CancellationTokenSource.Token);
                }
            }, CancellationTokenSource.Token);
        }

        public override string PopupLayerName => nameof(HeaterStatusDialog);

        private string _currentTemp;
        private string _targetTemp;
    }
}
