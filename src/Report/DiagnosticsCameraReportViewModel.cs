/*
 * Builds a report of camera image-check diagnostics. Each measurement that has a blob gets one
 * info grid, bound to its extracted image-check results and titled with the experiment name and a
 * passed or failed status.
 */
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Resources.Localization;

using Prism.Events;

using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Report
{
    public class DiagnosticsCameraReportViewModel : BaseReportTemplateViewModel
    {
        #region "Construction"
        /// <summary>
        /// The spectra and method sections are turned off for this report.
        /// </summary>
        public DiagnosticsCameraReportViewModel(IEventAggregator eventAggregator, IDataEngineClient dataEngineClient,
                                                    ISignatureEngineClient signatureEngineClient)
            : base(eventAggregator, dataEngineClient, signatureEngineClient)
        {
          
            this.HasSpectraDisplay = false;
            this.HasMethodDisplay = false;
        }

        #endregion

        #region "Methods"
        /// <summary>
        /// Only switches display options off; no columns or method data are prepared here.
        /// </summary>
        protected override void PrepareData()
        {
            this.CanShowProperties = false;
            this.CanOverlaySpectra = false;
            this.NotCameraDiagnostic = false;
        }


        protected override void ShowTableData()
        {
            var lst = this.Data;
            foreach (MeasurementTO measurement in lst)
            {
                if (measurement != null)
                {
                    if (measurement.Blob != null)
                    {
                        var dict = measurement.Blob.DeserializeToDictionary();
                        // The same deserialized dictionary feeds both the extractor, given the
                        // "PcModeDiagnosticsImageCheck" name, and ImageCheckResults, which
                        // supplies the pass flag.
                        var results = new ImageCheckResultsExtractor("PcModeDiagnosticsImageCheck", dict).Process();
                        var grid = this.GenerateGrid(results);
                        var imageCheckResults = new ImageCheckResults(dict);
                        // The status defaults to failed and becomes passed only when
                        // CompletionCodePass is true.
                        string strStatus = $"{measurement.ExperimentName} - {Strings.strFailed}";
                        if (imageCheckResults.CompletionCodePass)
                        {
                            strStatus = $"{measurement.ExperimentName} - {Strings.strPassed}";
                        }
                        if (grid != null)
                        {
                            ReportHelper.AppendInfo(ref this._report, strStatus, grid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds the CameraDiagnosticGrid view resource to the given results.
        /// </summary>
        Grid GenerateGrid(PedestalImageCheckResultsInfo bindableData)
        {
            var grid = this.View.FindResource("CameraDiagnosticGrid") as Grid;
            grid.DataContext = bindableData;
            return grid;
        }
        #endregion
    }
}
