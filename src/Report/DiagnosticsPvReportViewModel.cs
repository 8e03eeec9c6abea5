/*
 * Builds a diagnostics report as a WPF FixedDocument from the measurements in Data. PrepareData
 * reads only FirstDatum and turns off the property and spectra overlay options. RefreshContent
 * rebuilds the report from scratch each time. When there is at least one measurement, it first
 * adds a trend chart of deviation results and a sample/time table. It then adds, for every
 * measurement, a spectrum plot headed passed or failed and a result table, according to
 * ShowSpectra and ShowTable. It ends with either the signature log or a page-count update. Every
 * measurement's Blob is decoded into a string dictionary that must hold a WorkflowArgs entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Client.Utilities;
using DataStorage.SharedObjects.Enums;
using DataVectorInterfaces;
using NServiceKit.Text;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Utilities;
using Prism.Events;

namespace Pegasus.Client.Core.CommonUI.Report
{
    /// <summary>
    /// Defines the <see cref="DiagnosticsPvReportViewModel" />
    /// </summary>
    public class DiagnosticsPvReportViewModel : BaseReportTemplateViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsPvReportViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The eventAggregator<see cref="IEventAggregator"/></param>
        /// <param name="dataEngineClient">The dataEngineClient<see cref="IDataEngineClient"/></param>
        /// <param name="signatureEngineClient">The signatureEngineClient<see cref="ISignatureEngineClient"/></param>
        public DiagnosticsPvReportViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient, ISignatureEngineClient signatureEngineClient)
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
        }

        /// <summary>
        /// The PrepareData
        /// </summary>
        protected override void PrepareData()
        {
            // This report type hides the property selection and, below, the spectra overlay,
            // whatever FirstDatum holds.
            CanShowProperties = false;

            var specData = FirstDatum.ToCustomSpectralData();
            var blobDict = SerializationExtension.DeserializeFromBytes<Dictionary<string, string>>(FirstDatum.Blob);
            var resultItemsExtractor = new PerformanceResultsExtractor(blobDict);
            // The blob is a serialized string dictionary; indexing it with "WorkflowArgs" throws
            // KeyNotFoundException when that entry is absent, so such a blob fails here before
            // CanOverlaySpectra is set.
            var workflowArgsDict = SerializationExtension.DeserializeFromString<Dictionary<string, string>>(blobDict["WorkflowArgs"]);
            CanOverlaySpectra = false;
        }

        /// <summary>
        /// RefreshContent
        /// </summary>
        public override void RefreshContent()
        {
            // Each refresh starts a new document and clears the page, grid and table fields, so
            // nothing from an earlier refresh is appended to.
            Report = new FixedDocument();
            CurrentPage = null;
            CurrentGrid = null;
            DataGrid = null;

            // The trend section is built only when there is at least one measurement; with none,
            // the later loop adds nothing either.
            if (Data.Count > 0)
            {
                // Two star rows split the section 40/60: the trend chart goes in row 0 and the
                // sample table in row 1.
                var gridMeasurements = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) }
                    }
                };
                var plotModelTrend = ChartObjectFactory.CreateCustomCurvePlotModel(OxyColor.FromArgb(0xFF, 0x34, 0x45, 0x50), OxyColor.FromArgb(0xFF, 0xF6, 0xF7, 0xF7));
                plotModelTrend.Background = OxyColors.White;
                plotModelTrend.PlotAreaBackground = OxyColors.White;
                plotModelTrend.Axes[0].Title = Resources.Localization.Strings.AbsorbanceDeviation;
                plotModelTrend.Axes[1].Title = Resources.Localization.Strings.MeasurementNo;
                // The measurement-number axis is capped at 10.5, half a step past 10.
                plotModelTrend.Axes[1].Maximum = 10.5;
                // index starts at the last measurement's position and is passed by ref to every
                // GetAnalysisResults call, so the scatter series receive whatever value those
                // calls leave in it, not necessarily Data.Count - 1.
                var index = Data.Count - 1;

                var dataGrid = new DataGrid();
                var nameColumn = new DataGridTextColumn()
                {
                    Header = Resources.Localization.Strings.csvSampleName,
                    Binding = new System.Windows.Data.Binding("SampleName")
                };
                dataGrid.Columns.Add(nameColumn);
                var timeColumn = new DataGridTextColumn()
                {
                    Header = Resources.Localization.Strings.MeasurementTime,
                    Binding = new System.Windows.Data.Binding("MeasurementTime")
                };
                dataGrid.Columns.Add(timeColumn);

                for (var i = 0; i < Data.Count; i++)
                {
                    // Every measurement is decoded so its table row can be added, but only the
                    // last one's analysis results feed the chart.
                    var blobDict = SerializationExtension.DeserializeFromBytes<Dictionary<string, string>>(Data[i].Blob);
                    var resultItemsExtractor = new PerformanceResultsExtractor(blobDict);

                    var resultItemsDict = resultItemsExtractor.GetAnalysisResults(ref index);
                    // One scatter series is added per result pair of the last measurement; a null
                    // dictionary adds no series.
                    if (i == Data.Count - 1 && resultItemsDict != null)
                    {
                        foreach (var pair in resultItemsDict)
                        {
                            var scatterSeries = PlotModelHelper.GetDeviationScatterSeries(pair.Key, pair.Value, index);
                            // The Contains check keeps an equal series from being added twice, and
                            // the plot is invalidated with updated data after each pair so the new
                            // series is drawn.
                            if (!plotModelTrend.Series.Contains(scatterSeries))
                            {
                                plotModelTrend.Series.Add(scatterSeries);
                            }

                            plotModelTrend.InvalidatePlot(true);
                        }
                    }

                    var workflowArgsDict = SerializationExtension.DeserializeFromString<Dictionary<string, string>>(blobDict["WorkflowArgs"]);
                    // Rows are the spectral data objects themselves, shown through the SampleName
                    // and MeasurementTime bindings; a null result adds no row.
                    var specData = resultItemsExtractor.GetSpectraData(workflowArgsDict);
                    if (specData != null)
                    {
                        // The stored DateTime is a tick count, turned into a DateTime with the
                        // single-argument constructor.
                        specData.MeasurementTime = new DateTime(Data[i].DateTime);
                        dataGrid.Items.Add(specData);
                    }
                }

                var plotViewTrend = new OxyPlot.Wpf.PlotView()
                {
                    Model = plotModelTrend,
                    IsEnabled = false,
                    Margin = new Thickness(30.0)
                };
                dataGrid.Margin = new Thickness(30.0);
                // Application.FindResource throws when the PcReportDataGridStyle key is missing;
                // the as cast yields null only when the resource is not a Style.
                dataGrid.Style = Application.Current.FindResource("PcReportDataGridStyle") as Style;
                dataGrid.IsEnabled = false;

                gridMeasurements.Children.Add(plotViewTrend);
                gridMeasurements.Children.Add(dataGrid);
                Grid.SetRow(plotViewTrend, 0);
                Grid.SetRow(dataGrid, 1);

                ReportHelper.AppendInfo(ref _report, Resources.Localization.Strings.strMeasurementCurve, gridMeasurements);
            }

            foreach (var measurementTO in Data)
            {
                var blobDict = SerializationExtension.DeserializeFromBytes<Dictionary<string, string>>(measurementTO.Blob);
                var resultItemsExtractor = new PerformanceResultsExtractor(blobDict);
                var workflowArgsDict = SerializationExtension.DeserializeFromString<Dictionary<string, string>>(blobDict["WorkflowArgs"]);
                var specData = resultItemsExtractor.GetSpectraData(workflowArgsDict);
                // The header defaults to passed and becomes failed only when a result exists and
                // its PassFailStatus is not exactly "pass": a null result reads as passed, while
                // "Pass" reads as failed.
                var header = $"{measurementTO.ExperimentName} - {Resources.Localization.Strings.strPassed}";
                var result = resultItemsExtractor.GetResultsInfo();
                if (result != null && result.PassFailStatus != "pass")
                {
                    header = $"{measurementTO.ExperimentName} - {Resources.Localization.Strings.strFailed}";
                }

                // A measurement without spectral data gets neither plot nor table, even when
                // ShowTable is set.
                if (specData != null)
                {
                    specData.MeasurementTime = new DateTime(measurementTO.DateTime);
                    if (ShowSpectra)
                    {
                        var plotModelSpectrum = ReportHelper.GeneratePlot(specData.SpectrumVectors.ToList(), false);

                        var plotView = new OxyPlot.Wpf.PlotView()
                        {
                            Model = plotModelSpectrum,
                            IsEnabled = false,
                            Margin = new Thickness(30.0)
                        };
                        // CurrentPage and CurrentGrid are passed by ref, so each plot continues
                        // from the state the previous AppendPlot left.
                        ReportHelper.AppendPlot(ref _report, ref CurrentPage, ref CurrentGrid, header, plotView);
                    }

                    if (ShowTable)
                    {
                        var analyteName = $"{measurementTO.ExperimentName} : {specData.SampleName}";
                        // DataGrid is overwritten for every measurement, so after the loop it
                        // refers to the last table made; a null grid skips the table.
                        DataGrid = GenerateDataGrid(resultItemsExtractor.GetResultsInfo());
                        if (DataGrid != null)
                        {
                            ReportHelper.AppendTable(ref _report, analyteName, DataGrid);
                        }
                    }
                }
            }

            // Signatures come last, after every measurement's spectra and tables; their reply
            // updates the page count, otherwise it is updated here.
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
        /// GenerateDataGrid
        /// </summary>
        /// <param name="bindableData">The bindableData<see cref="PerformanceResultsInfo"/></param>
        /// <returns>The <see cref="DataGrid"/></returns>
        private DataGrid GenerateDataGrid(PerformanceResultsInfo bindableData)
        {
            // View.FindResource throws when the PvResultDataGrid key is missing, so null is
            // returned only when the resource is not a DataGrid; otherwise the grid is bound to
            // the results through its DataContext.
            var dataGrid = View.FindResource("PvResultDataGrid") as DataGrid;
            if (dataGrid != null)
            {
                dataGrid.DataContext = bindableData;

                return dataGrid;
            }

            return null;
        }
    }
}
