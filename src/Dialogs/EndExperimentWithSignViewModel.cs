/*
 * Runs the end-of-experiment dialog where the user renames and tags the experiment, saves it, and
 * then either closes or moves on to a signature step. Save subscribes to the name/tags update
 * event before asking the data engine to update. The handler audits a successful save,
 * unsubscribes, starts an automatic export, and then shows the signing elements when policy forces
 * signing, or otherwise closes. Signing checks the password, subscribes to the signed event and
 * asks the signature engine to sign. Handle audits, unsubscribes and closes. Both closing paths go
 * through the dispatcher service.
 */
using CommonServiceLocator;
using Pegasus.Client.Core.CommonUI.Report;
using Pegasus.Client.Core.Domain.Exporter;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.DataEngine;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Client.Core.Infrastructure.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using SecurityInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Pegasus.Client.Core.Controls;
using Localization = Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class EndExperimentWithSignViewModel : SignDialogViewModelBase
    {
        private Experiment _experiment;
        private IDataEngineClient _dataEngineClient;
        private readonly ISignatureEngineClient _signatureEngineClient;
        private List<MeasurementTO> _measurementTOs = new List<MeasurementTO>();
        private IDialogService _dialogService;
        private IEventAggregator _eventAggregator;
        private IDispatcherService _dispatcherService;
        private List<int> _wavelengthList;
        private readonly AutoResetEvent _updatedEvent = new AutoResetEvent(false);
        private bool _updateSucceed;
        private bool _showSignElements;
        /// <summary>
        /// Starts true so the add-tag input is visible. AddTag and DeleteTag recompute it from the
        /// tag count.
        /// </summary>
        private bool _showAddTag = true;
        private string _newTag;
        private ObservableCollection<string> _tags = new ObservableCollection<string>();
        public DelegateCommand<string> CloseCommand { get; }
        public DelegateCommand AddTagCommand { get; }
        public DelegateCommand<string> DeleteTagCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public List<ExperimentDetails> ExperimentDetails { get; set; }
        public EndExperimentWithSignViewModel(IDialogService dialogService, IDataEngineClient dataEngineClient, IEventAggregator eventAggregator, ISignatureEngineClient signatureEngineClient, IDispatcherService dispatcherService)
        {
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
            CloseCommand = new DelegateCommand<string>(Close);
            AddTagCommand = new DelegateCommand(AddTag, CanAddTag);
            DeleteTagCommand = new DelegateCommand<string>(DeleteTag);
            SaveCommand = new DelegateCommand(Save);
            _dataEngineClient = dataEngineClient;
            _signatureEngineClient = signatureEngineClient;
            _dispatcherService = dispatcherService;
        }

        private void Save()
        {
            // Unsubscribing first means that pressing Save more than once still leaves a single
            // subscription, so the handler runs once per update event.
            _eventAggregator.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Unsubscribe(HandleExperimentNameTagsUpdateEvent);
            _eventAggregator.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Subscribe(HandleExperimentNameTagsUpdateEvent);
            // The outcome arrives later through the update event handled below, not through this
            // call.
            _dataEngineClient.UpdateExperimentNameAndTags(Experiment);
        }

        private void HandleExperimentNameTagsUpdateEvent(IExperimentNameTagsUpdateEvent experimentNameTagsUpdateEvent)
        {
            // Only the audit entry depends on success. The export and the close-or-sign step below
            // run either way.
            if (experimentNameTagsUpdateEvent.IsDone)
            {
                string description = $"The experiment \"{Experiment.Name}\" was saved.";
                var lines = new List<string> {description, string.Empty,Experiment.Name};
                string auditAction = $"End experiment \"{Experiment.Name}\".";
                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.Experiment, AuditEventCategory.ModifyDB, AuditEventSeverity.None, lines, auditAction, Guid.NewGuid(), "Experiment");
            }
            // Unsubscribing here stops later update events from rerunning this handler, unless
            // Save subscribes it again.
            _eventAggregator.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Unsubscribe(HandleExperimentNameTagsUpdateEvent);
            _updateSucceed = experimentNameTagsUpdateEvent.IsDone;
            // The automatic export starts whether or not the update succeeded.
            AutoExportData();
            if (ForceToSign)
            {
                ShowSignElements = true;
                Title = Localization.Strings.DigitalSignature;
            }
            else
            {
                // Closing with "true" produces an OK result that carries the experiment name (see
                // CreateResult).
                _dispatcherService.BeginInvoke(() => CloseDialog("true"));
            }
        }
        /// <summary>
        /// Exports the measurement and spectrum data of this single experiment to the configured
        /// auto-export folder.
        /// </summary>
        private void AutoExportData()
        {
            var experimentDetails = new List<ExperimentDetails>
            {
                new ExperimentDetails
                {
                    ExperimentId = Experiment.Id,
                    ExperimentName = Experiment.Name,
                    FirstMeasurementTime = Experiment.FirstMeasurementTime,
                    LastMeasurementTime = Experiment.LastMeasurementTime,
                    ApplicationMajorType = GlobalSettings.CurrentApplicationMajorType,
                    ApplicationType = GlobalSettings.CurrentApplicationType
                }
            };

            var dataExporter = new DataExporter
            {
                Experiments = experimentDetails,
                LocalPath = GlobalSettings.AutoExportFolder,
                ExportMeasurementData = true,
                ExportSpectrumData = true,
            };
            // The flag is set before exporting begins and reset when it ends.
            GlobalSettings.IsAutoExport = true;
            dataExporter.Export(() =>
            {
                GlobalSettings.IsAutoExport = false;
            });
        }
        public bool ShowAddTag
        {
            get => _showAddTag;
            set => SetProperty(ref _showAddTag, value);
        }
        /// <summary>
        /// Returns false when security is disabled. Otherwise it reads the policy each time it is
        /// accessed, so the value in force when the save finishes decides whether signing is
        /// required.
        /// </summary>
        public bool ForceToSign =>
            !GlobalSettings.HasNoSecurity && GlobalSettings.SecurityService.GetBooleanPolicyValue("options ForceSignExperiment");
        /// <summary>
        /// Stays false until a save finishes while signing is forced. The handler then sets it,
        /// switching the dialog to the signature view.
        /// </summary>
        public bool ShowSignElements
        {
            get => _showSignElements;
            set => SetProperty(ref _showSignElements, value);
        }
        public Experiment Experiment
        {
            get => _experiment;
            set => SetProperty(ref _experiment, value);
        }


        /// <summary>
        /// The setter raises the change even when the value is unchanged. It also re-evaluates
        /// AddTagCommand so the add button enables or disables as the user types.
        /// </summary>
        public string NewTag
        {
            get => _newTag;
            set
            {
                _newTag = value;
                RaisePropertyChanged();
                AddTagCommand.RaiseCanExecuteChanged();
            }
        }

        public void AddTag()
        {
            // The tag is stored as typed. Duplicate checks happen only in CanAddTag, which gates
            // the command.
            _experiment.Tags.Add(NewTag);
            NewTag = "";
            // Adding a fifth tag makes the count 5, which hides the add input. Deleting one brings
            // the count back to 4 and shows it again.
            ShowAddTag = _experiment.Tags.Count < 5;
        }

        /// <summary>
        /// Returns false for null or empty text and for case-insensitive duplicates. For example,
        /// with a tag "Blue" already present, "blue" and "BLUE" are rejected.
        /// </summary>
        public bool CanAddTag()
        {
            if (!string.IsNullOrEmpty(NewTag))
            {
                List<string> strings = _experiment.Tags.Select(x => x.ToLower()).ToList();
                if (strings.Contains(NewTag.ToLower()))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        public void DeleteTag(string tag)
        {
            _experiment.Tags.Remove(tag);
            // A removed tag can be added again, so the command's enabled state is recomputed.
            AddTagCommand.RaiseCanExecuteChanged();
            ShowAddTag = _experiment.Tags.Count < 5;
        }

        private void Close(string parameter)
        {
            CloseDialog(parameter);
        }

        public override bool CanCloseDialog()
        {
            return true;
        }
        protected override DialogResult CreateResult(string parameter)
        {
            DialogResult result = new DialogResult();
            // "true" (any case) gives OK with the final name, and "false" gives Cancel. Anything
            // else, including null, returns a default result with no parameters.
            if (parameter?.ToLower() == "true")
            {
                result = new DialogResult(ButtonResult.OK);
                result.Parameters.Add("ExperimentName", Experiment.Name);
            }
            else if (parameter?.ToLower() == "false")
            {
                result = new DialogResult(ButtonResult.Cancel);
            }
            return result;
        }


        public override void OnDialogClosed()
        {
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            RefreshUIByPolicy();
            Title = Localization.Strings.strEndExperiment;
            DateTime firstMeasurementTime = parameters.GetValue<DateTime>("FirstMeasurementTime");
            // The default name is the given experiment name followed by the first measurement time
            // in the general short date/time format ("g") of the current culture.
            Experiment = new Experiment
            {
                Id = parameters.GetValue<Guid>("ExperimentId"),
                FirstMeasurementTime = firstMeasurementTime,
                LastMeasurementTime = parameters.GetValue<DateTime>("LastMeasurementTime"),
                MeasurementCount = parameters.GetValue<int>("MeasurementCount"),
                Name = $"{parameters.GetValue<string>("ExperimentName")} {firstMeasurementTime:g}"
            };
            _measurementTOs = parameters.GetValue<List<MeasurementTO>>("MeasurementTOs");
            if (parameters.ContainsKey("WavelengthList"))
            {
                _wavelengthList = parameters.GetValue<List<int>>("WavelengthList");
            }
        }

        /// <summary>
        /// Only a PasswordBox parameter is handled, and anything else is ignored. Its plain-text
        /// password is copied into a SecureString one character at a time for the password check.
        /// </summary>
        protected override void SignOkButtonClicked(object parameter)
        {
            if (parameter is PasswordBox passwordBox)
            {
                string passwordBoxText = passwordBox.Password;
                SecureString securePwd = new SecureString();
                foreach (var c in passwordBoxText)
                {
                    securePwd.AppendChar(c);
                }
                if (CheckPassWord(securePwd))
                {
                    ErrorMessage = string.Empty;
                    // The subscription is made before the sign request so that Handle receives the
                    // signing result. Handle removes it again.
                    EventAggregator.GetEvent<PubSubEvent<IExperimentSignedEvent>>().Subscribe(Handle);
                    _signatureEngineClient.SignExperiment(Experiment.Id, Username, ReasonString);
                }
                else
                {
                    ErrorMessage = Localization.Strings.IncorrectPassword;
                }
            }
        }
        /// <summary>
        /// Cancelling writes an EsigAttempt audit entry and closes with "true". The result is
        /// therefore still OK, and the experiment ends without a signature.
        /// </summary>
        protected override void SignCancelButtonClicked(object parameter)
        {
            string label = $"The signature for Experiment \"{Experiment.Name}\" is cancelled.";
            var lines = new List<string> { label, "", "" };
            GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.Experiment, AuditEventCategory.EsigAttempt,
                AuditEventSeverity.None,
                lines, "", Guid.NewGuid(), "Signature");
            CloseDialog("true");
        }

        private void Handle(IExperimentSignedEvent message)
        {
            try
            {
                // An audit entry is written only when signing succeeded. A failed signing that
                // raises no exception writes nothing.
                if (message.IsSucceeded)
                {
                    string label = $"Experiment {Experiment.Name}.";
                    var lines = new List<string> { label, message.Reason, "" };
                    GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.E_Sig, AuditEventCategory.EsigAttempt,
                        AuditEventSeverity.None,
                        lines, "", Guid.NewGuid(), "Signature");
                }
            }
            catch (Exception)
            {
                // If writing the success entry throws, a second entry is attempted that identifies
                // the experiment by Id instead of by name.
                string label = $"Experiment {Experiment.Id}.";
                var lines = new List<string> { label, message.Reason, "" };
                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.E_Sig, AuditEventCategory.EsigAttempt,
                    AuditEventSeverity.None,
                    lines, "", Guid.NewGuid(), "Signature");
            }
            finally
            {
                // The finally block runs for every outcome, so the subscription is always removed
                // and the dialog always closes with an OK result.
                EventAggregator.GetEvent<PubSubEvent<IExperimentSignedEvent>>().Unsubscribe(Handle);
                _dispatcherService.BeginInvoke(() => { CloseDialog("true"); });
            }
        }
    }
}
