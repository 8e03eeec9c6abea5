/*
 * Holds the state behind a measurement header: the connection icon, the step commands, sample
 * auto-naming, the auto blank and auto measure toggles, the pedestal or cuvette location,
 * pass/fail messages and an old-blank warning. The constructor subscribes to system health events
 * to swap the connection icon. It also starts a background loop that ticks about once a second and
 * counts only while BlankCheck is true. ResetTimer starts that count, and Reset returns the flags
 * to a fresh-experiment state. Several setters write other properties in turn, so the order of
 * writes in Reset and in the auto toggles matters.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Pegasus.Client.Core.CommonUI.About;
using Pegasus.Client.Core.Controls.PedestalView;
using Pegasus.Client.Core.Controls.StepPanel;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Messaging.ServersMonitoring;
using Pegasus.Client.Core.Resources;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Contracts.DataEngine.SampleSummary;
using Pegasus.Common.Contracts.MeasureEngine;
using Pegasus.Common.Contracts.Processors;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Pegasus.Client.Core.Controls.BlankView;
using Pegasus.Client.Core.Controls.CuvetteView;
using Pegasus.Client.Core.Controls.ProcessViews;
using Prism.Regions;
using Pegasus.Client.Core.Controls.ProcessViews.Process;
using Pegasus.Common.Contracts.BaseDefinitions;
using Pegasus.Client.Core.Security;
using Client.Utilities.Operators;
using ClientSecurity;
using CommonServiceLocator;
using Universal.DataVectorInterfaces;
using Pegasus.Client.Core.Controls.Filter;
using Security;
using Pegasus.Client.Core.Controls.Instrument;

namespace Pegasus.Client.Core.CommonUI.Header
{    
    /// <summary>
    /// Derives from Prism BindableBase, so setters using SetProperty raise PropertyChanged only
    /// when the value changes. Setters that call RaisePropertyChanged directly notify on every
    /// write.
    /// </summary>
    public class MeasureHeaderViewModel : BindableBase
    {
        #region Constructor
        /// <summary>
        /// The icon URIs are loaded before anything can read InstrumentStatusImageSource. The first
        /// icon comes from ConnectionState.Current, so the header is correct before any health
        /// event arrives. UpdateTimer starts here, but it counts nothing until BlankCheck turns
        /// true.
        /// </summary>
        public MeasureHeaderViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _instrumentConnectedIcon = ApplicationResources.GetImageUriByKey("ConnectedSource");
            _instrumentDisconnectedIcon = ApplicationResources.GetImageUriByKey("DisconnectedSource");

            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            // Each published health change reruns the icon choice in OnHandleSystemStateUpdated.
            _eventAggregator.GetEvent<PubSubEvent<ISystemHealthyStateChanged>>().Subscribe(OnHandleSystemStateUpdated);

            OpenAboutCommand = new DelegateCommand(OpenAbout);
            SetLocationCommand = new DelegateCommand<string>(SetLocation);
            ToggleOverlayCommand = new DelegateCommand(ToggleOverlay);
            ToggleCloseWarningCommand = new DelegateCommand(ToggleCloseWarning);
            // Its token is checked by the UpdateTimer loop and passed to both Task.Run and
            // Task.Delay, so cancelling it ends that loop.
            _cancellationTokenSource = new CancellationTokenSource();
            
            IsExperimentNameReadonly = false;
            _popCounter = 0;
            _timerCounter = 0;
            ShowWarning = false;
            BlankCheck = false;
            IsOldBlank = false;
            // Export and print start enabled here even though their backing fields default to
            // false.
            IsExportEnabled = true;
            IsPrintEnabled = true;
            UpdateTimer();
            UpdateSystemStateIcon(ConnectionState.Current);

        }
        #endregion

        #region Properties

        public DelegateCommand OpenAboutCommand { get; }

        /// <summary>
        /// Builds a new AboutViewModel on each call and shows it by executing its ViewAboutCommand.
        /// The instance is not kept afterwards.
        /// </summary>
        private void OpenAbout()
        {
            AboutViewModel about = new AboutViewModel(_eventAggregator, null, _regionManager);
            about.ViewAboutCommand.Execute();
        }

        readonly string _instrumentConnectedIcon ;
        readonly string _instrumentDisconnectedIcon;
        bool _isHistoryMode = false;
        private readonly IEventAggregator _eventAggregator;
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Counts one-second ticks since ResetTimer and keeps growing past 1800, so the
        /// first-warning test at exactly 1800 fires once per reset.
        /// </summary>
        private int _timerCounter;
        /// <summary>
        /// Counts ticks since the warning was last dismissed, capped at 1800. ToggleCloseWarning
        /// zeroes it to schedule the next reminder.
        /// </summary>
        private int _popCounter;
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// The connected icon needs all three checks to pass: instrument connected, measure server
        /// connected, and every service healthy according to TroubleShootHelper. If any one fails,
        /// the disconnected icon is shown.
        /// </summary>
        private void UpdateSystemStateIcon(ConnectionState currentState)
        {
            if (currentState.IsInstrumentConnected && 
                currentState.IsMeasureServerConnected &&
                TroubleShootHelper.AllServicesStatusIsHealthy()) 
            {
                InstrumentStatusImageSource = _instrumentConnectedIcon;
            }
            else
            {
                InstrumentStatusImageSource = _instrumentDisconnectedIcon;
            }
        }

        /// <summary>
        /// Makes the same icon choice as UpdateSystemStateIcon, but takes the event's IsHealthy
        /// flag in place of the separate instrument and server checks. An unhealthy service still
        /// forces the disconnected icon even when the event reports healthy.
        /// </summary>
        private void OnHandleSystemStateUpdated(ISystemHealthyStateChanged stateChanged)
        {
            if (stateChanged.IsHealthy && TroubleShootHelper.AllServicesStatusIsHealthy()) 
            {
                InstrumentStatusImageSource = _instrumentConnectedIcon;
            }
            else 
            {
                InstrumentStatusImageSource = _instrumentDisconnectedIcon;
            }
        }

        private string _instrumentStatusImageSource;

        public string InstrumentStatusImageSource
        {
            // Falls back to the disconnected icon while nothing, or an empty string, has been
            // stored.
            get => string.IsNullOrEmpty(_instrumentStatusImageSource)? _instrumentDisconnectedIcon: _instrumentStatusImageSource;
            set => SetProperty(ref _instrumentStatusImageSource, value);

        }

        /// <summary>
        /// Runs as a thread-pool task that is never awaited, so the properties below are set from a
        /// background thread. Each pass waits about one second, so 1800 ticks is roughly 30
        /// minutes.
        /// </summary>
        private void UpdateTimer()
        {
            Task.Run(async () =>
            {

                while (!_cancellationTokenSource.IsCancellationRequested)
                {
                    // With BlankCheck false, the loop still wakes each second but leaves the
                    // counters alone. This is how Reset pauses counting without ending the task.
                    if (BlankCheck)
                    {
                        _timerCounter++;
                        if (_popCounter < 1800)
                        {
                            _popCounter++;
                        }

                        // Trace after ResetTimer: both counters reach 1800 on the same tick, so
                        // IsOldBlank and ShowWarning turn on together.
                        if (_timerCounter == 1800) 
                        {
                            IsOldBlank = true;
                            ShowWarning = true;
                        }

                        // Repeat reminder: if the user dismisses the warning at tick 2000,
                        // _popCounter restarts from 0 and is back at 1800 by tick 3800. That
                        // reopens the warning while IsOldBlank stays true.
                        if (IsOldBlank && !ShowWarning && _popCounter == 1800)
                        {
                            ShowWarning = true;
                        }
                    }


                    // Once the token is cancelled, Task.Delay throws TaskCanceledException, which
                    // ends the task as cancelled rather than through the loop condition.
                    await Task.Delay(1000, _cancellationTokenSource.Token);
                }

            }, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// None of these step commands is created in this class, so each stays null until assigned.
        /// Each setter raises PropertyChanged so bound buttons pick up the new command.
        /// </summary>
        private DelegateCommand _loadCommand;
        public DelegateCommand LoadCommand
        {
            get => _loadCommand;
            set => SetProperty(ref _loadCommand, value);
        }
        private DelegateCommand _setupCommand;
        public DelegateCommand SetupCommand
        {
            get => _setupCommand;
            set => SetProperty(ref _setupCommand, value);
        }
        private DelegateCommand _blankCommand;
        public DelegateCommand BlankCommand
        {
            get => _blankCommand;
            set => SetProperty(ref _blankCommand, value);
        }
        private DelegateCommand _measureCommand;
        public DelegateCommand MeasureCommand
        {
            get => _measureCommand;
            set => SetProperty(ref _measureCommand, value);
        }
        private DelegateCommand _backCommand;
        public DelegateCommand BackCommand
        {
            get => _backCommand;
            set => SetProperty(ref _backCommand, value);
        }
        private DelegateCommand _endCommand;
        public DelegateCommand EndCommand
        {
            get => _endCommand;
            set => SetProperty(ref _endCommand, value);
        }
        private DelegateCommand _exportCommand;
        public DelegateCommand ExportCommand
        {
            get => _exportCommand;
            set => SetProperty(ref _exportCommand, value);
        }
        private DelegateCommand _manageTagsCommand;
        public DelegateCommand ManageTagsCommand
        {
            get => _manageTagsCommand;
            set => SetProperty(ref _manageTagsCommand, value);
        }
        private DelegateCommand _signCommand;
        public DelegateCommand SignCommand
        {
            get => _signCommand;
            set => SetProperty(ref _signCommand, value);
        }
        private DelegateCommand _verifyCommand;
        public DelegateCommand VerifyCommand
        {
            get => _verifyCommand;
            set => SetProperty(ref _verifyCommand, value);
        }
        private DelegateCommand _printCommand;
        public DelegateCommand PrintCommand
        {
            get => _printCommand;
            set => SetProperty(ref _printCommand, value);
        }
        /// <summary>
        /// These are plain auto-properties, so assigning them raises no PropertyChanged.
        /// OpenCuvetteSettingsCommand and UpdateExperimentNameCommand are not assigned anywhere in
        /// this class.
        /// </summary>
        public DelegateCommand<string> SetLocationCommand
        {
            get; set;
        }
        public DelegateCommand OpenCuvetteSettingsCommand
        {
            get; set;
        }
        
        public DelegateCommand ToggleOverlayCommand
        {
            get; set;
        }
        
        public DelegateCommand ToggleCloseWarningCommand
        {
            get; set;
        }

        public DelegateCommand<string> UpdateExperimentNameCommand
        {
            get; set;
        }

        private string _nameBase = string.Empty;

        /// <summary>
        /// Writes the tags-visibility field directly instead of going through IsManageTagsVisible,
        /// then raises both notifications. The result is that manage tags is shown exactly while in
        /// history mode, and both notifications fire on every write, even unchanged ones.
        /// </summary>
        public bool IsHistoryMode
        {
            get => _isHistoryMode;
            set
            {
                _isHistoryMode = value;
                _isManageTagsVisible = value;
                RaisePropertyChanged(nameof(IsHistoryMode));
                RaisePropertyChanged(nameof(IsManageTagsVisible));
            }
        }

        private string _experimentName = "";
        public string ExperimentName 
        {
            get => _experimentName;
            set
            {
                _experimentName = value;
                RaisePropertyChanged(nameof(ExperimentName));
            }
        }

        private ObservableCollection<string> _tags = new ObservableCollection<string>();
        public ObservableCollection<string> Tags
        {
            get => _tags;
            set
            {
                _tags = value;
                RaisePropertyChanged(nameof(Tags));
            }
        }

        private bool _isExperimentNameReadonly;
        public bool IsExperimentNameReadonly
        {
            get => _isExperimentNameReadonly;
            set => SetProperty(ref _isExperimentNameReadonly, value);
        }

        private bool _isAutoNamingChecked = true;
        /// <summary>
        /// The follow-up writes run on every set, even when the value is unchanged. Checking sets
        /// NameBase to the localized sample word and the index to 1. Unchecking sets the index to 1
        /// and the base to empty, so NextSampleName stays empty until a base is typed.
        /// </summary>
        public bool IsAutoNamingChecked
        {
            get => _isAutoNamingChecked;
            set
            {
                SetProperty(ref _isAutoNamingChecked, value);
                if (!_isAutoNamingChecked)
                {
                    SampleIndex = 1;
                    NameBase = string.Empty;
                }
                else
                {
                    NameBase = Strings.strSample;
                    SampleIndex = 1;
                }
            }
        }

        private bool _isAutoNamingVisible = true;
        public bool IsAutoNamingVisible
        {
            get => _isAutoNamingVisible;
            set => SetProperty(ref _isAutoNamingVisible, value);
        }


        /// <summary>
        /// A changed, non-empty value resets SampleIndex to 1 while auto naming is on. That reset
        /// happens before the length check, so a 31-character name is dropped but the index still
        /// restarts. Setting the current value again does nothing.
        /// </summary>
        public string NameBase
        {
            get => _nameBase;
            set
            {
                if (NameBase != value)
                {
                    if (!string.IsNullOrEmpty(value) && IsAutoNamingChecked)
                    {
                        SampleIndex = 1;
                    }

                    if (value.Length > 30)
                    {
                        return;
                    }
                    SetProperty(ref _nameBase, value);
                }
            }
        }
        private string _measureBlankToolTip = Strings.ToolTipsBlank;
        public string MeasureBlankToolTip
        {
            get => _measureBlankToolTip;
            set => SetProperty(ref _measureBlankToolTip, value);
        }

        private string _measureSampleToolTip = Strings.ToolTipsMeasure;
        public string MeasureSampleToolTip
        {
            get => _measureSampleToolTip;
            set => SetProperty(ref _measureSampleToolTip, value);
        }

        private string _setupToolTip;
        public string SetupToolTip
        {
            get => _setupToolTip;
            set => SetProperty(ref _setupToolTip, value);
        }

        private string _loadToolTip;
        public string LoadToolTip
        {
            get => _loadToolTip;
            set => SetProperty(ref _loadToolTip, value);
        }

        private bool _nameBaseEnabled;

        public bool NameBaseEnabled
        {
            get => _nameBaseEnabled;
            set
            {
                if (_nameBaseEnabled != value)
                {
                    SetProperty(ref _nameBaseEnabled, value);
                }
            }
        }
        private string _nextSampleName = string.Empty;
        /// <summary>
        /// Composed on every read, so whatever the setter stores is never returned. With auto
        /// naming on, NameBase "Water" and SampleIndex 3 give "Water 3", and a null SampleIndex
        /// gives "Water " with a trailing space. With auto naming off, the result is NameBase
        /// alone.
        /// </summary>
        public string NextSampleName
        {
            get
            {
                if (!IsAutoNamingChecked)
                {
                    return NameBase;
                }
                return $"{NameBase} {SampleIndex}";
            }
            set => SetProperty(ref _nextSampleName, value);
        }
        private bool _isSampleNameVisible = true;
        public bool IsSampleNameVisible
        {
            get => _isSampleNameVisible;
            set => SetProperty(ref _isSampleNameVisible, value);
        }
        /// <summary>
        /// Nullable because Reset clears it to null. IsAutoNamingChecked and NameBase only ever set
        /// it to 1.
        /// </summary>
        private int? _sampleIndex;
        public int? SampleIndex
        {
            get => _sampleIndex;
            set => SetProperty(ref _sampleIndex, value);
        }

        private bool _isCuvetteVisible;
        public bool IsCuvetteVisible 
        {
            get => _isCuvetteVisible;
            set => SetProperty(ref _isCuvetteVisible, value);
        }

        string _location = "";

        public string Location
        {
            get => _location;
            set
            {
                _location = value;
                RaisePropertyChanged(nameof(Location));
            } 
        }

        bool _isUsePedestal = true;

        public bool IsUsePedestal
        {
            get => _isUsePedestal;
            set
            {
                _isUsePedestal = value;
                RaisePropertyChanged(nameof(IsUsePedestal));
            }
        }

        private string _measurementError = "";
        public string MeasurementError
        {
            get => _measurementError;
            set
            {
                _measurementError = value;
                RaisePropertyChanged(nameof(MeasurementError));
            }
        }

        private string _measurementInfo = "";
        public string MeasurementInfo
        {
            get => _measurementInfo;
            set => SetProperty(ref _measurementInfo, value);
        }
        private bool _autoBlankIsChecked;
        private bool _autoMeasureIsChecked;

        private InstrumentMeasureStatus _instrumentMeasureStatus;
        /// <summary>
        /// After storing the value, asks the blank, measure and end commands to re-query
        /// CanExecute, even when the value is unchanged. The null-conditional calls skip commands
        /// not yet assigned. The status also decides which writes AutoBlankIsChecked and
        /// AutoMeasureIsChecked accept, so set it before those toggles.
        /// </summary>
        public InstrumentMeasureStatus InstrumentMeasureStatus
        {
            get => _instrumentMeasureStatus;
            set
            {
                SetProperty(ref _instrumentMeasureStatus, value);
                BlankCommand?.RaiseCanExecuteChanged();
                MeasureCommand?.RaiseCanExecuteChanged();
                EndCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Auto blank can be toggled only while an auto blank or auto measure is in progress or
        /// ready. Checking it unchecks auto measure, so at most one auto mode is on at a time. The
        /// one other write accepted is clearing it while Uninitialized, which is what Reset relies
        /// on.
        /// </summary>
        public bool AutoBlankIsChecked
        {
            get => _autoBlankIsChecked;
            set
            {
                if (InstrumentMeasureStatus == InstrumentMeasureStatus.AutoBlanking || // Blank is in progress
                    InstrumentMeasureStatus == InstrumentMeasureStatus.AutoMeasureReady || // ready to auto-measure
                    InstrumentMeasureStatus == InstrumentMeasureStatus.AutoMeasuring)  // auto-measure in progress
                {
                    SetProperty(ref _autoBlankIsChecked, value);
                    if (_autoBlankIsChecked) 
                    {
                        AutoMeasureIsChecked = false;
                    }
                }
                else if (InstrumentMeasureStatus == InstrumentMeasureStatus.Uninitialized && value == false)
                {
                    SetProperty(ref _autoBlankIsChecked, false);
                }
            }
        }

        /// <summary>
        /// Accepts writes only while AutoMeasureReady or AutoMeasuring. Checking it clears auto
        /// blank, and AutoBlankIsChecked accepts that clear in both of these statuses. During
        /// AutoBlanking every write here is ignored, including the clear sent from
        /// AutoBlankIsChecked. Apart from that, only clearing while Uninitialized is accepted.
        /// </summary>
        public bool AutoMeasureIsChecked
        {
            get => _autoMeasureIsChecked;
            set
            {
                if (InstrumentMeasureStatus == InstrumentMeasureStatus.AutoMeasureReady || //ready to auto-measure
                    InstrumentMeasureStatus == InstrumentMeasureStatus.AutoMeasuring)  //auto-measure in progress
                {
                    SetProperty(ref _autoMeasureIsChecked, value);
                    if (_autoMeasureIsChecked)
                    {
                        AutoBlankIsChecked = false;
                    }
                }
                else if(InstrumentMeasureStatus == InstrumentMeasureStatus.Uninitialized && value == false) 
                {
                    SetProperty(ref _autoMeasureIsChecked, false);
                }
            }
        }

        private bool _autoBlankIsEnabled;

        public bool AutoBlankIsEnabled
        {
            get => _autoBlankIsEnabled;
            set => SetProperty(ref _autoBlankIsEnabled, value);
        }
        private bool _autoMeasureIsEnabled;

        public bool AutoMeasureIsEnabled
        {
            get => _autoMeasureIsEnabled;
            set => SetProperty(ref _autoMeasureIsEnabled, value);
        }

        private bool _isBlankVisible = true;
        public bool IsBlankVisible
        {
            get => _isBlankVisible;
            set => SetProperty(ref _isBlankVisible, value);

        }

        private bool _measureVisibility = true;

        public bool MeasureVisibility
        {
            get => _measureVisibility;
            set => SetProperty(ref _measureVisibility, value);

        }

        private bool _isAutoBlankVisible;

        public bool IsAutoBlankVisible
        {
            get => _isAutoBlankVisible;
            set => SetProperty(ref _isAutoBlankVisible, value);

        }

        private bool _isAutoMeasureVisible;

        public bool IsAutoMeasureVisible
        {
            get => _isAutoMeasureVisible;
            set => SetProperty(ref _isAutoMeasureVisible, value);

        }

        private bool _showOverlay;
        public bool ShowOverlay
        {
            get => _showOverlay;
            set
            {
                SetProperty(ref _showOverlay, value);
            }
        }

        /// <summary>
        /// Does nothing when the location is unchanged. A string other than "Cuvette" or "Pedestal"
        /// is still stored in Location but leaves the visibility flags alone, and UseCuvette is
        /// then written from the existing IsUsePedestal.
        /// </summary>
        public void SetLocation(string location)
        {
            if (Location != location)
            {
                Location = location;
                switch (location)
                {
                    case "Cuvette":
                        IsAutoBlankVisible = false;
                        IsAutoMeasureVisible = false;
                        IsUsePedestal = false;
                        break;
                    case "Pedestal":
                        // Auto blank is only shown here when IsBlankVisible is true. Otherwise its
                        // current visibility is left as it was, not hidden.
                        if (IsBlankVisible)
                        {
                            IsAutoBlankVisible = true;
                        }
                        IsAutoMeasureVisible = true;
                        IsUsePedestal = true;
                        break;
                    default:
                        break;
                }


                // Publishes the choice as the inverse of IsUsePedestal, so choosing the pedestal
                // sets UseCuvette to false.
                GlobalSettings.UseCuvette = !IsUsePedestal;

            }
        }

        private bool _showWarning;

        public bool ShowWarning
        {
            get => _showWarning;
            set => SetProperty(ref _showWarning, value);
        }

        private bool _showPassMessage;

        /// <summary>
        /// Pass and fail are exclusive: setting one true clears the other, while setting one false
        /// leaves the other untouched. The nested write stops after one step because it only ever
        /// sets false.
        /// </summary>
        public bool ShowPassMessage
        {
            get => _showPassMessage;
            set
            {
                SetProperty(ref _showPassMessage, value);
                if (value) 
                {
                    ShowFailMessage = false;
                }
            }
        }

        private bool _showFailMessage;

        public bool ShowFailMessage
        {
            get => _showFailMessage;
            set
            {
                SetProperty(ref _showFailMessage, value);
                if (value) 
                {
                    ShowPassMessage = false;
                }
            }
        }

        private string _passFailMessage;

        public string PassFailMessage
        {
            get => _passFailMessage;
            set => SetProperty(ref _passFailMessage, value);
        }

        private BitmapSource _pedestalImage;

        public BitmapSource PedestalImage
        {
            get => _pedestalImage;
            set => SetProperty(ref _pedestalImage, value);
        }


        /// <summary>
        /// Returns the header to a fresh-experiment state. The status is set to Uninitialized
        /// first, so the AutoBlankIsChecked = false and AutoMeasureIsChecked = false below are
        /// accepted. IsAutoNamingChecked runs before NameBase and SampleIndex, so those end as
        /// empty and null.
        /// </summary>
        public void Reset()
        {
            InstrumentMeasureStatus = InstrumentMeasureStatus.Uninitialized;
            AutoBlankIsChecked = false;
            AutoMeasureIsChecked = false;
            AutoBlankIsEnabled = true;

            IsAutoBlankVisible = true;
            IsAutoNamingVisible = true;
            IsAutoNamingChecked = true;
            SampleIndex = null;
            NameBase = string.Empty;
            MeasurementError = string.Empty;
            MeasurementInfo = string.Empty;
            // Zeroing the counters and clearing BlankCheck stops the old-blank count until
            // ResetTimer runs again.
            _timerCounter = 0;
            _popCounter = 0;
            ShowWarning = false;
            BlankCheck = false;
            IsOldBlank = false;
            ShowPassMessage = false;
            ShowFailMessage = false;
            PassFailMessage = string.Empty;
            PedestalImage = null;

            ExperimentName = string.Empty;

            IsCuvetteVisible = false;
            ShowOverlay = false;
            // Unlike the field defaults, Reset leaves setup hidden and verify and sign visible.
            IsSetupVisible = false;
            IsExportEnabled = true;
            IsPrintEnabled = true;
            IsVerifyVisible = true;
            IsSignVisible = true;
        }

        /// <summary>
        /// Restarts both counters and hides any open warning, then turns counting on. The first
        /// warning appears 1800 ticks later.
        /// </summary>
        public void ResetTimer() 
        {
            _timerCounter = 0;
            _popCounter = 0;
            ShowWarning = false;
            IsOldBlank = false;
            BlankCheck = true;
        }

        private bool _blankCheck;

        public bool BlankCheck
        {
            get => _blankCheck;
            set => SetProperty(ref _blankCheck, value);
        }

        private bool _isOldBlank;

        public bool IsOldBlank
        {
            get => _isOldBlank;
            set => SetProperty(ref _isOldBlank, value);
        }

        public void ToggleOverlay() 
        {
            ShowOverlay = !ShowOverlay;
        }

        /// <summary>
        /// Only ever closes the warning. _timerCounter is left alone, so the first-warning test
        /// cannot fire again, and any later reminder comes from _popCounter reaching 1800 again.
        /// </summary>
        public void ToggleCloseWarning() 
        {
            ShowWarning = false;
            _popCounter = 0;
        }

        private bool _isManageTagsVisible = false;
        public bool IsManageTagsVisible
        {
            get => _isManageTagsVisible;
            set => SetProperty(ref _isManageTagsVisible, value);
        }

        private bool _isSignVisible = false;
        public bool IsSignVisible
        {
            get => _isSignVisible;
            set => SetProperty(ref _isSignVisible, value);
        }

        private bool _isVerifyVisible = false;
        public bool IsVerifyVisible
        {
            get => _isVerifyVisible;
            set => SetProperty(ref _isVerifyVisible, value);
        }

        private bool _isSetupVisible = false;
        public bool IsSetupVisible
        {
            get => _isSetupVisible;
            set => SetProperty(ref _isSetupVisible, value);
        }

        /// <summary>
        /// Starts false but is set true by both the constructor and Reset.
        /// </summary>
        private bool _isPrintEnabled = false;
        public bool IsPrintEnabled
        {
            get => _isPrintEnabled;
            set => SetProperty(ref _isPrintEnabled, value);
        }

        private bool _isExportEnabled = false;
        public bool IsExportEnabled
        {
            get => _isExportEnabled;
            set => SetProperty(ref _isExportEnabled, value);
        }

        private bool _isSetupEnabled = true;
        public bool IsSetupEnabled
        {
            get => _isSetupEnabled;
            set => SetProperty(ref _isSetupEnabled, value);
        }

        private bool _isLoadVisible = false;
        public bool IsLoadVisible
        {
            get => _isLoadVisible;
            set => SetProperty(ref _isLoadVisible, value);
        }

        private bool _isLoadEnabled = false;
        public bool IsLoadEnabled
        {
            get => _isLoadEnabled;
            set => SetProperty(ref _isLoadEnabled, value);
        }
        #endregion //Properties

    }
}
