/*
 * Builds a report of intensity-check diagnostics, assembling the whole document in RefreshContent.
 * For each measurement, the blob is deserialized and run through the extractor's UV, visible and
 * bias steps. The resulting spectra are plotted together, and the per-check results go into a data
 * grid and a general info grid, all titled with a pass or fail status. After every measurement is
 * handled, the signature log is added when it is both requested and supported; otherwise the page
 * count is updated.
 */
using DataVectorInterfaces;

using OxyPlot.Wpf;

using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Utilities;

using Prism.Events;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class DiagnosticsIntensityReportViewModel : BaseReportTemplateViewModel
    {

        #region "Construction"
        public DiagnosticsIntensityReportViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient,
                                                   ISignatureEngineClient signatureEngineClient)
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {

        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Runs the UV, visible and bias extraction on the first measurement, and switches off the
        /// properties and overlay options.
        /// </summary>
        protected override void PrepareData()
        {
            this.CanShowProperties = false;
            Dictionary<string, string> dict = this.FirstDatum?.Blob.DeserializeToDictionary();
            var processor = new IntensityCheckResultsExtractor(false, dict)
            {
                CurrentMeasurement = this.Data.First()
            };
            var measurementTime = new DateTime(this.FirstDatum.DateTime);
            processor.ProcessUV();
            processor.ProcessVisible();
            processor.ProcessBias();

            this.CanOverlaySpectra = false;

        }
        /// <summary>
        /// Replaces the report document and clears the page, grid and data grid state before
        /// rebuilding, so nothing is appended to earlier content. Each measurement then adds a plot
        /// and two result grids, depending on ShowSpectra and ShowTable.
        /// </summary>
        public override void RefreshContent()
        {
            this.Report = new FixedDocument();
            this.CurrentPage = null;
            this.CurrentGrid = null;
            this.DataGrid = null;

            foreach (MeasurementTO measurement in this.Data)
            {
                Dictionary<string, string> dict = measurement?.Blob.DeserializeToDictionary();
                var processor = new IntensityCheckResultsExtractor(false, dict)
                {
                    CurrentMeasurement = measurement
                };
                var measurementTime = new DateTime(measurement.DateTime);
                // The blob must contain a "WorkflowArgs" entry; the Dictionary indexer throws
                // KeyNotFoundException otherwise.
                var wfArgsJson = dict["WorkflowArgs"].DeserializeFromString<Dictionary<string, string>>();

                IntensityCheckSpectralData uvDisplayData = processor.ProcessUV();
                IntensityCheckSpectralData visDisplayData = processor.ProcessVisible();
                IntensityCheckSpectralData biasDisplayData = processor.ProcessBias();
                processor.GetResultsInfo();

                // A check that yielded no data adds no spectrum.
                var lst = new List<IDataVector>();
                if (uvDisplayData?.DataVector != null)
                {
                    lst.Add(uvDisplayData.DataVector);
                }
                if (visDisplayData?.DataVector != null)
                {
                    lst.Add(visDisplayData.DataVector);
                }
                if (biasDisplayData?.DataVector != null)
                {
                    lst.Add(biasDisplayData.DataVector);
                }

                // The status is passed unless any of the bias, UV or visible statuses differs from
                // "pass", ignoring case. UV "PASS", visible "Pass" and bias "fail" give failed.
                string strStatus = $"{measurement.ExperimentName} - {Strings.strPassed}";

                var pedestalResult = processor.GetResultsInfo();
                if (!pedestalResult.BiasStatus.Equals("pass", StringComparison.OrdinalIgnoreCase) ||
                    !pedestalResult.UvStatus.Equals("pass", StringComparison.OrdinalIgnoreCase) ||
                    !pedestalResult.VisStatus.Equals("pass", StringComparison.OrdinalIgnoreCase))
                {
                    strStatus = $"{measurement.ExperimentName} - {Strings.strFailed}";
                }
                // A measurement whose three checks all gave no data vector adds neither a plot nor
                // tables, whatever ShowTable says.
                if (lst.Count > 0)
                {
                    if (this.ShowSpectra)
                    {
                        // All the available spectra of the measurement go into one plot, titled
                        // with the status.
                        OxyPlot.PlotModel oxyModel = ReportHelper.GeneratePlot(lst, true);

                        var plotView = new OxyPlot.Wpf.PlotView();
                        plotView.Model = oxyModel;

                        plotView.IsEnabled = false;
                        plotView.Margin = new System.Windows.Thickness(30);

                        ReportHelper.AppendPlot(ref this._report, ref this.CurrentPage,
                                                ref this.CurrentGrid, strStatus, plotView);
                    }

                    if (this.ShowTable)
                    {

                        // Each non-null check result adds one row to the pedestal result list, in
                        // UV, visible, bias order. A check whose data vector was null still adds a
                        // row, provided another check produced a vector.
                        if (uvDisplayData != null)
                        {
                            var item = new PedestalIntensityCheckResultsItem();
                            item.Details = uvDisplayData.Details;
                            item.SampleName = uvDisplayData.SampleName;
                            item.Status = uvDisplayData.Status;
                            item.MeasurementTime = uvDisplayData.MeasurementTime;
                            pedestalResult.ResultList.Add(item);
                        }

                        if (visDisplayData != null)
                        {
                            var item = new PedestalIntensityCheckResultsItem();
                            item.Details = visDisplayData.Details;
                            item.SampleName = visDisplayData.SampleName;
                            item.Status = visDisplayData.Status;
                            item.MeasurementTime = visDisplayData.MeasurementTime;
                            pedestalResult.ResultList.Add(item);
                        }

                        if (biasDisplayData != null)
                        {
                            var item = new PedestalIntensityCheckResultsItem();
                            item.Details = biasDisplayData.Details;
                            item.SampleName = biasDisplayData.SampleName;
                            item.Status = biasDisplayData.Status;
                            item.MeasurementTime = biasDisplayData.MeasurementTime;
                            pedestalResult.ResultList.Add(item);
                        }

                        // The results table is appended before the general info grid, both under
                        // the status title.
                        this.DataGrid = this.GenerateDataGrid(pedestalResult);
                        if (this.DataGrid != null)
                        {
                            ReportHelper.AppendTable(ref this._report, strStatus, this.DataGrid);
                        }

                        Grid pedestalResultGrid = GenerateGrid(pedestalResult, nameof(ResourceStrings.IcGeneralInfoGrid));
                        if (pedestalResultGrid != null)
                        {
                            ReportHelper.AppendInfo(ref this._report, strStatus,
                                                    pedestalResultGrid);
                        }
                    }
                }
            }




            // The signature log is added only when both the display option and the report's
            // capability are set; otherwise the page count is updated here.
            if (this.ShowSignatures && this.HasSignatureDisplay)
            {
                this.ShowSignatureLog();
            }
            else
            {
                this.UpdatePageCount();
            }
        }
        #endregion

        #region "Helpers"
        /// <summary>
        /// Binds the IcResultDataGrid view resource to the results; nameof makes the resource key
        /// equal to that ResourceStrings member's name.
        /// </summary>
        System.Windows.Controls.DataGrid GenerateDataGrid(PedestalIntensityCheckResultsInfo bindableData)
        {
            var dataGrid = this.View.FindResource(nameof(ResourceStrings.IcResultDataGrid)) as DataGrid;
            dataGrid.DataContext = bindableData;
            return dataGrid;
        }

        Grid GenerateGrid(PedestalIntensityCheckResultsInfo bindableData, string strResources)
        {
            var grid = this.View.FindResource(strResources) as Grid;
            grid.DataContext = bindableData;
            return grid;
        }
        #endregion
     
    }
}
