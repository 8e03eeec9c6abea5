/*
 * Backs the end-of-experiment dialog. OnDialogOpened builds an Experiment from the dialog
 * parameters and keeps the measurements and the optional wavelengths. The user then edits tags,
 * and Print, Export and Close each first push the name and tags to the data engine through Update.
 * Update blocks the calling thread on _updatedEvent until HandleExperimentNameTagsUpdateEvent,
 * raised through the event aggregator, signals the outcome or 3000 ms pass. Closing runs an
 * automatic export to the configured folder and, when the security policy demands it, a signature
 * dialog whose callback signs the experiment and listens for one export event to audit.
 */
using CommonServiceLocator;
using Pegasus.Client.Core.CommonUI.Report;
using Pegasus.Client.Core.Domain.Exporter;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Infrastructure.Services;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.DataEngine;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using SecurityInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class EndExperimentDialogViewModel : BindableBase, IDialogAware
    {
        private Experiment _experiment;
        private IDataEngineClient _dataEngineClient;
        private IDialogService _dialogService;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Measurements handed in by the opener; Print reports every one whose type is not "Blank".
        /// </summary>
        private List<Common.Contracts.Instrument.TransferObjects.MeasurementTO> _measurementTOs = new List<Common.Contracts.Instrument.TransferObjects.MeasurementTO>();
        /// <summary>
        /// Signalled by the update handler and waited on by Update; it starts unsignalled, so a
        /// wait with no reply runs until the timeout.
        /// </summary>
        private readonly AutoResetEvent _updatedEvent = new AutoResetEvent(false);
        private bool _showAddTag = true;
        /// <summary>
        /// Null unless the opener passed "WavelengthList"; only then does Print pass wavelengths to
        /// the report template.
        /// </summary>
        private List<int> _wavelengthList;
        /// <summary>
        /// Outcome of the last update reply. Callers set it to false before Update, so a timeout
        /// with no reply reads as failure.
        /// </summary>
        private bool _updateSucceed;
        private string _newTag;
        private ObservableCollection<string> _tags = new ObservableCollection<string>();

        public DelegateCommand<string> CloseCommand { get; }
        public DelegateCommand PrintCommand { get; }
        public DelegateCommand ExportCommand { get; }
        public DelegateCommand AddTagCommand { get; }
        public DelegateCommand<string> DeleteTagCommand { get; }
        public List<ExperimentDetails> ExperimentDetails { get; set; }


        public EndExperimentDialogViewModel(IDialogService dialogService, IDataEngineClient dataEngineClient, IEventAggregator eventAggregator)
        {
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;

            CloseCommand = new DelegateCommand<string>(Close);
            PrintCommand = new DelegateCommand(Print);
            ExportCommand = new DelegateCommand(OpenExportDialog);
            // CanAddTag gates this command; the NewTag setter and DeleteTag raise
            // CanExecuteChanged so the gate is evaluated again.
            AddTagCommand = new DelegateCommand(AddTag, CanAddTag);
            DeleteTagCommand = new DelegateCommand<string>(DeleteTag);
            _dataEngineClient = dataEngineClient;
        }

        /// <summary>
        /// Saves name and tags synchronously, returning false after showing a localized message
        /// when the reply reports failure or none arrives within 3000 ms.
        /// </summary>
        private bool Update()
        {
            // Subscribing before sending the request means a reply raised right after the request
            // is still seen.
            _eventAggregator.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Subscribe(HandleExperimentNameTagsUpdateEvent);
            _dataEngineClient.UpdateExperimentNameAndTags(Experiment);
            // WaitOne's return value is not used; the outcome is read from _updateSucceed instead.
            _updatedEvent.WaitOne(3000);
            // This covers the timeout case; after a reply the handler has already removed itself.
            _eventAggregator.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Unsubscribe(HandleExperimentNameTagsUpdateEvent);
            if (!_updateSucceed)
            {
                MessageBoxWPF.Show(Resources.Localization.Strings.ExperimentNameOrTagsUpdateFailed);
            }
            return _updateSucceed;
        }

        private void HandleExperimentNameTagsUpdateEvent(IExperimentNameTagsUpdateEvent experimentNameTagsUpdateEvent)
        {
            // Only a completed update is audited, with the experiment name as the third
            // description entry.
            if (experimentNameTagsUpdateEvent.IsDone)
            {
                var description1 = string.Format("{0}", $"The experiment \"{Experiment.Name}\" was saved.");
                List<string> auditDescriptions = new List<string>()
                    {
                      description1,
                      string.Empty, Experiment.Name
                   
                    };
                string reason = string.Format("{0}", $"End experiment {Experiment.Name}.");

                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.NormalExperimentNameDataChange, AuditEventCategory.DataChange, AuditEventSeverity.Low, auditDescriptions, reason, Guid.NewGuid(), "Experiment");
            }
            // Removing itself here means a single reply is handled per Update call.
            _eventAggregator.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Unsubscribe(HandleExperimentNameTagsUpdateEvent);
            // The flag is written before Set so the waiting Update reads the final outcome once
            // released.
            _updateSucceed = experimentNameTagsUpdateEvent.IsDone;
            _updatedEvent.Set();
            // Set on an AutoResetEvent releases one waiter and clears itself; the Reset after the
            // pause clears the signal if nothing consumed it, so it cannot satisfy a later
            // Update's wait.
            Thread.Sleep(500);
            _updatedEvent.Reset();
        }
        public bool ShowAddTag
        {
            get => _showAddTag;
            set => SetProperty(ref _showAddTag, value);
        }

        private void OpenExportDialog()
        {
            // Make sure the experiment info is updated before export
            _updateSucceed = false;
            // Update returns false both for a failed reply and for a timeout; the export dialog is
            // then not opened.
            if (!Update())
            {
                return;
            }

            // The export dialog receives a one-item list of details built from the current
            // experiment and the global application types.
            var ed = new ExperimentDetails
            {
                ExperimentId = Experiment.Id,
                ExperimentName = Experiment.Name,
                FirstMeasurementTime = Experiment.FirstMeasurementTime,
                LastMeasurementTime = Experiment.LastMeasurementTime,
                ApplicationMajorType = GlobalSettings.CurrentApplicationMajorType,
                ApplicationType = GlobalSettings.CurrentApplicationType
            };

            DialogParameters p = new DialogParameters
            {
                { "ExperimentDetails", new List<ExperimentDetails> { ed } }
            };

            // A null callback: the export dialog's result is not used here.
            _dialogService.ShowDialog("ExportDataDialog", p, null);

        }

        private void Print()
        {
            // Make sure the experiment info is updated before print
            _updateSucceed = false;
            if (!Update())
            {
                return;
            }

            // Blank measurements are left out of the report; if none remain, nothing is printed
            // and no message is shown.
            var selectedMeasurementTOs = _measurementTOs.Where(i => i.MeasurementType != "Blank").ToList();

            if (selectedMeasurementTOs.Count > 0)
            {
                // The first remaining measurement's AppTypeSearchable is the named key for
                // resolving the report template, so every printed measurement goes through that
                // one template.
                var appType = selectedMeasurementTOs.First().AppTypeSearchable;
                try
                {
                    IReportTemplate reportTemplate = ServiceLocator.Current.GetInstance<IReportTemplate>(appType);

                    if (_wavelengthList != null)
                    {
                        reportTemplate.SetAbsorbanceWavelengths(_wavelengthList);
                    }

                    reportTemplate.ViewReportTemplate(selectedMeasurementTOs);
                }
                catch (Exception ex)
                {
                    // Errors from resolving the template and from showing the report are both
                    // caught, written to the console and shown to the user.
                    Console.WriteLine(ex);
                    MessageBoxWPF.Show(ex.Message);
                }
            }
        }

        public Experiment Experiment
        {
            get => _experiment;
            set => SetProperty(ref _experiment, value);
        }

        public string NewTag
        {
            get => _newTag;
            // Raises CanExecuteChanged on every assignment, including AddTag clearing it, so the
            // add command follows the typed text.
            set
            {
                _newTag = value;
                RaisePropertyChanged(nameof(NewTag));
                AddTagCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Adds the typed tag, clears the box and hides the add control once five tags exist:
        /// adding the fifth gives Count 5, and 5 &lt; 5 is false.
        /// </summary>
        public void AddTag()
        {
            _experiment.Tags.Add(NewTag);
            NewTag = "";
           
            ShowAddTag = _experiment.Tags.Count < 5;
        }
        public bool CanAddTag()
        {
            // Need to check if a “blank” string is entered in the screen
            if (!string.IsNullOrEmpty(NewTag))
            {
                // The comparison ignores case: with "Run" already present, typing "run" disables
                // adding.
                return !_experiment.Tags.Select(x => x.ToLower()).ToList().Contains(NewTag.ToLower());
            }
            return false;
        }
        /// <summary>
        /// Removal is by exact string; going from five tags to four shows the add control again.
        /// </summary>
        public void DeleteTag(string tag)
        {
            _experiment.Tags.Remove(tag);
            AddTagCommand.RaiseCanExecuteChanged();
            {
                ShowAddTag = _experiment.Tags.Count < 5;
            }

        }

        /// <summary>
        /// Only the parameter "OK" gives an OK result and saves name and tags; any other value
        /// closes as Cancel without saving.
        /// </summary>
        private void Close(string parameter)
        {
            ButtonResult result = ButtonResult.Cancel;

            if (parameter == "OK")
            {
                result = ButtonResult.OK;

                _updateSucceed = false;
                // The result of Update is not checked, so the dialog closes even when saving
                // fails.
                Update();
            }

            // Close is requested before signing and auto-export, so both run after the dialog has
            // been asked to close.
            RequestClose?.Invoke(new DialogResult(result));

            // Signing is asked for only with security enabled and this boolean policy set;
            // AutoExportData below is called on every path, OK or Cancel, signed or not.
            if (!GlobalSettings.HasNoSecurity && GlobalSettings.SecurityService.GetBooleanPolicyValue("options ForceSignExporting"))
            {
                ShowSignDialogAndReturn("Export");
            }
            AutoExportData();
           
        }

        /// <summary>
        /// Opens the signature dialog with the given text as its "Reason" parameter; the outcome
        /// arrives in SignDialogCallback.
        /// </summary>
        private void ShowSignDialogAndReturn(string reason = null)
        {
            DialogParameters p = new DialogParameters
            {
                { "Reason", reason }
            };
            _dialogService.ShowSignDialog(p, new Action<IDialogResult>(SignDialogCallback));
        }
        /// <summary>
        /// The reason defaults to the export text when "ReasonString" is absent. A result that is
        /// neither verified nor Cancel writes no audit entry.
        /// </summary>
        private void SignDialogCallback(IDialogResult result)
        {
            bool isVerified = false;
            // The signature counts only when "VerifyResult" is present and true.
            if (result.Parameters.TryGetValue<bool>("VerifyResult", out isVerified) && isVerified)
            {
                string reason = string.Format("Export - the record has been exported");
                string username = string.Empty;

                // A supplied "ReasonString" replaces the default reason.
                reason = result.Parameters.TryGetValue<string>("ReasonString", out var reasonString) ? reasonString : reason;
                result.Parameters.TryGetValue<string>("Username", out username);
                SignData(Experiment.Id, username, reason);
            }
            else if (result.Result == ButtonResult.Cancel)
            {

                // A cancelled signature is audited as a signing failure, with only the experiment
                // id in the description.
                string description = string.Format(string.Format("The signature for expertment {0} is cancelled.", Experiment.Id));

                List<string> auditDescriptions = new List<string>()
                    {
                      description,
                      "", ""
                    };
                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.ExportRecordSigningFailed, AuditEventCategory.ESignature, AuditEventSeverity.Low, auditDescriptions, "", Guid.NewGuid(), "Signature");
            }
        }

        /// <summary>
        /// Signs the experiment through the signature engine, then subscribes Handle to the export
        /// event; Handle removes itself in its finally block, so one event is handled per
        /// subscription.
        /// </summary>
        private void SignData(Guid ExperimentId, string Signer, string Reason)
        {
            var signatureEngineClient = ServiceLocator.Current.GetInstance<ISignatureEngineClient>();
            signatureEngineClient.SignExperiment(Experiment.Id, Signer, Reason);

            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            eventAggregator.GetEvent<PubSubEvent<IExperimentExportEvent>>().Subscribe(Handle);
        }

        /// <summary>
        /// A failed export with no exception writes no audit entry. On success a notification is
        /// shown on the UI thread.
        /// </summary>
        private void Handle(IExperimentExportEvent message)
        {
            try
            {
                if (message.IsSucceeded)
                {
                    Infrastructure.Extensions.RunOnUI(() =>
                    { 
                        _dialogService.ShowNotification(Strings.VerifySignedMethod, Strings.SuccessfullySignedExperiment);
                    });

                 

                    var description = string.Format(string.Format("{0}", "Experiment export was signed."));

                    List<string> auditDescriptions = new List<string>()
                    {
                      description,
                      message.Reason,"",
                    };
                    // On success, the event's reason goes into the audit as the second description
                    // entry.
                    GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.ExportRecordSigned, AuditEventCategory.ESignature, AuditEventSeverity.Low, auditDescriptions, "", Guid.NewGuid(), "Signature");
                }
            }
            catch (Exception ex)
            {
                // An exception in the success path, including one from the notification or the
                // audit call, is itself audited as a signing failure.
                var description = string.Format("{0}", "Experiment export sign failed.");
                List<string> auditDescriptions = new List<string>()
                    {
                      description,
                      message.Reason,
                      ""
                    };
                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.ExportRecordSigningFailed, AuditEventCategory.ESignature, AuditEventSeverity.Low, auditDescriptions, "", Guid.NewGuid(), "Signature");
            }
            finally
            {
                // Unsubscribing in finally removes the handler whatever the outcome.
                var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<PubSubEvent<IExperimentExportEvent>>().Unsubscribe(Handle);
            }
        }

        /// <summary>
        /// Exports measurement and spectrum data for this experiment to the configured auto-export
        /// folder. IsAutoExport is set before the export starts and reset when it ends.
        /// </summary>
        private void AutoExportData()
        {
            var ed = new ExperimentDetails
            {
                ExperimentId = Experiment.Id,
                ExperimentName = Experiment.Name,
                FirstMeasurementTime = Experiment.FirstMeasurementTime,
                LastMeasurementTime = Experiment.LastMeasurementTime,
                ApplicationMajorType = GlobalSettings.CurrentApplicationMajorType,
                ApplicationType = GlobalSettings.CurrentApplicationType
            };

            var de = new DataExporter
            {
                Experiments = new List<ExperimentDetails>() { ed },
                LocalPath = GlobalSettings.AutoExportFolder,
                ExportMeasurementData = true,
                ExportSpectrumData = true,
            };

            // The flag is cleared by the callback handed to Export, not straight after the call
            // returns.
            GlobalSettings.IsAutoExport = true;

            de.Export(() => { GlobalSettings.IsAutoExport = false; });
        }

        /// <summary>
        /// The dialog can always close, and closing needs no cleanup here.
        /// </summary>
        public bool CanCloseDialog() { return true; }
        public void OnDialogClosed() { }

        /// <summary>
        /// The Name joins the passed experiment name, a space and the first measurement time in the
        /// current culture's general short date and time format.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            var firstMeasurementTime = parameters.GetValue<DateTime>("FirstMeasurementTime");
            Experiment = new Experiment
            {
                Id = parameters.GetValue<Guid>("ExperimentId"),
                FirstMeasurementTime = firstMeasurementTime,
                LastMeasurementTime = parameters.GetValue<DateTime>("LastMeasurementTime"),
                MeasurementCount = parameters.GetValue<int>("MeasurementCount"),
                Name = $"{parameters.GetValue<string>("ExperimentName")} {firstMeasurementTime:g}"
            };

            // Replaces the empty default list; Print filters it later.
            _measurementTOs = parameters.GetValue<List<MeasurementTO>>("MeasurementTOs");

            // The key is optional; without it _wavelengthList keeps its earlier value, which is
            // null on first open.
            if (parameters.ContainsKey("WavelengthList"))
            {
                _wavelengthList = parameters.GetValue<List<int>>("WavelengthList");
            }
        }

        public string Title { get; }
        public event Action<IDialogResult> RequestClose;
    }
}
