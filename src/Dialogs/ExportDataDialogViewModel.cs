/*
 * Drives the export dialog: when opened it reads the experiments passed in, ORs each one's format
 * bitmask from ExportFormatMask to decide which format checkboxes are shown, and proposes a
 * timestamped folder under the user's Personal folder. The Export command validates the folder,
 * turns checked-and-shown boxes into GlobalSettings flags, sets Total for the progress bar and, if
 * policy demands it, asks for an electronic signature before running DataExporter. Processed grows
 * with each IFileExportedEvent. When the exporter reports completion the dialog closes and a
 * confirmation is shown. Checkbox choices live in static fields, so they carry over to the next
 * dialog instance.
 */
namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    using NServiceKit.Text;
    using Pegasus.Client.Core.Domain.Exporter;
    using Pegasus.Client.Core.Infrastructure;
    using Pegasus.Client.Core.Infrastructure.Services;
    using Pegasus.Client.Core.Messaging;
    using Pegasus.Client.Core.Resources.Localization;
    using Pegasus.Common.Contracts.Application.InstrumentTO;
    using Pegasus.Common.Contracts.BaseDefinitions;
    using Pegasus.Common.Contracts.DataEngine;
    using Pegasus.Common.Contracts.DataEngine.TransferObjects;
    using Pegasus.Common.Contracts.MeasureEngine.TransferObjects.Config;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Mvvm;
    using Prism.Services.Dialogs;
    using SecurityInterfaces;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    public class ExportDataDialogViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Static backing for the checkbox choices: each Export* getter copies its static value
        /// into the instance field, so a box ticked in one dialog is still ticked the next time the
        /// dialog opens.
        /// </summary>
        private static bool _exportTblTsvChecked;
        private static bool _exportIndividualTsvChecked;
        private static bool _exportTsvChecked;
        private static bool _exportResTsvChecked;
        private static bool _exportNEDChecked;
        private static bool _exportDeconChecked;
        private static bool _exportSqlChecked;
        /// <summary>
        /// OR of the ExportFormatMask values of all experiments being exported; bits 1, 2, 4, 8, 16
        /// and 32 map to the six Show* flags in UpdateFormatsOnUi.
        /// </summary>
        private int _supportedFormatMask;
        private readonly IDataEngineClient _dataEngineClient;
        private readonly ISignatureEngineClient _signatureEngineClient;
        private readonly IFolderBrowserDialogService _folderBrowserDialogService;
        private readonly IDialogService _dialogService;
        private DelegateCommand _exportCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _saveAsCommand;
        private bool _isFailed;
        private string _errorMessage;
        private string _savePath;
        private string _experimentName;
        private bool _exportTblTsv;
        private bool _exportIndividualTsv;
        private bool _exportNED;
        private bool _exportDnaRnaDecon;
        private bool _exportResTsv;
        private bool _exportTsv;
        private bool _isExporting;
        private IEventAggregator _eventAggregator;
        private bool _showExportCompleteDataTsv;
        private bool _showExportIndividualTsv;
        private bool _showExportSpectrumDataTsv;
        private bool _showExportDataTableTsv;
        private bool _showExportExperimentFile;
        private bool _exportSql;
        private bool _showExportLCExperimentFile;
        private int _total;
        private int _processed;
        private bool _isVisiable;

        public ExportDataDialogViewModel(
        IDataEngineClient dataEngineClient,
        IFolderBrowserDialogService folderBrowserDialogService,
        IEventAggregator eventAggregator,
        DialogService dialogService,
        ISignatureEngineClient signatureEngineClient)
        {
            _dataEngineClient = dataEngineClient;
            _folderBrowserDialogService = folderBrowserDialogService;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;
            _signatureEngineClient = signatureEngineClient;

            // Clears the Excel flag for every new dialog, since Export never sets it and it lives
            // in shared GlobalSettings.
            GlobalSettings.ExportExcel = false;
            IsVisiable = false;
            // The handler of IFileExportedEvent should be subscribed in the constructor instead of OnDialogOpened because the event is published
            // earlier than OnDialogOpened method is called.
            eventAggregator.GetEvent<PubSubEvent<IFileExportedEvent>>().Subscribe(HandleFileExportedEvent);

        }

        /// <summary>
        /// The handler of IFileExportedEvent;
        /// </summary>
        /// <param name="obj"></param>
        private void HandleFileExportedEvent(IFileExportedEvent obj)
        {
            // Each exported file adds one step; with Total set in Export, 3 experiments in 2
            // formats give Total 6, so the bar is full after six events.
            Processed++;
        }
        /// <summary>
        /// Created lazily on first read so that the property setters below can call
        /// RaiseCanExecuteChanged on the same instance the view binds to.
        /// </summary>
        public DelegateCommand ExportCommand => _exportCommand ?? (_exportCommand = new DelegateCommand(Export, CanExport));
        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(Cancel));

        public DelegateCommand SaveAsCommand => _saveAsCommand ?? (_saveAsCommand = new DelegateCommand(SaveAs));

        public bool IsFailed
        {
            get => _isFailed;
            set => SetProperty(ref _isFailed, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public string SavedPath
        {
            get => _savePath;
            set => SetProperty(ref _savePath, value);
        }

        public string ExperimentName
        {
            get => _experimentName;
            set => SetProperty(ref _experimentName, value);
        }
        public List<ExperimentDetails> ExperimentDetails { get; set; }

        public bool ExportTblTsv
        {
            // The assignment keeps the instance field in step with the static value, so
            // SetProperty in the setter compares against the current choice.
            get => _exportTblTsv = _exportTblTsvChecked;
            set
            {
                // The static is written first so that the choice is remembered even if SetProperty
                // sees no change.
                _exportTblTsvChecked = value;
                SetProperty(ref _exportTblTsv, value);
                // Export becomes enabled or disabled as soon as any box is ticked or cleared.
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ExportIndividualTsv
        {
            get => _exportIndividualTsv = _exportIndividualTsvChecked;
            set
            {
                _exportIndividualTsvChecked = value;
                SetProperty(ref _exportIndividualTsv, value);
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ExportNED
        {
            get => _exportNED = _exportNEDChecked;
            set
            {
                _exportNEDChecked = value;
                SetProperty(ref _exportNED, value);
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ExportDnaRnaDecon
        {
            // Shares the static choice with no other box, but at export time it is gated by the
            // same ShowExportExperimentFile flag as ExportNED.
            get => _exportDnaRnaDecon = _exportDeconChecked;
            set
            {
                _exportDeconChecked = value;
                SetProperty(ref _exportDnaRnaDecon, value);
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ExportResTsv
        {
            get => _exportResTsv = _exportResTsvChecked;
            set
            {
                _exportResTsvChecked = value;
                SetProperty(ref _exportResTsv, value);
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ExportTsv
        {
            get => _exportTsv = _exportTsvChecked;
            set
            {
                _exportTsvChecked = value;
                SetProperty(ref _exportTsv, value);
                ExportCommand.RaiseCanExecuteChanged();
            }
        }
        public bool IsExporting
        {
            get => _isExporting;
            set
            {
                // Only refreshes the Export command's can-execute state; while true, CanExport
                // returns false, so the command cannot start a second export.
                _isExporting = value;
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ShowExportCompleteDataTsv
        {
            get => _showExportCompleteDataTsv;
            set => SetProperty(ref _showExportCompleteDataTsv, value);
        }

        public bool ShowExportIndividualTsv
        {
            get => _showExportIndividualTsv;
            set => SetProperty(ref _showExportIndividualTsv, value);
        }

        public bool ShowExportSpectrumDataTsv
        {
            get => _showExportSpectrumDataTsv;
            set => SetProperty(ref _showExportSpectrumDataTsv, value);
        }

        public bool ShowExportDataTableTsv
        {
            get => _showExportDataTableTsv;
            set => SetProperty(ref _showExportDataTableTsv, value);
        }

        public bool ShowExportExperimentFile
        {
            get => _showExportExperimentFile;
            set => SetProperty(ref _showExportExperimentFile, value);
        }

        public bool ExportSql
        {
            get => _exportSql = _exportSqlChecked;
            set
            {
                _exportSqlChecked = value;
                SetProperty(ref _exportSql, value);
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ShowExportLCExperimentFile
        {
            get => _showExportLCExperimentFile;
            set => SetProperty(ref _showExportLCExperimentFile, value);
        }

        /// <summary>
        /// Has a side effect: when security is on and the PreventExportToInstrumentDataFile policy
        /// is true, reading this clears the remembered ExportSql choice as well as returning false.
        /// Without security it is always true.
        /// </summary>
        public bool EnableExportSql
        {
            get
            {
                if (!GlobalSettings.HasNoSecurity)
                {
                    var ret = !GlobalSettings.SecurityService.GetBooleanPolicyValue("options PreventExportToInstrumentDataFile");
                    if(!ret)
                    {
                        ExportSql = false;
                    }
                    return ret;
                }
                return true;
            }
        }

        public int Total
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }
        public int Processed
        {
            get => _processed;
            set => SetProperty(ref _processed, value);
        }
        public bool IsVisiable
        {
            get => _isVisiable;
            set => SetProperty(ref _isVisiable, value);
        }

        /// <summary>
        /// Dialog title from the localized resource strings.
        /// </summary>
        public string Title => Strings.Export;


        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Maps an application type to the formats it supports. 63 sets all six bits; 31 sets bits
        /// 1 to 16 (no LC experiment file); 56 is 8+16+32, so diagnostics types show only the data
        /// table, experiment file and LC experiment file options.
        /// </summary>
        public Dictionary<string, int> ExportFormatMask { get; } = new Dictionary<string, int>
        {
            {"UVVis", 63},
            {"Chemometrics", 31},
            {"Customs", 63},
            {"NucleicAcid", 63},
            {"DiagnosticsPV", 56},
            {"DiagnosticsIntensityCheck", 56},
            {"DiagnosticsCamera", 56},
            { "ProteinA280",63},
            { "ProteinA205",63},
            { "ProteinsAndLabels",63},
            { "ProteinBCA",63},
            {"MicroArray",63}
        };

        /// <summary>
        /// Raised through RaiseRequestClose; the dialog service closes the dialog when it fires.
        /// </summary>
        public event Action<IDialogResult> RequestClose;


        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {

            // Resets per-export state, because the static checkbox choices are the only things
            // meant to survive between openings.
            IsExporting = false;
            IsFailed = false;
            Processed = 0;

            // The caller must pass the list under the key "ExperimentDetails";
            // SetSupportedFormatMask iterates it, so it has to be present here.
            ExperimentDetails = parameters.GetValue<List<ExperimentDetails>>(nameof(ExperimentDetails));

            // Must run before UpdateFormatsOnUi, which reads the mask this computes.
            SetSupportedFormatMask();

            UpdateFormatsOnUi();

            SavedPath = GetDefaultSavedFolder();
        }

        private void UpdateFormatsOnUi()
        {
            // Only ever turns flags on; a format not in the mask keeps its default false and its
            // checkbox stays hidden.
            if ((_supportedFormatMask & 1) == 1)
            {
                ShowExportCompleteDataTsv = true;
            }

            if ((_supportedFormatMask & 2) == 2)
            {
                ShowExportIndividualTsv = true;
            }

            if ((_supportedFormatMask & 4) == 4)
            {
                ShowExportSpectrumDataTsv = true;
            }


            if ((_supportedFormatMask & 8) == 8)
            {
                ShowExportDataTableTsv = true;
            }

            if ((_supportedFormatMask & 16) == 16)
            {
                ShowExportExperimentFile = true;
            }

            if ((_supportedFormatMask & 32) == 32)
            {
                ShowExportLCExperimentFile = true;
            }
        }

        /// <summary>
        /// Tries ApplicationMajorType first and falls back to ApplicationType. Experiments matching
        /// neither key add nothing. For example UVVis (63) with DiagnosticsPV (56) gives 63, while
        /// DiagnosticsPV alone gives 56.
        /// </summary>
        private void SetSupportedFormatMask()
        {
            _supportedFormatMask = 0;
            foreach (var experimentDetail in ExperimentDetails)
            {

                var formatMask = 0;
                if (!ExportFormatMask.TryGetValue(experimentDetail.ApplicationMajorType, out formatMask))
                    if (!ExportFormatMask.TryGetValue(experimentDetail.ApplicationType, out formatMask))
                        continue;

                _supportedFormatMask |= formatMask;
            }
        }

        private void ResetExportSetting()
        {
            GlobalSettings.ExportExcel = false;

            GlobalSettings.ExportIndividualTsv = false;
            GlobalSettings.ExportTsv = false;
            GlobalSettings.ExportResTsv = false;
            GlobalSettings.ExportTblTsv = false;
            GlobalSettings.ExportSql = false;
        }

        private bool CanExport()
        {
            // Counts checked boxes whether or not their format is shown, so a remembered choice
            // for a hidden format still enables the button; Export then drops it through the Show*
            // gates.
            return  !IsExporting && (ExportTsv || ExportIndividualTsv || ExportTblTsv || ExportResTsv || ExportNED || ExportDnaRnaDecon || ExportSql);
        }

        private void Export()
        {
            // Stops before any settings change if the folder cannot be found or created;
            // ValidateSavePath has already set the error text.
            if (!ValidateSavePath(SavedPath))
                return;

            // A format is exported only if it is both checked and shown for these experiments; a
            // hidden but remembered checkbox is ignored.
            GlobalSettings.ExportTblTsv = ExportTblTsv && ShowExportCompleteDataTsv;
            GlobalSettings.ExportIndividualTsv = ExportIndividualTsv && ShowExportIndividualTsv;
            GlobalSettings.ExportTsv = ExportTsv && ShowExportSpectrumDataTsv;
            GlobalSettings.ExportResTsv = ExportResTsv && ShowExportDataTableTsv;
            GlobalSettings.ExportNed = ExportNED && ShowExportExperimentFile;
            GlobalSettings.ExportDnaRnaDecon = ExportDnaRnaDecon && ShowExportExperimentFile;
            GlobalSettings.ExportSql = ExportSql && ShowExportLCExperimentFile;

            if(ExperimentDetails != null)
            {
                // Counts the formats that will really be written, so Total matches the number of
                // IFileExportedEvent messages expected.
                int formatNum = 0;
                if (GlobalSettings.ExportTblTsv)
                {
                    formatNum += 1;
                }
                if (GlobalSettings.ExportTsv)
                {
                    formatNum += 1;
                }
                if (GlobalSettings.ExportResTsv)
                {
                    formatNum += 1;
                }
                if (GlobalSettings.ExportIndividualTsv)
                {
                    formatNum += 1;
                }
                if (GlobalSettings.ExportNed)
                {
                    formatNum += 1;
                }
                if (GlobalSettings.ExportDnaRnaDecon)
                {
                    formatNum += 1;
                }
                if (GlobalSettings.ExportSql)
                {
                    formatNum += 1;
                }

                // Total is experiments times formats; for example 4 experiments with the spectrum
                // and data table TSVs give 8.
                Total = ExperimentDetails.Count() * formatNum;
            }

            IsExporting = true;
            Processed = 0;
            IsVisiable = true;

            // Only when security is enabled and the ForceSignExporting policy is true is a
            // signature required; a failed or cancelled signature undoes the progress state and
            // nothing is exported.
            if (!GlobalSettings.HasNoSecurity && GlobalSettings.SecurityService.GetBooleanPolicyValue("options ForceSignExporting") && !ShowSignDialogAndReturn())
            {
                IsExporting = false;
                IsVisiable = false;
                return;
            }

            // Only the measurement and spectrum flags are passed directly; the other formats are
            // read from the GlobalSettings values set above.
            var dataExporter = new DataExporter {Experiments = ExperimentDetails, LocalPath = SavedPath, ExportMeasurementData = GlobalSettings.ExportTblTsv, ExportSpectrumData = GlobalSettings.ExportTsv};

            GlobalSettings.IsAutoExport = false;
            // The completion callback sleeps on a background task, then marshals both the close
            // and the confirmation to the UI thread, closing first so the confirmation does not
            // appear over the export dialog.
            dataExporter.Export(() =>
            {
                Task.Factory.StartNew(() =>
                {
                    // add 1s delay to make the progressbar reaches 100%.
                    Thread.Sleep(1000);

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        RaiseRequestClose(new DialogResult(ButtonResult.None));
                    }));

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        _dialogService.ShowExportConfirmation(SavedPath);
                    }));
                });
            });

            // Log
            var description = string.Format("Export Experiment: " +ExperimentDetails[0].ExperimentName + " to files.");
            // These audit lines use the first experiment's name, so ExperimentDetails must hold at
            // least one item at this point.
            var descriptions = new List<string>
            {
               description,
               string.Empty,
               "Export Experiment:" + ExperimentDetails[0].ExperimentName + " to files.",
            };
            var reason = string.Format("Export Experiment:" + ExperimentDetails[0].ExperimentName + " to files.");
            // Records the export in the audit trail as a data-change event with a fresh
            // correlation id.
            GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.ExportData, AuditEventCategory.DataChanged, AuditEventSeverity.Informational,
                                           descriptions, reason, Guid.NewGuid(), "Export");
        }

        /// <summary>
        /// Shows the signature dialog with reason "Export". The result is read right after
        /// ShowSignDialog returns, so it reflects the callback only if the service has invoked it
        /// by then.
        /// </summary>
        private bool ShowSignDialogAndReturn()
        {

            var parameters = new DialogParameters { { "Reason", "Export" } };

            var signed = false;
            _dialogService.ShowSignDialog(parameters, result => signed = SignDialogCallback(result));
            return signed;
        }

        /// <summary>
        /// Succeeds only when the sign dialog returns VerifyResult true: the first experiment is
        /// then signed under the returned username and reason, with a default reason if none was
        /// returned. A cancel is audited as a failed transaction, and every non-verified outcome
        /// returns false.
        /// </summary>
        private bool SignDialogCallback(IDialogResult result)
        {
            bool verifyResult = false;
            if (result.Parameters.TryGetValue("VerifyResult", out verifyResult) && verifyResult)
            {
                string reason = "Export - the record has been exported";
                string username = string.Empty;
                reason = result.Parameters.TryGetValue<string>("ReasonString", out var reasonString) ? reasonString : reason;
                result.Parameters.TryGetValue<string>("Username", out username);
                SignData(ExperimentDetails[0].ExperimentId, username, reason);
                return true;
            }

            if (result.Result == ButtonResult.Cancel)
            {

                var description = string.Format("The signature for expertment {0} is cancelled.", this.ExperimentDetails[0].ExperimentId);
                var descriptions = new List<string> { description, "", "" };

                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.ExportData, AuditEventCategory.TransactionFailed, AuditEventSeverity.Informational,
                                descriptions, "", Guid.NewGuid(), "Signature");
            }
            return false;
        }


        private void SignData(Guid ExperimentId, string Signer, string Reason)
        {
            _signatureEngineClient.SignExperiment(ExperimentId, Signer, Reason);
            // Handle is subscribed for each signature and unsubscribes itself in its finally
            // block, so each signing gets one handled reply.
            _eventAggregator.GetEvent<PubSubEvent<IExperimentExportEvent>>().Subscribe(Handle);
        }

        /// <summary>
        /// On a successful IExperimentExportEvent shows a notification on the UI thread and audits
        /// the signature; an unsuccessful reply is not reported. An exception while doing so is
        /// audited as an export failure instead of being thrown.
        /// </summary>
        private void Handle(IExperimentExportEvent message)
        {
            try
            {

                if (message.IsSucceeded)
                {
                    Extensions.RunOnUI(() =>
                    {
                        _dialogService.ShowNotification(Strings.VerifySignedMethod, Strings.SuccessfullySignedExperiment);
                    });
                    var description = string.Format("Experiment export " + ExperimentDetails[0].ExperimentName + " was signed.");
                    var descriptions = new List<string> { description, message.Reason, "" };

                    GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.SignatureSucceeded, AuditEventCategory.ESignature, AuditEventSeverity.Informational,
                                descriptions, "", Guid.NewGuid(), "Signature");
                }
            }
            catch (Exception e)
            {
                var description = string.Format("Experiment export signned failed.");
                var descriptions = new List<string> { description, message.Reason, "" };

                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.ExportFailed, AuditEventCategory.TransactionFailed, AuditEventSeverity.Informational,
                                descriptions, "", Guid.NewGuid(), "Signature");
            }
            finally
            {
                _eventAggregator.GetEvent<PubSubEvent<IExperimentExportEvent>>().Unsubscribe(Handle);
            }
        }

        /// <summary>
        /// Handles an IExperimentsSignedEvent the same way as Handle, but shows a "Sign failed."
        /// message box when the signing did not succeed, and unsubscribes itself afterwards.
        /// </summary>
        private void HandleExperimentsSignedEvent(IExperimentsSignedEvent message)
        {
            try
            {
                if (message.IsSucceeded)
                {
                    Extensions.RunOnUI(() =>
                    {
                        _dialogService.ShowNotification(Strings.VerifySignedMethod, Strings.SuccessfullySignedExperiment);
                    });
                    var description = string.Format("The imported experiments were signed");
                    var descriptions = new List<string> { description, message.Reason, "" };

                    GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.ExportData, AuditEventCategory.ESignature, AuditEventSeverity.Informational,
                                descriptions, "", Guid.NewGuid(), "Signature");

                }
                else
                {
                    Extensions.RunOnUI(() =>
                    {
                        MessageBoxWPF.Show("Sign failed.");
                    });
                }

            }
            catch (Exception e)
            {

                var description = string.Format("Signature for the imported experiments was failed");
                var descriptions = new List<string> { description, message.Reason, "" };

                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.ImportDataFileSignFiled, AuditEventCategory.TransactionFailed, AuditEventSeverity.Informational,
                                descriptions, "", Guid.NewGuid(), "Signature");
            }
            finally
            {
                _eventAggregator.GetEvent<PubSubEvent<IExperimentsSignedEvent>>().Unsubscribe(HandleExperimentsSignedEvent);
            }
        }


        /// <summary>
        /// Creates the folder if it is missing. Any exception from the file system, including a
        /// null or malformed path, marks the dialog as failed with a localized message and returns
        /// false.
        /// </summary>
        private bool ValidateSavePath(string savePath)
        {
            IsFailed = false;
            try
            {
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                return true;
            }
            catch (Exception)
            {
                IsFailed = true;
                ErrorMessage = Strings.InvalidFolderPathPleaseCheckYourSelectedPath;
                return false;
            }
        }

        private void Cancel()
        {
            // Cancels the shared token and closes the dialog with an empty result.
            _cancellationTokenSource.Cancel(false);

            RaiseRequestClose(new DialogResult());
        }
        private void RaiseRequestClose(IDialogResult dialogResult)
        {
            // Clearing IsExporting before the close re-enables the Export command should the same
            // instance be shown again.
            IsExporting = false;
            RequestClose?.Invoke(dialogResult);
        }

        private void SaveAs()
        {
            var savedPath = _folderBrowserDialogService.OpenFolderBrowserDialog();

            // An empty or null result from the folder browser, such as when it is cancelled,
            // leaves the current path unchanged.
            SavedPath = string.IsNullOrEmpty(savedPath) ? SavedPath : savedPath;
        }

        /// <summary>
        /// when export dialog view show, the default save path will be
        /// My Documents\yy-MM-dd HHmm
        /// </summary>
        /// <returns></returns>
        private string GetDefaultSavedFolder()
        {
            // The folder need not exist yet; ValidateSavePath creates it at export time.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DateTime.Now.ToString("yy-MM-dd HHmm"));
        }

    }
}
