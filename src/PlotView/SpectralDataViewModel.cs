/*
 * Turns a list of spectral records into line series on an OxyPlot model, and keeps a map from each
 * series back to its record. PopulateSeries is the central path: it either overlays every sample
 * plus any selected blanks, or plots only the selected rows, and then recolors, rescales and
 * redraws. Peak finding, legend renaming and series selection all rely on the shared
 * _seriesLookup, so the code that clears or refills it also re-queries OpenPeakFindCommand.
 * Changing IsOverlayMode rebuilds the series, while ResetAll and ClearPlotView empty the plot.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.CommonUI.PlotHelper;

namespace Pegasus.Client.Core.CommonUI.PlotView
{
    /// <summary>
    /// T limits the records to SpectralDataInfo types, so that the members used here are available:
    /// Id, SampleName, IsSample, DataVector and VectorIsValid.
    /// </summary>
    public class SpectralDataViewModel<T> : SpectralView where T : SpectralDataInfo
    {
        public ObservableCollection<T> SpectralDataList { get; } = new ObservableCollection<T>();

        /// <summary>
        /// Keys are the LineSeries instances built in the populate methods. The overlay path maps
        /// some series that it never adds to the plot, such as an invalid vector or an
        /// intensity-check record with an unrecognised name.
        /// </summary>
        private readonly Dictionary<Series, T> _seriesLookup = new Dictionary<Series, T>();

        public SpectralDataViewModel()
        {
            ToggleOverlayModeCommand = new Prism.Commands.DelegateCommand(ToggleOverlayMode);
            // Peak finding stays disabled until CanExecutePeakFind passes, so OpenPeakFind can
            // take an entry from the lookup.
            OpenPeakFindCommand = new Prism.Commands.DelegateCommand(OpenPeakFind, CanExecutePeakFind);
        }

        public override bool IsOverlayMode
        {
            // Overlay is reported only below 150 records. With exactly 150, this returns false
            // even when ShowSpectraOverlay is set.
            get => SpectralDataList.Count < 150 && ShowSpectraOverlay;
            set
            {
                // The value is compared with the stored flag, not with the getter, so an unchanged
                // value never triggers a rebuild.
                if (value == ShowSpectraOverlay) return;
                SetProperty(ref ShowSpectraOverlay, value, nameof(IsOverlayMode));
                OpenPeakFindCommand.RaiseCanExecuteChanged();

                // Rebuilding can reach this setter again: PopulateSeries sets IsOverlayMode to
                // false when more than one row is selected.
                ToggleOverlayMode();
            }
        }

        private void ToggleOverlayMode()
        {
            PopulateSeries();
        }

        private void DoAutoscale()
        {
            ViewModel.ResetAllAxes();
            ViewModel.InvalidatePlot(false);
        }

        private void FormatYAxis()
        {
            // The dialog opens with the axis's current visible range. The first argument is false
            // here and true for the horizontal axis.
            var formatAxisViewModel = new FormatAxisViewModel(false, VerticalAxis.ActualMinimum, VerticalAxis.ActualMaximum);
            formatAxisViewModel.ShowFormatAxisDialogCommand.Execute();

            var min = formatAxisViewModel.AxisMin;
            var max = formatAxisViewModel.AxisMax;
            // Reversed bounds are swapped before zooming. Entries of 10 and 2 zoom to 2..10.
            if (formatAxisViewModel.AxisMin > formatAxisViewModel.AxisMax)
            {
                min = formatAxisViewModel.AxisMax;
                max = formatAxisViewModel.AxisMin;
            }
            VerticalAxis.Zoom(min, max);
            ViewModel.InvalidatePlot(false);
        }

        private void FormatXAxis()
        {
            var formatAxisViewModel = new FormatAxisViewModel(true, HorizontalAxis.ActualMinimum, HorizontalAxis.ActualMaximum);
            formatAxisViewModel.ShowFormatAxisDialogCommand.Execute();

            var min = formatAxisViewModel.AxisMin;
            var max = formatAxisViewModel.AxisMax;
            if (formatAxisViewModel.AxisMin > formatAxisViewModel.AxisMax)
            {
                min = formatAxisViewModel.AxisMax;
                max = formatAxisViewModel.AxisMin;
            }
            HorizontalAxis.Zoom(min, max);
            ViewModel.InvalidatePlot(false);
        }

        public bool CanExecutePeakFind()
        {
            // Returns true only when at least one series is mapped and the latest populate pass
            // did not flag a blank.
            return _seriesLookup.Count > 0 && !BlankSelected;
        }

        private void OpenPeakFind()
        {
            var peakFindViewModel = new PeakFindViewModel();
            // With no series selected, it uses the first lookup entry in dictionary order, which
            // needs the non-empty lookup that CanExecutePeakFind requires.
            peakFindViewModel.ViewPeakFindCommand.Execute(SelectedSeries == null ? _seriesLookup.First().Value : _seriesLookup[SelectedSeries]);
        }

        protected override void SelectData()
        {
            // The base selection runs only when there is at least one record to plot.
            if (SpectralDataList == null || SpectralDataList.Count == 0) return;

            base.SelectData();

            PopulateSeries();
            ViewModel.ResetAllAxes();
            RedrawPlot(true);
        }

        private void PopulateAndOverlayAllSeries(IList<T> selectedBlanks)
        {
            // Crosshairs stay on only while no blanks are selected.
            CrossHairsEnabled = selectedBlanks.Count == 0;
            foreach (var spectralData in SpectralDataList.ToList())
            {
                LineSeries series = GetLineSeriesFromDv(spectralData.DataVector);
                series.Tag = spectralData.Id;
                series.Title = spectralData.SampleName;
                // Don't add blanks, they must have been selected
                if (selectedBlanks.Contains(spectralData) && !spectralData.IsSample)
                {
                    AddSeries(series);
                    BlankSelected = true;
                    _seriesLookup[series] = spectralData;
                    continue;
                }

                if (!spectralData.IsSample)
                {
                    continue;
                }

                // These flags are rewritten for each sample, so their final values depend on the
                // last record processed. For example, a blank followed by a sample leaves
                // BlankSelected false.
                BlankSelected = false;
                IsIntensityCheck = false;

                switch (spectralData)
                {
                    case IntensityCheckSpectralData _:
                        {
                            // Intensity-check lines are colored by sample name. A name that
                            // matches none of the three is mapped but not drawn.
                            if (spectralData.SampleName == Strings.UV)
                            {
                                AddSeries(series, ChartConstants.GreenLine);
                            }
                            else if (spectralData.SampleName == Strings.Visible)
                            {
                                AddSeries(series, ChartConstants.OrangeLine);
                            }
                            else if (spectralData.SampleName == Strings.strBias)
                            {
                                AddSeries(series, ChartConstants.UnselectedBlueLine);
                            }
                            IsIntensityCheck = true;
                            break;
                        }
                    default:
                        {
                            if (spectralData.VectorIsValid)
                            {
                                AddSeries(series);
                            }
                            break;
                        }
                }
                _seriesLookup[series] = spectralData;
            }
        }

        private void PopulateSeriesWithSelectedRows(IList<T> selectedSpectralDataRows)
        {
            foreach (var spectralData in selectedSpectralDataRows)
            {
                LineSeries series = GetLineSeriesFromDv(spectralData.DataVector);
                // Crosshairs turn off only if every selected row is named "Blank". The value is
                // the same on each pass.
                CrossHairsEnabled = !selectedSpectralDataRows.All(i => i.SampleName == "Blank");
                series.Tag = spectralData.Id;
                series.Title = spectralData.SampleName;
                AddSeries(series);
                _seriesLookup[series] = spectralData;
                OpenPeakFindCommand.RaiseCanExecuteChanged();
                // The last row decides BlankSelected. For CustomSpectralData, its own IsBlank
                // replaces the IsSample test.
                BlankSelected = !spectralData.IsSample;
                if (spectralData is CustomSpectralData)
                {
                    CustomSpectralData customSpectralData = spectralData as CustomSpectralData;
                    BlankSelected = customSpectralData.IsBlank;
                }
            }
        }

        public void ClearPlotView()
        {
            // Empties the lookup, colors, series and annotations, then rescales and redraws an
            // empty plot.
            _seriesLookup.Clear();
            OpenPeakFindCommand.RaiseCanExecuteChanged();
            SeriesColors.Clear();
            SeriesHoverColors.Clear();

            ViewModel.Series.Clear();
            ViewModel.Annotations.Clear();

            SelectedSeries = null;

            foreach (var series in ViewModel.Series)
            {
                var lineSeries = series as LineSeries;
                lineSeries.Color = GetSeriesColor(series);
            }

            ViewModel.ResetAllAxes();
            RedrawPlot(true);
        }

        public void PopulateSeries()
        {
            if (SpectralDataList == null || SpectralDataList.Count == 0) return;

            // The records are snapshotted so the queries below all see the same list.
            List<T> dataList = SpectralDataList.ToList();

            List<T> selectedSpectralDataRows = dataList.Where(sample => SelectedSpectralRowIds.Contains(sample.Id)).ToList();

            List<T> selectedBlanks = dataList.Where(sample => SelectedSpectralRowIds.Contains(sample.Id) && !sample.IsSample).ToList();
            // Going through the setter can run a nested PopulateSeries in single-row mode before
            // this call continues.
            if (selectedSpectralDataRows.Count > 1)
            {
                IsOverlayMode = false;
            }

            // Shortcut for when the plotted series already match the overlay: each sample is
            // mapped, each mapped record is still listed and is a sample or a selected blank, and
            // each selected blank is mapped. In that case only the highlighted series changes.
            if (IsOverlayMode &&
                SpectralDataList.All(x => _seriesLookup.ContainsValue(x) || x.IsSample == false) &&
                _seriesLookup.All(x => SpectralDataList.Contains(x.Value) && (selectedBlanks.Contains(x.Value) || x.Value.IsSample) ) &&
                selectedBlanks.All(x => _seriesLookup.ContainsValue(x)))
            {
                if (selectedSpectralDataRows.Count == 1)
                {
                    // A single selected row highlights its existing series rather than redrawing.
                    SelectedSeries = _seriesLookup.Keys.First(x => _seriesLookup[x] == selectedSpectralDataRows[0]);
                }
                return;
            }

            // A full rebuild starts from an empty lookup, plot and color cache, so no stale series
            // survive.
            _seriesLookup.Clear();
            OpenPeakFindCommand.RaiseCanExecuteChanged();
            SeriesColors.Clear();
            SeriesHoverColors.Clear();

            ViewModel.Series.Clear();
            ViewModel.Annotations.Clear();
            SelectedSeries = null;

            if (IsOverlayMode)
            {
                PopulateAndOverlayAllSeries(selectedBlanks);
            }
            else
            {
                PopulateSeriesWithSelectedRows(selectedSpectralDataRows);
            }
            // Re-queried once the lookup and BlankSelected describe the new series.
            OpenPeakFindCommand.RaiseCanExecuteChanged();

            // Colors are assigned after all series exist, so GetSeriesColor sees the complete set.
            foreach (var series in ViewModel.Series)
            {
                var lineSeries = series as LineSeries;
                lineSeries.Color = GetSeriesColor(series);
            }

            ViewModel.ResetAllAxes();
            RedrawPlot(true);
        }

        public void UpdateLegend(T spectralDataInfo, string sampleName)
        {
            // The record must currently have a series, or First throws. Records are matched by
            // reference.
            var series = _seriesLookup.Keys.First(x => _seriesLookup[x] == spectralDataInfo);
            series.Title = sampleName;
        }

        public void ResetAll()
        {
            ViewModel.Series.Clear();
            _seriesLookup.Clear();
            OpenPeakFindCommand.RaiseCanExecuteChanged();
            SeriesColors.Clear();
            SeriesHoverColors.Clear();
            ViewModel.ResetAllAxes();
            ViewModel.Annotations.Clear();
            ViewModel.InvalidatePlot(true);
            // If the overlay flag was set, the setter rebuilds the series from SpectralDataList,
            // after the clearing above.
            IsOverlayMode = false;
            IsHistoryOrDiagnosticMode = false;
        }
    }
}
