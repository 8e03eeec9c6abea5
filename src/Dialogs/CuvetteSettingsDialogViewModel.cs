/*
 * Edits cuvette options (active flag, stirrer speed, 37° heater, pathlength) in a dialog, keeps
 * them in ConfigurationData and sends them to the instrument through IInstrumentConfigClient.
 * InitForCuvette loads the stored values into the bound properties once, and _isCuvetteInited
 * gates every later setter. Only after that do setter changes reach UpdateCuvetteSettings, which
 * writes the configuration and sends new settings. While the heater is on, a background loop asks
 * for settings every five seconds. The replies arrive as IInstrumentConfigEvent messages and
 * update the temperature shown in HeatText. Opening the dialog creates the cancellation source
 * that polling needs; closing it cancels polling, sends settings once more and saves.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Events;
using Prism.Services.Dialogs;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Controls;
using Pegasus.Client.Core.Resources.Localization;
using NanoDropQC.Common.Contracts.InstrumentEngine;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class CuvetteSettingsDialogViewModel : DialogViewModelBase
    {
        private readonly IInstrumentConfigClient _instrumentConfigClient = null;
        protected readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Created in OnDialogOpened and cancelled in OnDialogClosed; PollLatestTemperature reads
        /// it both for its loop test and for its delay.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private ObservableCollection<ComboBoxItem<StirSpeedEnum>> _stirSpeeds;
        private ObservableCollection<ComboBoxItem<PathlengthEnum>> _pathlengths;

        private ComboBoxItem<StirSpeedEnum> _selectedStirSpeed;
        private ComboBoxItem<PathlengthEnum> _selectedPathlength;
        /// <summary>
        /// The settings last built here and sent, or passed in; UpdateCuvetteSettings compares its
        /// heater and stirrer values against the UI to decide whether anything changed.
        /// </summary>
        public CuvetteSettings CurentCuvetteSettings;

        /// <summary>
        /// Stays false while InitForCuvette assigns the bound properties, so those assignments
        /// return early in UpdateCuvetteSettings and send no command.
        /// </summary>
        private bool _isCuvetteInited = false;
        private bool _isCuvetteActive;
        private bool _isHeaterOn;
        private bool _hasCuvette;
        private string _heatText;

        public CuvetteSettingsDialogViewModel(
            CuvetteSettings cuvetteSettings,
            IEventAggregator eventAggregator,
            IInstrumentConfigClient instrumentConfigClient)
        {
            _instrumentConfigClient = instrumentConfigClient;
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<PubSubEvent<IInstrumentConfigEvent>>()
                .Subscribe(HandleGetCuvetteSettings);
            CurentCuvetteSettings = cuvetteSettings;
            InitForCuvette();
            // Only takes effect when InitForCuvette did not run SetHeatText, for example when the
            // instrument has no cuvette option.
            _heatText = _heatText ?? string.Format(Strings.strHeat, "37", '°');
        }

        private void HandleGetCuvetteSettings(IInstrumentConfigEvent message)
        {
            // Retries setup in case it was skipped at construction; once _isCuvetteInited is set
            // the call returns at once.
            if (ConfigurationData.CuvetteOption)
            {
                InitForCuvette();
            }
            // The reading is taken only from GetCuvetteSettings replies, and only while the
            // cuvette is in use. Other config events only refresh the text.
            if (message.Config != null && 
                message.Config.LastAction == Common.Contracts.Instrument.TransferObjects.InstrumentRequestTO.RequestType.GetCuvetteSettings &&
                ConfigurationData.UseCuvette)
            {
                CurentCuvetteSettings.HeaterTempReading = message.Config.HeaterTempReading;
            }

            SetHeatText();
        }

        public ObservableCollection<ComboBoxItem<StirSpeedEnum>> StirSpeeds
        {
            get
            {
                if (_stirSpeeds != null)
                {
                    return _stirSpeeds;
                }

                // Built lazily on first read and kept, so later FirstOrDefault lookups return
                // items from this same collection.
                _stirSpeeds = new ObservableCollection<ComboBoxItem<StirSpeedEnum>>()
                {
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "Off", Value = StirSpeedEnum.Off },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "1", Value = StirSpeedEnum.Speed1 },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "2", Value = StirSpeedEnum.Speed2 },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "3", Value = StirSpeedEnum.Speed3 },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "4", Value = StirSpeedEnum.Speed4 },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "5", Value = StirSpeedEnum.Speed5 },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "6", Value = StirSpeedEnum.Speed6 },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "7", Value = StirSpeedEnum.Speed7 },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "8", Value = StirSpeedEnum.Speed8 },
                    new ComboBoxItem<StirSpeedEnum>() { DisplayName = "9", Value = StirSpeedEnum.Speed9 }
                };
                return _stirSpeeds;
            }
        }

        public ObservableCollection<ComboBoxItem<PathlengthEnum>> Pathlengths
        {
            get
            {
                if (_pathlengths != null)
                {
                    return _pathlengths;
                }

                // Display strings list the four choices 1, 2, 5 and 10.
                _pathlengths = new ObservableCollection<ComboBoxItem<PathlengthEnum>>()
                {
                    new ComboBoxItem<PathlengthEnum>() { DisplayName = "1", Value = PathlengthEnum.One },
                    new ComboBoxItem<PathlengthEnum>() { DisplayName = "2", Value = PathlengthEnum.Two },
                    new ComboBoxItem<PathlengthEnum>() { DisplayName = "5", Value = PathlengthEnum.Five },
                    new ComboBoxItem<PathlengthEnum>() { DisplayName = "10", Value = PathlengthEnum.Ten },
                };
                return _pathlengths;
            }
        }

        public ComboBoxItem<StirSpeedEnum> SelectedStirSpeed
        {
            get => _selectedStirSpeed;
            set
            {
                // Skipping equal values keeps a repeated assignment from sending settings again.
                if (_selectedStirSpeed == value)
                {
                    return;
                }

                SetProperty(ref _selectedStirSpeed, value);
                UpdateCuvetteSettings();
            }
        }

        public ComboBoxItem<PathlengthEnum> SelectedPathlength
        {
            get => _selectedPathlength;
            set
            {
                SetProperty(ref _selectedPathlength, value);
                // Written straight to configuration, without the init gate that the other setters
                // pass through.
                ConfigurationData.PathlengthChoice = SelectedPathlength.Value;
            }
        }

        public bool IsCuvetteActive
        {
            get => _isCuvetteActive;
            set
            {
                // There is no equality check here, but UpdateCuvetteSettings returns without
                // sending when nothing differs from the stored state.
                SetProperty(ref _isCuvetteActive, value);
                UpdateCuvetteSettings();
            }
        }

        public bool IsHeaterOn
        {
            get => _isHeaterOn;
            set
            {
                if (_isHeaterOn == value)
                {
                    return;
                }

                SetProperty(ref _isHeaterOn, value);
                UpdateCuvetteSettings();
            }
        }
        public bool HasCuvette
        {
            get => _hasCuvette;
            set
            {

                SetProperty(ref _hasCuvette, value);
            }
        }

        public string HeatText
        {
            get => _heatText;
            set => SetProperty(ref _heatText, value);
        }

        private void PollLatestTemperature()
        {
            // Each pass requests settings and then waits 5000 ms. The loop stops once the heater
            // is off, which is seen only after the current wait ends, or on cancellation, when
            // Task.Delay ends by throwing.
            Task.Run(async () =>
            {
                while (IsHeaterOn && !_cancellationTokenSource.IsCancellationRequested)
                {
                    _instrumentConfigClient?.StartGetCuvetteSettingsCommand();
                    await Task.Delay(5000, _cancellationTokenSource.Token);
                }
            }, _cancellationTokenSource.Token);
        }

        private void InitForCuvette()
        {
            if (_isCuvetteInited)
            {
                return;
            }

            // With no cuvette option the method returns before setting _isCuvetteInited, so setup
            // can be tried again on a later config event.
            HasCuvette = ConfigurationData.CuvetteOption;
            if (!HasCuvette)
            {
                return;
            }

            CurentCuvetteSettings = new CuvetteSettings()
            {
                HeaterOn = ConfigurationData.HeatTo37,
                HeaterTargetTemp = ConfigurationData.HeatTo37 ? 37 : 0,
                CuvetteActive = ConfigurationData.UseCuvette,
                StirrerSpeed = (int)ConfigurationData.StirSpeed
            };

            // These assignments run through the setters, but UpdateCuvetteSettings returns early
            // because _isCuvetteInited is still false; setting the flag before them would send
            // commands during setup.
            IsCuvetteActive = CurentCuvetteSettings.CuvetteActive;
            IsHeaterOn = CurentCuvetteSettings.HeaterOn;

            // Matches by integer value against the stored stirrer speed; when nothing matches, the
            // selection is null.
            SelectedStirSpeed = StirSpeeds.FirstOrDefault(i => (int)i.Value == CurentCuvetteSettings.StirrerSpeed);
            SelectedPathlength = Pathlengths.FirstOrDefault(i => i.Value == ConfigurationData.PathlengthChoice);
            SetHeatText();
            // Set last so that only later user edits reach UpdateCuvetteSettings.
            _isCuvetteInited = true;
        }

        private void SetHeatText()
        {
            if (CurentCuvetteSettings != null
                && ConfigurationData.UseCuvette
                && ConfigurationData.HeatTo37)
            {
                // The reading is shown with one decimal, so 36.84 is shown as "36.8". The reading
                // appears only when the cuvette is in use and heating to 37 is on.
                HeatText = string.Format(Strings.strHeatOn,
                    "37", '°', CurentCuvetteSettings.HeaterTempReading.ToString("F1"));
            }
            else
            {
                HeatText = string.Format(Strings.strHeat, "37", '°');
            }
        }

        private void Reset()
        {
            _isCuvetteInited = false;
        }

        private void UpdateCuvetteSettings()
        {
            if (!HasCuvette || !_isCuvetteInited)
            {
                return;
            }

            ConfigurationData.PathlengthChoice = SelectedPathlength.Value;

            // Returns when active flag, stirrer speed and heater all match the stored state, so
            // re-selecting the same values sends nothing.
            if (ConfigurationData.UseCuvette == IsCuvetteActive
                && CurentCuvetteSettings.StirrerSpeed == (int)SelectedStirSpeed.Value
                && CurentCuvetteSettings.HeaterOn == IsHeaterOn)
            {
                return;
            }

            ConfigurationData.UseCuvette = GlobalSettings.UseCuvette = IsCuvetteActive;
            if (!ConfigurationData.UseCuvette)
            {
                // Backing fields are written directly so the setters do not re-enter this method,
                // and change notifications are raised by hand. For example, turning the cuvette
                // off at speed 5 with the heater on leaves the stirrer at Off and the heater off.
                _selectedStirSpeed = StirSpeeds.FirstOrDefault(i => i.Value == StirSpeedEnum.Off);
                _isHeaterOn = false;
                RaisePropertyChanged("SelectedStirSpeed");
                RaisePropertyChanged("IsHeaterOn");
            }
            ConfigurationData.StirSpeed = SelectedStirSpeed.Value;
            ConfigurationData.HeatTo37 = IsHeaterOn;

            // The target temperature is 37 when heating is on and 0 when it is off, and the
            // stirrer is sent as Off whenever the cuvette is not in use or nothing is selected.
            CurentCuvetteSettings = new CuvetteSettings()
            {
                ChangeActive = false,
                CuvetteActive = false,
                HeaterOn = IsHeaterOn,
                HeaterTargetTemp = ConfigurationData.HeatTo37 ? 37 : 0,
                StirrerSpeed = ConfigurationData.UseCuvette
                    ? SelectedStirSpeed == null
                        ? (int)StirSpeedEnum.Off
                        : (int)SelectedStirSpeed.Value
                    : (int)StirSpeedEnum.Off
            };
            _instrumentConfigClient?.StartSetCuvetteSettingsCommand(CurentCuvetteSettings);

            // Polling starts only when heating is on, since the temperature reading is only shown
            // in that case.
            if (IsHeaterOn)
            {
                PollLatestTemperature();
            }

            SetHeatText();
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // Must be created before PollLatestTemperature, whose loop and delay use this source.
            _cancellationTokenSource = new CancellationTokenSource();
            if (IsHeaterOn)
            {
                PollLatestTemperature();
            }

            // Sends the current settings each time the dialog opens.
            _instrumentConfigClient?.StartSetCuvetteSettingsCommand(CurentCuvetteSettings);
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();

            // Ends the polling loop before the final settings are sent.
            _cancellationTokenSource.Cancel();
            // Carries the current heater and stirrer state with ChangeActive and CuvetteActive set
            // to false, then the configuration is saved.
            CuvetteSettings cuvetteSettingsNoChange = new CuvetteSettings()
            {
                ChangeActive = false,
                CuvetteActive = false,
                HeaterOn = IsHeaterOn,
                HeaterTargetTemp = ConfigurationData.HeatTo37 ? 37 : 0,
                StirrerSpeed = ConfigurationData.UseCuvette
                    ? SelectedStirSpeed == null
                        ? (int)StirSpeedEnum.Off
                        : (int)SelectedStirSpeed.Value
                    : (int)StirSpeedEnum.Off
            };
            _instrumentConfigClient?.StartSetCuvetteSettingsCommand(cuvetteSettingsNoChange);
            ConfigurationData.SaveToDatabase();
        }

        private void SaveSettings() => ConfigurationData.SaveToDatabase();
    }
}
