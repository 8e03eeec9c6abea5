/*
 * Builds a printable fixed-page report for a set of measurements and shows it in a modal view.
 * ViewReportTemplate stores the measurements, lets a subclass fill the selectable columns through
 * PrepareData, puts the default columns first and calls RefreshContent. RefreshContent rebuilds
 * the whole document each time a display option changes. Spectra plots are laid out here, and
 * table and method sections come from subclass overrides. The signature log is appended later,
 * when a handler subscribed on the event aggregator receives the verification reply; the
 * page-count labels are refreshed after the last section, either directly or from that handler on
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DataVectorInterfaces;
using DataVectorOperations;
using CommonServiceLocator;
using NServiceKit.Text;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Infrastructure.Services;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.DataEngine;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Utilities;
using Pegasus.Common.Constants;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using SecurityInterfaces;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class BaseReportTemplateViewModel : BindableBase, IReportTemplate
    {
        protected readonly IDataEngineClient DataEngineClient;
        protected readonly IEventAggregator EventAggregator;
        protected readonly ISignatureEngineClient SignatureEngineClient;

        /// <summary>
        /// Layout state shared between AppendPlot calls; RefreshContent sets these to null so a
        /// rebuild does not reuse the previous document's page or grid.
        /// </summary>
        protected FixedPage CurrentPage;
        protected Grid CurrentGrid;
        protected DataGrid DataGrid;
        protected ReportTemplateView View;

        private ObservableCollection<ReportColumnValue> _columns = new ObservableCollection<ReportColumnValue>();
        private bool _showSpectra = true;
        private bool _overlaySpectra = true;
        private bool _showMethod = true;
        private bool _showSignatures = true;
        private bool _canOverlaySpectra = true;
        private bool _notCameraDiagnostic = true;
        private string _selectedAdded;
        /// <summary>
        /// Kept as a protected field as well as a property because the ReportHelper append methods
        /// take it by ref; the Report setter raises the change notification when a new document is
        /// assigned.
        /// </summary>
        protected FixedDocument _report;
        private bool _canShowMethod;
        private bool _canShowProperties;
        private bool _showTable = true;
        private bool _showExtraColumns;
        private string _reportPageCount;
        private ObservableCollection<string> _reportPages;

        /// <summary>
        /// Spectra, method and table sections start enabled and subclass constructors may switch
        /// them off; the signature section is offered only when the global settings do not report
        /// that security is absent.
        /// </summary>
        public BaseReportTemplateViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient,
            ISignatureEngineClient signatureEngineClient)
        {
            CloseCommand = new DelegateCommand(CloseView);
            PrintCommand = new DelegateCommand<FrameworkElement>(Print);
            _report = new FixedDocument();
            DataEngineClient = dataEngineClient;
            EventAggregator = eventAggregator;
            SignatureEngineClient = signatureEngineClient;

            HasSpectraDisplay = true;
            HasMethodDisplay = true;
            HasTableDisplay = true;
            HasSignatureDisplay = !GlobalSettings.HasNoSecurity;
        }

        /// <summary>
        /// Runs the routed Print command against the passed element, then records a printing audit
        /// event named after the first measurement's experiment; FirstDatum is only set by
        /// ViewReportTemplate, so a report must have been opened first.
        /// </summary>
        private void Print(FrameworkElement element)
        {
            ApplicationCommands.Print.Execute(null, element);

            var reasonForPrint = "Print Experiment: " + FirstDatum.ExperimentName + ".";
            var audit = new List<string>
            {
                reasonForPrint,
                string.Empty,
                "Print Experiment:" + FirstDatum.ExperimentName + "."
            };

            var description = "Print Experiment:" + FirstDatum.ExperimentName + ".";
            GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.PrintingReport, AuditEventCategory.UserAction, AuditEventSeverity.Information, audit, description, Guid.NewGuid(), "Print");
        }

        public ObservableCollection<ReportColumnValue> Columns
        {
            get => _columns;
            set => SetProperty(ref _columns, value);
        }

        public string SelectedAdded
        {
            get => _selectedAdded;
            set => SetProperty(ref _selectedAdded, value);
        }

        public FixedDocument Report
        {
            get => _report;
            set => SetProperty(ref _report, value);
        }

        /// <summary>
        /// Each display toggle rebuilds the whole report in its setter, even when SetProperty finds
        /// the value unchanged.
        /// </summary>
        public bool ShowSpectra
        {
            get => _showSpectra;
            set
            {
                SetProperty(ref _showSpectra, value);
                RefreshContent();
            }
        }

        public bool OverlaySpectra
        {
            get => _overlaySpectra;
            set
            {
                SetProperty(ref _overlaySpectra, value);
                RefreshContent();
            }
        }

        public bool ShowMethod
        {
            get => _showMethod;
            set
            {
                SetProperty(ref _showMethod, value);
                RefreshContent();
            }
        }

        public bool ShowSignatures
        {
            get => _showSignatures;
            set
            {
                SetProperty(ref _showSignatures, value);
                RefreshContent();
            }
        }

        public bool CanOverlaySpectra
        {
            get => _canOverlaySpectra;
            set => SetProperty(ref _canOverlaySpectra, value);
        }

        public bool NotCameraDiagnostic
        {
            get => _notCameraDiagnostic;
            set => SetProperty(ref _notCameraDiagnostic, value);
        }

        public bool CanShowMethod
        {
            get => _canShowMethod;
            set => SetProperty(ref _canShowMethod, value);
        }

        public bool CanShowProperties
        {
            get => _canShowProperties;
            set => SetProperty(ref _canShowProperties, value);
        }

        public bool ShowTable
        {
            get => _showTable;
            set
            {
                SetProperty(ref _showTable, value);
                RefreshContent();
            }
        }

        public bool ShowExtraColumns
        {
            get => _showExtraColumns;
            set => SetProperty(ref _showExtraColumns, value);
        }

        public string ReportPageCount
        {
            get => _reportPageCount;
            set => SetProperty(ref _reportPageCount, value);
        }

        public ObservableCollection<string> ReportPages
        {
            get => _reportPages;
            set => SetProperty(ref _reportPages, value);
        }

        public DelegateCommand<FrameworkElement> PrintCommand { get; }

        /// <summary>
        /// Holds extra-column choices (label and selected flag) so column lists rebuilt later can
        /// keep them; CopyExtraColumns fills it and ViewReportTemplate clears it.
        /// </summary>
        protected ObservableCollection<ExtraColumnValue> ExtraColumnsHolder = new ObservableCollection<ExtraColumnValue>();

        protected readonly Dictionary<string, string> PropertyLookup = ReportHelper.PropertyLookup;

        protected readonly List<string> DefaultProperties = ReportHelper.DefaultProperties;

        protected List<int> AbsorbanceWavelengths = new List<int>();

        protected List<MeasurementTO> Data = new List<MeasurementTO>();

        /// <summary>
        /// A null list is replaced by an empty one, so code iterating AbsorbanceWavelengths never
        /// meets null.
        /// </summary>
        public void SetAbsorbanceWavelengths(List<int> absorbanceWavelengths)
        {
            AbsorbanceWavelengths = absorbanceWavelengths ?? new List<int>();
        }

        /// <summary>
        /// The holder is cleared for each column that has extra columns, so only the last such
        /// column in Columns order is kept; if no column has any, the holder keeps its earlier
        /// content.
        /// </summary>
        public void CopyExtraColumns()
        {
            foreach (var item in Columns)
            {
                if (item.ExtraColumns.Count > 0)
                {
                    ExtraColumnsHolder.Clear();
                    foreach (var column in item.ExtraColumns)
                        ExtraColumnsHolder.Add(column);
                }
            }
        }

        /// <summary>
        /// Loads the measurements and opens the report as a modal dialog owned by the main window;
        /// ShowDialog does not return until the view is closed.
        /// </summary>
        public void ViewReportTemplate(List<MeasurementTO> data)
        {
            // Written through their fields, so no property-change notification is raised for these
            // two.
            _notCameraDiagnostic = true;
            _canShowProperties = true;

            // Cleared before PrepareData so a subclass building extra columns starts from default
            // selections instead of choices left from an earlier report.
            ExtraColumnsHolder.Clear();

            // With no measurements the method returns before a view is created, so no dialog
            // opens.
            if (data == null || data.Count == 0)
                return;

            View = new ReportTemplateView(this) { Owner = Application.Current.MainWindow };

            Data = data;
            Columns.Clear();
            // PrepareData, the default selection and the reordering run only when the first item
            // is not null; otherwise Columns stays empty.
            FirstDatum = Data.First();
            if (FirstDatum != null)
            {
                PrepareData();

                // set default values
                foreach (var col in Columns)
                {
                    if (DefaultProperties.Contains(col.Key))
                        col.Selected = true;
                }

                // sort items that should come first
                var tempColumns = new List<ReportColumnValue>(Columns);
                Columns.Clear();

                // Moves default properties to the front in DefaultProperties order and appends the
                // rest in their earlier order; with defaults [B, A] and columns [A, C, B] the
                // result is [B, A, C]. Defaults with no matching column are skipped.
                foreach (var property in DefaultProperties)
                {
                    if (tempColumns.Any(x => x.Key == property))
                    {
                        var col = tempColumns.Find(x => x.Key == property);
                        tempColumns.Remove(col);
                        Columns.Add(col);
                    }
                }

                Columns.AddRange(tempColumns);
            }

            RefreshContent();

            // Pages are fitted one across in the viewer before the dialog is shown.
            View.PrintDocumentViewer.FitToMaxPagesAcross(1);
            View.ShowDialog();
        }

        /// <summary>
        /// Default for reports without their own columns: hides the properties option and turns off
        /// overlay. Overrides that do not call this keep those options as they are.
        /// </summary>
        protected virtual void PrepareData()
        {
            _canShowProperties = false;
            CanOverlaySpectra = false;
        }

        /// <summary>
        /// Headers placed while GenerateDataGrid builds grids; ProcessSelectedColumn adds to it and
        /// GenerateDataGrid clears it at the end, so it only spans one call.
        /// </summary>
        protected List<string> CurrentColumnHeaders = new List<string>();

        protected MeasurementTO FirstDatum;

        protected string SubType;

        protected bool HasSpectraDisplay { get; set; }

        protected bool HasTableDisplay { get; set; }

        protected bool HasMethodDisplay { get; set; }

        protected bool HasSignatureDisplay { get; set; }

        /// <summary>
        /// Rows per table page and signature entries per signature page; the first signature page
        /// holds one entry fewer because the verification status shares it.
        /// </summary>
        protected static int NumRowsOnPage = 21;
        protected static int NumSignaturesOnPage = 12;

        public virtual void ShowMoreColumns()
        {
        }

        /// <summary>
        /// Builds a new document and appends the enabled sections in a fixed order: spectra, table,
        /// method, then signatures. A section is added only when both the user toggle and the
        /// subclass's matching display flag are set.
        /// </summary>
        public virtual void RefreshContent()
        {
            Report = new FixedDocument();
            CurrentPage = null;
            CurrentGrid = null;
            DataGrid = null;

            if (ShowSpectra && HasSpectraDisplay)
            {
                ShowSpectraData();
            }
            if (ShowTable && HasTableDisplay)
            {
                ShowTableData();
            }
            if (ShowMethod && HasMethodDisplay)
            {
                ShowMethodData();
            }

            // The signature log is appended asynchronously and refreshes the page count itself, so
            // the count is set here only when no signature section is requested.
            if (ShowSignatures && HasSignatureDisplay)
            {
                ShowSignatureLog();
            }
            else
            {
                UpdatePageCount();
            }
        }

        /// <summary>
        /// Publishes the total page count and one label per page, using strPage for the first and
        /// strPages for the rest; three pages give "1 strPage", "2 strPages", "3 strPages" in their
        /// localized forms.
        /// </summary>
        protected void UpdatePageCount()
        {
            var pageCountStrings = new List<string>();
            ReportPageCount = string.Format(Strings.ReportPageCount, _report.Pages.Count);

            for (var i = 1; i <= _report.Pages.Count; i++)
            {
                string label = i == 1 ? Strings.strPage : Strings.strPages;
                pageCountStrings.Add(string.Format("{0} {1}", i, label));
            }

            ReportPages = new ObservableCollection<string>(pageCountStrings);
        }

        /// <summary>
        /// In overlay mode every measurement's sample vector goes into one plot labelled with the
        /// first measurement's experiment name; otherwise each measurement gets its own plot
        /// labelled with its experiment and sample name. Plots are disabled so they are not
        /// interactive in the report.
        /// </summary>
        private void ShowSpectraData()
        {
            var label = string.Empty;
            if (OverlaySpectra)
            {
                //Get list of data vector to plot
                var dataVectors = new List<IDataVector>();
                foreach (var measurement in Data)
                {
                    var data = new SpectralDataInfo();
                    SpectralDataHelper.ExtractSampleSpectralData(measurement, data);
                    //add only samples
                    dataVectors.Add(data.DataVector);
                    if (string.IsNullOrEmpty(label))
                    {
                        label = measurement.ExperimentName + " : " + Strings.RSamples;
                    }
                }

                var model = ReportHelper.GeneratePlot(dataVectors, false);
                var plot = new OxyPlot.Wpf.PlotView
                {
                    Model = model,
                    IsEnabled = false,
                    Margin = new Thickness(30)
                };
                // Document, page and grid are passed by reference, so whatever page and grid
                // AppendPlot leaves in them are used by the next plot.
                ReportHelper.AppendPlot(ref _report, ref CurrentPage, ref CurrentGrid, label, plot);
            }
            else
            {
                foreach (var md in Data)
                {
                    var data = new SpectralDataInfo();
                    SpectralDataHelper.ExtractSampleSpectralData(md, data);
                    var model = ReportHelper.GeneratePlot(new List<IDataVector> { data.DataVector }, false);
                    var plot = new OxyPlot.Wpf.PlotView
                    {
                        Model = model,
                        IsEnabled = false,
                        Margin = new Thickness(30)
                    };

                    label = md.ExperimentName + " : " + data.SampleName;

                    ReportHelper.AppendPlot(ref _report, ref CurrentPage, ref CurrentGrid, label, plot);
                }
            }
        }

        protected virtual void ShowTableData()
        {
        }

        protected virtual void ShowMethodData()
        {
        }

        /// <summary>
        /// Asks the signature engine to verify the first measurement's experiment; the result is
        /// not returned here but delivered to Handle through the event aggregator. Data must not be
        /// empty.
        /// </summary>
        protected void ShowSignatureLog()
        {
            var experimentGuid = Data.First().ExperimentId;

            //Verify electronic signature
            // An earlier request still awaiting its reply keeps its subscription; it is dropped so
            // only one reply appends the signature log.
            EventAggregator.GetEvent<PubSubEvent<IExperimentVerifiedEvent>>().Unsubscribe(Handle);
            EventAggregator.GetEvent<PubSubEvent<IExperimentVerifiedEvent>>().Subscribe(Handle);
            SignatureEngineClient.VerifyExperiment(experimentGuid);
        }

        /// <summary>
        /// Builds the signature log from the verification reply and appends it on the UI thread. It
        /// unsubscribes first so later verification events do not append the log again.
        /// </summary>
        private void Handle(IExperimentVerifiedEvent message)
        {
            EventAggregator.GetEvent<PubSubEvent<IExperimentVerifiedEvent>>().Unsubscribe(Handle);

            var signatures = message.ElectronicSignature.Signatures;
            var signatureGroups = new List<string>();
            var label = Strings.SignatureLog;

            var builder = new StringBuilder();
            // With null or no signatures a single group holding only the not-signed text is added.
            if (signatures != null && signatures.Any())
            {
                // The first group starts with the verification status of the last signature and
                // then lists at most NumSignaturesOnPage - 1 (11) signatures.
                builder.Append(message.ElectronicSignature.LastSignature.IsValid
                    ? Strings.VerifySuccessful
                    : Strings.NotSigned);
                builder.Append("\n\n");

                //add signature content
                if (signatures.Count <= NumSignaturesOnPage - 1)
                {
                    foreach (var item in signatures)
                    {
                        builder.Append(Strings.ReasonForSignature + item.Reason + "\n");
                        builder.Append(Strings.SignOn + item.SignAt + "\n");
                        builder.Append(Strings.SignerName + item.Signer + "\n\n");
                    }
                }
                else
                {
                    for (var i = 0; i < NumSignaturesOnPage - 1; i++)
                    {
                        builder.Append(Strings.ReasonForSignature + signatures[i].Reason + "\n");
                        builder.Append(Strings.SignOn + signatures[i].SignAt + "\n");
                        builder.Append(Strings.SignerName + signatures[i].Signer + "\n\n");
                    }
                }

                signatureGroups.Add(builder.ToString());

                //add on more pages if needed
                var index = 1;
                // Each further group takes the next NumSignaturesOnPage (12) signatures, starting
                // at index 11, 23, 35 and so on. With 30 signatures the first group holds 0 to 10,
                // the loop adds 11 to 22 and 23 to 29, then stops since 30 - 35 is negative; with
                // exactly 11 signatures no further group is made.
                while ((signatures.Count - (NumSignaturesOnPage * index - 1)) > 0)
                {
                    builder = new StringBuilder();
                    for (var i = NumSignaturesOnPage * index - 1;
                        i < NumSignaturesOnPage * (index + 1) - 1;
                        i++)
                    {
                        // Stops the last group at the end of the list, so it may be shorter than
                        // 12.
                        if (i >= signatures.Count)
                            break;

                        builder.Append(Strings.ReasonForSignature + signatures[i].Reason + "\n");
                        builder.Append(Strings.SignOn + signatures[i].SignAt + "\n");
                        builder.Append(Strings.SignerName + signatures[i].Signer + "\n\n");
                    }

                    index++;
                    signatureGroups.Add(builder.ToString());
                }
            }
            else
            {
                builder.Append(Strings.NotSigned);
                signatureGroups.Add(builder.ToString());
            }

            // The reply handler is not assumed to run on the UI thread, so the WPF blocks are
            // created and appended through the dispatcher service.
            var instance = ServiceLocator.Current.GetInstance<IDispatcherService>();
            instance.RunOnUI(() =>
            {
                for (var i = 0; i < signatureGroups.Count; i++)
                {
                    var block = new TextBlock
                    {
                        Text = signatureGroups[i],
                        FontSize = 15,
                        Foreground = new SolidColorBrush(Colors.Black),
                        Margin = new Thickness(30)
                    };
                    // Each group becomes its own text block, all under the same SignatureLog
                    // label.
                    ReportHelper.AppendSignature(ref _report, label, block);
                }

                // Counted only after the blocks are appended, since RefreshContent skipped the
                // count when signatures are shown.
                UpdatePageCount();
            });
        }

        public DelegateCommand CloseCommand { get; }

        /// <summary>
        /// View is null until ViewReportTemplate has created it.
        /// </summary>
        protected virtual void CloseView()
        {
            View.Close();
        }

        /// <summary>
        /// Adds one grid column for a standard property. The binding path is the PropertyLookup key
        /// whose label equals the item's label, the last match winning when several keys share it.
        /// Returning false tells GenerateDataGrid to start a new grid; in that case neither the
        /// column nor its header is recorded.
        /// </summary>
        protected virtual bool ProcessSelectedColumn(DataGrid dataGrid, ReportColumnValue item)
        {
            var propertyLabel = item.Label;
            var column = new DataGridTextColumn
            {
                Header = propertyLabel,
                Foreground = new SolidColorBrush(Colors.Black),
                Width = item.ColumnWidth
            };
            foreach (var kvp in PropertyLookup)
            {
                if (kvp.Value == propertyLabel)
                    column.Binding = new Binding(kvp.Key ?? "");
            }

            // With a MaxWidth of 700, existing widths summing to 620 and a new width of 105, 725
            // exceeds 700 and false is returned.
            if (dataGrid.Columns.Sum(r => r.Width.Value) + column.Width.Value > dataGrid.MaxWidth)
            {
                return false;
            }

            dataGrid.Columns.Add(column);
            CurrentColumnHeaders.Add(propertyLabel);

            return true;
        }

        /// <summary>
        /// Splits the selected columns, in Columns order, over as many grids as the page width
        /// needs and fills every grid with the same rows, so a wide table appears as several
        /// narrower tables showing different columns of the same items.
        /// </summary>
        protected List<DataGrid> GenerateDataGrid(List<SpectralDataInfo> data)
        {
            var dataGrids = new List<DataGrid>();

            var paginator = _report.DocumentPaginator;
            // The page width less 24 matches the left and right grid margins of 12.
            double maxWidth = paginator.PageSize.Width - 24;

            DataGrid dataGrid = new DataGrid
            {
                Style = Application.Current.FindResource("PcReportDataGridStyle") as Style,
                Margin = new Thickness(12, 30, 12, 30),
                MaxWidth = maxWidth,
                IsEnabled = false
            };

            foreach (var item in Columns)
            {
                if (item.Selected)
                {
                    if (!ProcessSelectedColumn(dataGrid, item))
                    {
                        //generate another grid for remaining columns
                        dataGrids.Add(dataGrid);
                        // When a column does not fit, the full grid is kept and a new one starts
                        // with the first entry of Columns, whether selected or not, followed by
                        // the column that did not fit.
                        dataGrid = new DataGrid
                        {
                            Style = Application.Current.FindResource("PcReportDataGridStyle") as Style,
                            Margin = new Thickness(12, 30, 12, 30),
                            MaxWidth = maxWidth,
                            IsEnabled = false
                        };

                        //add first column to the new grid 
                        ProcessSelectedColumn(dataGrid, Columns.First());
                        //then add the current
                        ProcessSelectedColumn(dataGrid, item);
                    }
                }
                else
                {
                    var propertyLabel = item.Label;
                    // An unselected column whose label matches the UvVisAbsorbance or
                    // QuantResultValues entry sets ShowExtraColumns to false.
                    if (propertyLabel == PropertyLookup["UvVisAbsorbance"] || propertyLabel == PropertyLookup["QuantResultValues"])
                    {
                        ShowExtraColumns = false;
                    }
                }
            }

            // Cleared for the next call once all columns are placed; the last, partly filled grid
            // is added after the loop.
            CurrentColumnHeaders.Clear();
            dataGrids.Add(dataGrid);

            foreach (var item in data)
            {
                foreach (var grid in dataGrids)
                {
                    grid.Items.Add(item);
                }
            }

            return dataGrids;
        }

        /// <summary>
        /// Reads the workflow arguments of the last measurement of type Sample: its Blob is
        /// deserialized to a dictionary and the WorkflowArgs entry, a serialized string, is
        /// deserialized to a string dictionary. Null is returned when that entry is missing or any
        /// step throws, including when no Sample measurement exists, since Last throws then.
        /// </summary>
        protected Dictionary<string, string> GetMeasurementSetting()
        {
            try
            {
                var workflowArgs =
                    Data.Last(m => m.MeasurementType == "Sample")
                        .Blob.DeserializeDictionaryFromBytes();
                if (!workflowArgs.ContainsKey("WorkflowArgs"))
                    return null;

                return TypeSerializer.DeserializeFromString<Dictionary<string, string>>((string) workflowArgs["WorkflowArgs"]);
            }
            catch
            {
                return null;
            }
        }
    }
}
