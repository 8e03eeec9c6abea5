/*
 * Builds and drives an OxyPlot chart for spectral data vectors: it converts data vectors into line
 * series, gives each series a colour, and handles mouse and keyboard input for selecting,
 * hovering, crosshair tracking and rubber-band zooming. Theme colours come from WPF application
 * resources in the constructor, which also creates the plot model, axes and annotations that the
 * other members reuse. Selecting a series rebuilds the annotation list and then re-applies
 * PanIndex, which places the crosshairs and readout on that series. Redraws are batched through
 * IsDirty, which schedules a single InvalidatePlot. Subclasses supply extra trackers, overlay
 * behaviour and the SelectData hook.
 */
using DataVectorInterfaces;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using Pegasus.Client.Core.Resources.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Pegasus.Client.Core.Domain.Models.LIMS;
using Pegasus.Client.Core.Domain.Models.Visualization;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.Instrument.Methods.Runtime;
using Pegasus.Common.Extensions;
using Prism.Commands;
using Prism.Mvvm;
using HorizontalAlignment = OxyPlot.HorizontalAlignment;
using VerticalAlignment = OxyPlot.VerticalAlignment;

namespace Pegasus.Client.Core.CommonUI.PlotView
{
    public class SpectralView : BindableBase
    {

        #region Private Members
        /// <summary>
        /// Set on a mouse-down that misses every series while nothing is selected, and cleared on
        /// mouse-up; while it is set, mouse moves draw the zoom rectangle.
        /// </summary>
        bool _mouseDown;
        /// <summary>
        /// Becomes true on the first mouse move after such a press. It tells OnMouseUp that a drag
        /// happened, so it should zoom instead of treating the press as a plain click.
        /// </summary>
        bool _dragMode;
        /// <summary>
        /// Data coordinates from the last mouse move. They change the crosshair only when they
        /// differ, and OnMouseUp uses them as the far corner of the zoom.
        /// </summary>
        double _lastMouseX;
        /// <summary>
        /// Data coordinates of the press that started a zoom drag, used as the first corner passed
        /// to Axis.Zoom.
        /// </summary>
        double _firstMouseX;
        double _lastMouseY;
        double _firstMouseY;
        private bool _isVisible = true;

        private bool _isSeriesSelected;
        private bool _showCrossHairs;
        private bool _showLegend;
        private double _panIndex;
        /// <summary>
        /// Screen-space rectangle shown during a drag; it is replaced on every move that passes
        /// IsZoomValid.
        /// </summary>
        private OxyRect _zoomRect = OxyRect.Create(0, 0, 50, 50);
        private ScreenPoint _zoomPosStart = new ScreenPoint(0, 0);
        private ScreenPoint _zoomPosEnd = new ScreenPoint(0, 0);
        private Series _selectedSeries;
        private Series _hoveredSeries;
        /// <summary>
        /// A single selected row counts as a selection for IsSeriesSelected, even when
        /// SelectedSeries is null.
        /// </summary>
        private IList<Guid> _selectedSpectralRowIds = new List<Guid>();
        private readonly LineAnnotation _crossHairH;
        private readonly LineAnnotation _crossHairV;
        private readonly TextAnnotation _textAnnotation;
        private readonly TextAnnotation _hoverTextAnnotation;
        /// <summary>
        /// Backing field for IsOverlayMode. SelectedSeries runs SeriesSelectedCommand only when
        /// this is true.
        /// </summary>
        protected bool ShowSpectraOverlay = false;
        /// <summary>
        /// Set to true when an absorbance vector is loaded. While it is true, the crosshair lines
        /// are not added on selection. This class resets it to false only in the constructor.
        /// </summary>
        protected bool BlankSelected = false;
        protected bool IsIntensityCheck = false;
        /// <summary>
        /// Parallel to ViewModel.Series: entry i is the line colour for the series at index i. The
        /// indices line up only while every series is added through AddSeries.
        /// </summary>
        public List<OxyColor> SeriesColors = new List<OxyColor>();
        /// <summary>
        /// Hover colours, kept in the same order as SeriesColors and appended together with them in
        /// AddSeries.
        /// </summary>
        public List<OxyColor> SeriesHoverColors = new List<OxyColor>();
        public LinearAxis VerticalAxis;
        public LinearAxis HorizontalAxis;
        public DelegateCommand<Series> SeriesSelectedCommand;

        #endregion

        /// <summary>
        /// Serialises AddData, so concurrent callers build and add their series one at a time.
        /// </summary>
        private readonly object _dataLock = new object();

        #region Public Members
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                SetProperty(ref _isVisible, value);
            }
        }

        public bool IsSeriesSelected
        {
            get => _isSeriesSelected;
            set => SetProperty(ref _isSeriesSelected, value);
        }

        /// <summary>
        /// Setting this recomputes IsSeriesSelected before calling SelectData, so overrides of
        /// SelectData see the updated flag.
        /// </summary>
        public IList<Guid> SelectedSpectralRowIds
        {
            get { return _selectedSpectralRowIds; }
            set
            {
                SetProperty(ref _selectedSpectralRowIds, value);

                IsSeriesSelected = SelectedSeries != null || SelectedSpectralRowIds.Count == 1;
                SelectData();
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Each theme colour is looked up in the current WPF application's resources and keeps its
        /// fallback when no SolidColorBrush is found. This requires Application.Current to be set.
        /// </summary>
        public SpectralView()
        {
            BlankSelected = false;

            var pm = new PlotModel();
            var bg = ChartConstants.BackgroundColor;
            if (System.Windows.Application.Current.TryFindResource("PlotBackgroundColor") is System.Windows.Media.SolidColorBrush res)
            {
                bg = OxyColor.FromArgb(res.Color.A, res.Color.R, res.Color.G, res.Color.B);
            }

            var fg = ChartConstants.TextColor;
            if (System.Windows.Application.Current.TryFindResource("PlotNormalColor") is System.Windows.Media.SolidColorBrush pnc)
            {
                fg = OxyColor.FromArgb(pnc.Color.A, pnc.Color.R, pnc.Color.G, pnc.Color.B);
            }

            var margins = ChartConstants.Margins;

            var pcvc = OxyColors.Black;
            if (System.Windows.Application.Current.TryFindResource("PlotCrossHairVColor") is System.Windows.Media.SolidColorBrush pcvcres)
            {
                pcvc = OxyColor.FromArgb(pcvcres.Color.A, pcvcres.Color.R, pcvcres.Color.G, pcvcres.Color.B);
            }

            _crossHairV = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                Color = pcvc,
                StrokeThickness = 1.05,
                LineStyle = LineStyle.Solid
            };

            var pchvc = OxyColors.Black;
            if (System.Windows.Application.Current.TryFindResource("PlotCrossHairHColor") is System.Windows.Media.SolidColorBrush hchres)
            {
                pchvc = OxyColor.FromArgb(hchres.Color.A, hchres.Color.R, hchres.Color.G, hchres.Color.B);
            }

            _crossHairH = new LineAnnotation
            {
                Type = LineAnnotationType.Horizontal,
                Color = pchvc,
                StrokeThickness = 1.05,
                LineStyle = LineStyle.Solid
            };

            var ptac = OxyColors.Black;
            if (System.Windows.Application.Current.TryFindResource("PlotTextAnnotationForeground") is System.Windows.Media.SolidColorBrush ptacres)
            {
                ptac = OxyColor.FromArgb(ptacres.Color.A, ptacres.Color.R, ptacres.Color.G, ptacres.Color.B);
            }

            var ptabg = OxyColors.Transparent;
            if (System.Windows.Application.Current.TryFindResource("PlotTextAnnotationBackground") is System.Windows.Media.SolidColorBrush ptabgres)
            {
                ptabg = OxyColor.FromArgb(ptabgres.Color.A, ptabgres.Color.R, ptabgres.Color.G, ptabgres.Color.B);
            }

            // The readout label for the selected series. PanIndex moves it and fills in its text.
            _textAnnotation = new TextAnnotation
            {
                TextColor = ptac,
                TextHorizontalAlignment = HorizontalAlignment.Left,
                TextVerticalAlignment = VerticalAlignment.Bottom,
                Padding = new OxyThickness(8),
                Stroke = OxyColor.FromArgb(0, 255, 255, 255),
                StrokeThickness = 0,
                FontWeight = 700,
                Background = ptabg
            };

            // A separate label that shows the hovered series' title, so hovering does not
            // overwrite the selected series' readout.
            _hoverTextAnnotation = new TextAnnotation
            {
                TextColor = ptac,
                TextHorizontalAlignment = HorizontalAlignment.Left,
                TextVerticalAlignment = VerticalAlignment.Bottom,
                Padding = new OxyThickness(8),
                Stroke = OxyColor.FromArgb(0, 255, 255, 255),
                StrokeThickness = 0,
                FontWeight = 700,
                Background = ptabg
            };

            pm.PlotMargins = margins;
            pm.SubtitleFontSize = 16;
            pm.TitleColor = OxyColors.Red;
            pm.SubtitleColor = OxyColors.Pink;
            pm.Background = bg;
            pm.PlotAreaBackground = bg;
            pm.LegendTextColor = fg;
            pm.LegendFontSize = 12;
            pm.IsLegendVisible = true;
            pm.LegendOrientation = LegendOrientation.Horizontal;
            pm.LegendPosition = LegendPosition.TopLeft;
            pm.LegendPlacement = LegendPlacement.Outside;

            VerticalAxis = new LinearAxis()
            {
                Position = AxisPosition.Left,
                TextColor = fg,
                TitleColor = fg,
                AxisTitleDistance = 10,
                AxislineColor = fg,
                TicklineColor = fg,
                MajorTickSize = 8,
                TitleFontSize = 13.0,
                AxislineThickness = 1.5,
                AxislineStyle = LineStyle.Solid
            };
            pm.Axes.Add(VerticalAxis);

            HorizontalAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                TextColor = fg,
                TitleColor = fg,
                AxislineColor = fg,
                MajorTickSize = 8,
                TicklineColor = fg,
                TitleFontSize = 13.0,
                AxislineThickness = 1.5,
                AxislineStyle = LineStyle.Solid
            };
            pm.Axes.Add(HorizontalAxis);

            pm.PlotAreaBorderColor = bg;
            pm.PlotAreaBorderThickness = new OxyThickness(0, 0, 0, 0);
            // Left and right arrow keys are routed to OnKeyDown to step the crosshair.
            pm.KeyDown += OnKeyDown;

            // Create Model to hold onto PlotView
            ViewModel = pm;

            DoAutoscaleCommand = new DelegateCommand(DoAutoscale);
            FormatXAxisCommand = new DelegateCommand(FormatXAxis);
            FormatYAxisCommand = new DelegateCommand(FormatYAxis);

            // Assigned after ViewModel exists, because the ShowLegend setter writes to the plot
            // model and invalidates it.
            ShowLegend = true;
        }
        #endregion

        #region Public Props & Methds
        /// <summary>
        /// The field is assigned before any recolouring, so GetSeriesColor gives the newly selected
        /// series the selection colour and gives the previous one its ordinary colour again.
        /// </summary>
        public Series SelectedSeries
        {
            get => _selectedSeries;
            set
            {
                var oldSelectedSeries = _selectedSeries;
                _selectedSeries = value;

                if (_selectedSeries != null)
                {
                    var series = _selectedSeries as LineSeries;

                    if (series != null)
                    {
                        series.Color = GetSeriesColor(series);
                    }

                    if (SeriesSelectedCommand != null && IsOverlayMode)
                    {
                        SeriesSelectedCommand.Execute(_selectedSeries);
                    }


                    // Clearing removes every annotation, including trackers and guide lines added
                    // by subclasses, and then rebuilds only the crosshairs and readout.
                    ViewModel.Annotations.Clear();

                    if (ShowCrossHairs && !BlankSelected)
                    {
                        ViewModel.Annotations.Add(_crossHairH);
                        ViewModel.Annotations.Add(_crossHairV);
                    }

                    ViewModel.Annotations.Add(_textAnnotation);

                    // Re-assigning the current value makes the PanIndex setter move the crosshairs
                    // and readout onto the new series at the same X.
                    PanIndex = _panIndex;
                }

                if (oldSelectedSeries != null)
                {
                    var series = oldSelectedSeries as LineSeries;
                    if (series != null)
                    {
                        series.Color = GetSeriesColor(series);
                    }
                }
                IsDirty = true;
                // Recomputed on every assignment, including clearing to null, so the flag stays
                // true when exactly one spectral row is selected.
                IsSeriesSelected = SelectedSeries != null || SelectedSpectralRowIds.Count == 1;
            }
        }

        /// <summary>
        /// IsDirty is raised only on an actual change. Both the new and the old hovered series are
        /// recoloured, but the selected series keeps its selection colour.
        /// </summary>
        public Series HoveredSeries
        {
            get => _hoveredSeries;
            set
            {
                if (_hoveredSeries != value)
                {
                    IsDirty = true;
                }

                var oldHoveredSeries = _hoveredSeries;
                _hoveredSeries = value;

                if (_hoveredSeries != null)
                {
                    var series = _hoveredSeries as LineSeries;
                    if (series != null && _hoveredSeries != SelectedSeries)
                    {
                        series.Color = GetSeriesColor(series);
                    }
                }
                if (oldHoveredSeries != null)
                {
                    var series = oldHoveredSeries as LineSeries;
                    if (series != null)
                    {
                        series.Color = GetSeriesColor(series);
                    }
                }
            }
        }
        /// <summary>
        /// Colour rules: a series not in the plot is black. The selected series, or the only series
        /// when SeriesColors has one entry, is drawn in the recent blue, in its fill shade when
        /// hovered. Any other series uses its palette entry by index. Example: the third series
        /// (index 2) uses SeriesColors[2], or SeriesHoverColors[2] while hovered. When the index is
        /// past the list, the series' TextColor is returned.
        /// </summary>
        public OxyColor GetSeriesColor(Series series)
        {
            if (!ViewModel.Series.Contains(series))
            {
                return OxyColors.Black;
            }
            if (series == SelectedSeries || SeriesColors.Count == 1)
            {
                if (series == HoveredSeries)
                {
                    return ChartConstants.MostRecentBlueFill;
                }
                 return ChartConstants.MostRecentBlueLine;
            }

            var idx = ViewModel.Series.IndexOf(series);

            if (series == HoveredSeries)
            {
                if (idx < SeriesHoverColors.Count)
                {
                    return SeriesHoverColors[idx];
                }
            } else if (idx < SeriesColors.Count)
            {
                return SeriesColors[idx];
            }

            return series.TextColor;
        }

        /// <summary>
        /// Setting this rounds the value to a whole X unit; Math.Round sends halves to the even
        /// neighbour, so 512.5 becomes 512. The crosshairs move only when a series is selected, and
        /// that series must be a LineSeries, because the cast below requires it.
        /// </summary>
        public double PanIndex
        {
            get => _panIndex;
            set
            {
                value = Math.Round(value);
                SetProperty(ref _panIndex, value);


                if (_selectedSeries != null)
                {
                    // Plot width over height, excluding the left and bottom margins. It is used to
                    // scale the horizontal arm.
                    double aspectRatio = (ViewModel.Width - ViewModel.ActualPlotMargins.Left) / (ViewModel.Height - ViewModel.ActualPlotMargins.Bottom);

                    _crossHairV.X = value;
                    // Dividing by the aspect ratio makes the horizontal arm about as long on
                    // screen as the vertical arm, which is 10% of the Y range either side.
                    // Example: a 400-unit X range on a 2:1 plot gives ±20 units.
                    _crossHairH.MinimumX = value - 0.1 * (HorizontalAxis.ActualMaximum - HorizontalAxis.ActualMinimum) / aspectRatio;
                    _crossHairH.MaximumX = value + 0.1 * (HorizontalAxis.ActualMaximum - HorizontalAxis.ActualMinimum) / aspectRatio;
                    _crossHairV.Y = 0;
                    _crossHairH.X = 0;


                    var lineSeries = (LineSeries)_selectedSeries;
                    // The crosshair Y is updated only when the value lies inside the series' X
                    // span. Outside that span the horizontal line keeps its previous Y.
                    if (lineSeries.Points.Any(x => x.X >= value) && lineSeries.Points.Any(x => x.X <= value))
                    {
                        if (lineSeries.Points.Any(x => x.X.Equals(value)))
                        {
                            _crossHairH.Y = lineSeries.Points.First(x => x.X.Equals(value)).Y;
                        }
                        else
                        {
                            // Linear interpolation between the neighbouring points. Example:
                            // points (500, 0.2) and (510, 0.4) at X 505 give slope 0.02, so Y =
                            // 0.2 + 0.02 × 5 = 0.3.
                            var pt1 = lineSeries.Points.Last(x => x.X < value);
                            var pt2 = lineSeries.Points.First(x => x.X > value);
                            var m = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);

                            _crossHairH.Y = m * (value - pt1.X) + pt1.Y;
                        }
                        _crossHairV.MinimumY = _crossHairH.Y - 0.1 * (VerticalAxis.ActualMaximum - VerticalAxis.ActualMinimum);
                        _crossHairV.MaximumY = _crossHairH.Y + 0.1 * (VerticalAxis.ActualMaximum - VerticalAxis.ActualMinimum);
                    }

                    // When the point is in the lower half of the Y range, the label is
                    // bottom-aligned so it sits above the point; otherwise it hangs below the
                    // point.
                    if (_crossHairH.Y - VerticalAxis.ActualMinimum < (VerticalAxis.ActualMaximum - VerticalAxis.ActualMinimum) * 0.5)
                    {
                        _textAnnotation.TextVerticalAlignment = VerticalAlignment.Bottom;
                    }
                    else
                    {
                        _textAnnotation.TextVerticalAlignment = VerticalAlignment.Top;
                    }

                    // Past 85% of the X range, the label is right-aligned so it stays inside the
                    // plot area.
                    if (_crossHairV.X - HorizontalAxis.ActualMinimum < (HorizontalAxis.ActualMaximum - HorizontalAxis.ActualMinimum) * 0.85f)
                    {
                        _textAnnotation.TextHorizontalAlignment = HorizontalAlignment.Left;
                    }
                    else
                    {
                        _textAnnotation.TextHorizontalAlignment = HorizontalAlignment.Right;
                    }

                    // The readout shows the series title, X rounded to 2 decimals and Y rounded to
                    // 3 decimals.
                    _textAnnotation.Text = string.Format(Strings.WavelengthAbsorbanceText, lineSeries.Title, Math.Round(PanIndex, 2), Math.Round(_crossHairH.Y, 3));
                    _textAnnotation.TextPosition = new DataPoint(PanIndex, _crossHairH.Y);

                    IsDirty = true;
                }
            }
        }

        private bool _crossHairsEnabled;

        /// <summary>
        /// ShowCrossHairs is set before the backing field, so the annotations change even when the
        /// stored value is already equal.
        /// </summary>
        public bool CrossHairsEnabled
        {
            get
            {
                return _crossHairsEnabled;
            }
            set
            {
                ShowCrossHairs = value;
                SetProperty(ref _crossHairsEnabled, value);
            }
        }

        /// <summary>
        /// Turning this on adds both lines at most once and only when no absorbance vector is
        /// loaded. Turning it off clears every annotation but keeps the readout label.
        /// </summary>
        public bool ShowCrossHairs
        {
            get => _showCrossHairs;
            set
            {
                SetProperty(ref _showCrossHairs, value);

                if (SelectedSeries != null)
                {
                    if (value)
                    {
                        // As in SelectedSeries: not after an absorbance vector, and not twice.
                        if (!BlankSelected && !ViewModel.Annotations.Contains(_crossHairH))
                        {
                            ViewModel.Annotations.Add(_crossHairH);
                            ViewModel.Annotations.Add(_crossHairV);
                        }
                    }
                    else
                    {
                        ViewModel.Annotations.Clear();
                        ViewModel.Annotations.Add(_textAnnotation);
                    }
                }
            }
        }

        public bool ShowLegend
        {
            get => _showLegend;
            set
            {
                SetProperty(ref _showLegend, value);
                ViewModel.IsLegendVisible = value;
                ViewModel.InvalidatePlot(false);
            }
        }

        public ICommand ToggleOverlayModeCommand { get; set; }

        public virtual bool IsOverlayMode
        {
            get => ShowSpectraOverlay;
            set => SetProperty(ref ShowSpectraOverlay, value);
        }

        protected bool _isHistoryOrDiagnosticMode;

        /// <summary>
        /// Set to true by IsDiagnosticMode; this class never sets it back to false.
        /// </summary>
        public virtual bool IsHistoryOrDiagnosticMode
        {
            get => _isHistoryOrDiagnosticMode;
            set => SetProperty(ref _isHistoryOrDiagnosticMode, value);
        }

        protected bool _isDiagnosticMode = false;
        /// <summary>
        /// Only a true value is forwarded. Switching diagnostic mode off leaves
        /// IsHistoryOrDiagnosticMode as it was.
        /// </summary>
        public virtual bool IsDiagnosticMode
        {
            get => _isDiagnosticMode;
            set
            {
                SetProperty(ref _isDiagnosticMode, value);
                if (value)
                {
                    IsHistoryOrDiagnosticMode = true;
                }
            }
        }

        public PlotModel ViewModel { get; set; }
        #endregion

        /// <summary>
        /// A null vector is ignored. Otherwise the new series is added, and the axes are reset so
        /// that they fit all the data.
        /// </summary>
        public void AddData(IDataVector dv)
        {
            if (dv == null)
            {
                return;
            }

            lock (_dataLock)
            {
                var series = GetLineSeriesFromDv(dv);
                AddSeries(series);
                ViewModel.ResetAllAxes();
                RedrawPlot();
            }
        }

        #region Private/Protected Methods

        /// <summary>
        /// Draws one labelled vertical line per wavelength. The first three get blue, green and
        /// orange; later ones keep the annotation's default colour. Labels are rounded to whole
        /// numbers, so 254.6 shows as "255 nm".
        /// </summary>
        protected void DrawTrackerForKinetics(List<double> waveList)
        {
            var count = 0;
            foreach (var wavelength in waveList)
            {
                var trackerX = new LineAnnotation() { Text = wavelength.ToString("F0") + " nm", TextOrientation = AnnotationTextOrientation.AlongLine, LineStyle = LineStyle.Solid, StrokeThickness = 3.0, Type = LineAnnotationType.Vertical, X = wavelength };
                if (count == 0)
                {
                    trackerX.Color = ChartConstants.MostRecentBlueLine;
                    trackerX.TextColor = ChartConstants.MostRecentBlueLine;
                }
                if (count == 1)
                {
                    trackerX.Color = ChartConstants.GreenLine;
                    trackerX.TextColor = ChartConstants.GreenLine;
                }
                if (count == 2)
                {
                    trackerX.Color = ChartConstants.OrangeLine;
                    trackerX.TextColor = ChartConstants.OrangeLine;
                }
                count++;

                ViewModel.Annotations.Add(trackerX);
            }

            RedrawPlot(true);
        }

        protected void AddMeasurementPointGuides(double concentration, double absorbance)
        {
            // Measurement point

            var lineY = new LineAnnotation() { Type = LineAnnotationType.Horizontal, Y = absorbance, MaximumX = concentration, Color = OxyColors.White, LineStyle = LineStyle.Solid };
            // Together with lineY, this draws guides from the axes to the measurement point. The
            // horizontal line stops at the concentration and the vertical line stops at the
            // absorbance.
            var lineX = new LineAnnotation() { Type = LineAnnotationType.Vertical, X = concentration, MaximumY = absorbance, Color = OxyColors.White, LineStyle = LineStyle.Solid };

            ViewModel.Annotations.Add(lineX);
            ViewModel.Annotations.Add(lineY);

        }

        /// <summary>
        /// Clears every annotation, including the crosshairs and readout, which come back on the
        /// next selection.
        /// </summary>
        protected void ClearTrackers()
        {
            ViewModel.Annotations.Clear();
        }

        /// <summary>
        /// Marks a point with a blue vertical line at x and an orange horizontal line at y. Each
        /// line spans the whole plot.
        /// </summary>
        protected void AddTracker(double x, double y)
        {
            var trackerX = new LineAnnotation() { Color = OxyColors.Blue, LineStyle = LineStyle.Solid, StrokeThickness = 2, Type = LineAnnotationType.Vertical, X = x };
            var trackerY = new LineAnnotation() { Color = ChartConstants.OrangeLine, LineStyle = LineStyle.Solid, StrokeThickness = 2, Type = LineAnnotationType.Horizontal, Y = y };

            ViewModel.Annotations.Add(trackerY);
            ViewModel.Annotations.Add(trackerX);
        }

        /// <summary>
        /// Points are paired by index, and the shorter array sets the count. An absorbance Y unit sets
        /// the 10 mm absorbance title and BlankSelected. Any other unit clears the Y title.
        /// </summary>
        protected LineSeries GetLineSeriesFromDv(IDataVector dv)
        {
            var srs = new LineSeries
            {
                Color = ChartConstants.PassiveWhite,
                StrokeThickness = 2.0,
                CanTrackerInterpolatePoints = false,
                TrackerFormatString = "{0} " + Environment.NewLine + "{1}: {2:0.0} " + Environment.NewLine + "{3}: {4:0.00} "
            };

            // This call may replace dv through the ref parameter. A missing axis leaves its array
            // empty, so the loop below then adds no points.
            DataVectorOperations.VectorTools.GetXYPairs(ref dv, out IVectorAxis xAxis, out IVectorAxis yAxis);


            double[] x = new double[0], y = new double[0];

            if (xAxis != null)
            {
                xAxis.GetData(out x);
            }

            if (yAxis != null)
            {
                yAxis.GetData(out y);
            }


            // Matched against the long unit text. Only a match changes BlankSelected, and that in
            // turn suppresses crosshairs on later selections.
            if (yAxis != null && yAxis.AxisUnitTextLong.Contains("Absorbance"))
            {
                VerticalAxis.Title = Strings.str10mmAbs;
                BlankSelected = true;
            }
            else
            {

                VerticalAxis.Title = string.Empty;
            }
            // A failure while building the X title is written to the console, and the series is
            // still returned.
            try
            {
                if (xAxis != null)
                {
                    HorizontalAxis.Title = GetXAxisLabel(xAxis);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            for (int i = 0; i < x.Length && i < y.Length; i++)
            {
                var dp = new DataPoint
                    (x[i], y[i]);

                // Add it to the line series so it shows up on the graph
                srs.Points.Add(dp);
            }

            return srs;
        }

        protected string GetXAxisLabel(IVectorAxis xAxis)
        {
            return DataVectorResources.DataVectorStrings.GetLongAxisTitle((AxisTypes)xAxis.AxisUnit);
        }

        /// <summary>
        /// A positive path length is added before the unit title. Example: 10 gives "10mm "
        /// followed by the title. A zero or negative path gives only the title.
        /// </summary>
        protected string GetYAxisLabel(IVectorAxis yAxis, double path)
        {
            if (path > 0)
            {
                return path + "mm " + DataVectorResources.DataVectorStrings.GetLongAxisTitle((AxisTypes)yAxis.AxisUnit);
            }

            return DataVectorResources.DataVectorStrings.GetLongAxisTitle((AxisTypes)yAxis.AxisUnit);
        }

        /// <summary>
        /// Hook that runs after SelectedSpectralRowIds changes. It does nothing here.
        /// </summary>
        protected virtual void SelectData()
        {
        }


        /// <summary>
        /// The series must be a LineSeries, because the cast below is dereferenced. Colours cycle
        /// through five palette entries by how many series were added before: the sixth series
        /// (count 5) takes entry 0 again. A series already in the plot is skipped, so the colour
        /// lists stay the same length as the series list.
        /// </summary>
        public void AddSeries(Series srs)
        {
            if (!ViewModel.Series.Contains(srs))
            {
                ViewModel.Series.Add(srs);
                var color = ChartConstants.ColorLineList[SeriesColors.Count % 5];
                SeriesColors.Add(color);
                SeriesHoverColors.Add(ChartConstants.ColorFillList[SeriesHoverColors.Count % 5]);
                (srs as LineSeries).Color = color;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Uses the given colour and derives the hover colour from it. A duplicate series is
        /// ignored, as in the other overload.
        /// </summary>
        public void AddSeries(LineSeries srs, OxyColor clr)
        {
            if (!ViewModel.Series.Contains(srs))
            {
                ViewModel.Series.Add(srs);
                var color = clr;
                SeriesColors.Add(color);
                SeriesHoverColors.Add(color.ChangeSaturation(0.75).ChangeIntensity(1.25));
                srs.Color = color;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Only raises IsDirty, which schedules one asynchronous invalidation.
        /// </summary>
        public void RedrawPlot(bool updateData = true)
        {
            IsDirty = true;
        }

        private bool _isDirty;
        /// <summary>
        /// When the flag was clear, any assignment starts an async task. That task waits 1 ms,
        /// invalidates the plot with a data update and clears the flag. Further assignments before
        /// it runs find the flag set and add no second redraw, so bursts of changes collapse into
        /// one.
        /// </summary>
        public bool IsDirty
        {
            get => _isDirty;
            set
            {
                if (!_isDirty)
                {
                    new Func<Task>(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(1);
                        ViewModel.InvalidatePlot(true);
                        _isDirty = false;
                    }).Invoke();
                }
                _isDirty = value;
            }
        }

        /// <summary>
        /// Double-click autoscales by resetting every axis to its data range.
        /// </summary>
        public void OnDoubleClick()
        {
            ViewModel.ResetAllAxes();
            RedrawPlot(false);
        }

        /// <summary>
        /// Click rules: a series within 5% of the Y range is selected, and the crosshair jumps to
        /// the clicked X. A miss with a selection clears the selection. A miss without a selection
        /// starts a zoom drag that records the screen and data position.
        /// </summary>
        public void OnMouseDown(object sender, ScreenPoint point)
        {
            // convert to axis values.
            var dpp = Axis.InverseTransform(point, ViewModel.DefaultXAxis, ViewModel.DefaultYAxis);
            double d;
            // GetClosestSeries never returns the series that is already selected, so clicking it
            // again counts as a miss and deselects it.
            var selectedseries = GetClosestSeries(dpp, out d);

            if (selectedseries != null && d < 0.05)
            {
                SelectedSeries = selectedseries;
                PanIndex = dpp.X;
            }
            else
            {
                if (SelectedSeries != null)
                {
                    // Annotations are cleared before the deselect, because the SelectedSeries
                    // setter rebuilds them only for a non-null value.
                    ViewModel.Annotations.Clear();
                    SelectedSeries = null;
                }
                else
                {
                    _mouseDown = true;
                    _zoomPosStart = point;
                    _firstMouseX = dpp.X;
                    _firstMouseY = dpp.Y;
                }
            }
            IsDirty = true;

        }

        public void OnMouseMove(object sender, ScreenPoint point)
        {
            // convert to axis values.
            var dpp = Axis.InverseTransform(point, ViewModel.DefaultXAxis, ViewModel.DefaultYAxis);


            double d;
            // Same 5% of Y range threshold as a click.
            var newHovered = GetClosestSeries(dpp, out d);

            if (newHovered != null && d < 0.05)
            {
                HoveredSeries = newHovered;
                if (!ViewModel.Annotations.Contains(_hoverTextAnnotation))
                {
                    ViewModel.Annotations.Add(_hoverTextAnnotation);
                }
                _hoverTextAnnotation.Text = HoveredSeries.Title;
            }
            else
            {
                HoveredSeries = null;
                if (ViewModel.Annotations.Contains(_hoverTextAnnotation))
                {
                    ViewModel.Annotations.Remove(_hoverTextAnnotation);
                }
            }
            if (HoveredSeries != null)
            {
                // Same placement rules as the readout in PanIndex, applied at the cursor instead
                // of on the series.
                if (dpp.Y - VerticalAxis.ActualMinimum < (VerticalAxis.ActualMaximum - VerticalAxis.ActualMinimum) * 0.5)
                {
                    _hoverTextAnnotation.TextVerticalAlignment = VerticalAlignment.Bottom;
                }
                else
                {
                    _hoverTextAnnotation.TextVerticalAlignment = VerticalAlignment.Top;
                }

                if (dpp.X - HorizontalAxis.ActualMinimum < (HorizontalAxis.ActualMaximum - HorizontalAxis.ActualMinimum) * 0.85f)
                {
                    _hoverTextAnnotation.TextHorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    _hoverTextAnnotation.TextHorizontalAlignment = HorizontalAlignment.Right;
                }

                _hoverTextAnnotation.TextPosition = new DataPoint(dpp.X, dpp.Y);
                IsDirty = true;

            }

            // The crosshair is moved only when the cursor has moved in data space. PanIndex itself
            // does nothing while no series is selected.
            if (_lastMouseX != dpp.X || _lastMouseY != dpp.Y)
            {
                // Update the tracker if moved.
                PanIndex = dpp.X;
                _lastMouseX = dpp.X;
                _lastMouseY = dpp.Y;

                if (_mouseDown)
                {
                    _dragMode = true;
                    _zoomPosEnd = point;
                    var viewRect = ViewModel.PlotArea;

                    // The rectangle is normalised so that dragging left or up still gives a
                    // positive width and height.
                    var x = Math.Min(_zoomPosStart.X, _zoomPosEnd.X);
                    var w = Math.Abs(_zoomPosStart.X - _zoomPosEnd.X);
                    var y = Math.Min(_zoomPosStart.Y, _zoomPosEnd.Y);
                    var h = Math.Abs(_zoomPosStart.Y - _zoomPosEnd.Y);
                    if (HorizontalAxis == null)
                    {
                        x = viewRect.Left;
                        w = viewRect.Width;
                    }

                    if (VerticalAxis == null)
                    {
                        y = viewRect.Top;
                        h = viewRect.Height;
                    }

                    // The rectangle is drawn on the dispatcher thread. A null dispatcher skips the
                    // drawing.
                    Application.Current.Dispatcher?.Invoke(
                        new Action(
                            () =>
                            {
                                if (IsZoomValid())
                                {
                                    _zoomRect = new OxyRect(x, y, w, h);
                                    ViewModel.PlotView.ShowZoomRectangle(_zoomRect);
                                }

                            }
                            )
                        );

                }
            }


        }

        public void OnMouseUp(object sender, ScreenPoint point)
        {
            // The rectangle is hidden on every release, whether or not a drag took place.
            ViewModel.PlotView.HideZoomRectangle();
            if (_dragMode)
            {
                if (IsZoomValid())
                {
                    // Zooms to the data coordinates of the press and of the last move, not of the
                    // release point.
                    HorizontalAxis.Zoom(_firstMouseX, _lastMouseX);
                    VerticalAxis.Zoom(_firstMouseY, _lastMouseY);
                }

                _dragMode = false;
                IsDirty = true;
            }
            _mouseDown = false;
        }

        /// <summary>
        /// Each arrow press moves the crosshair one whole X unit. Every key is marked handled, not
        /// just the arrows.
        /// </summary>
        private void OnKeyDown(object sender, OxyKeyEventArgs e)
        {
            if (e.Key == OxyKey.Left)
            {
                PanIndex = PanIndex - 1;
            }
            if (e.Key == OxyKey.Right)
            {
                PanIndex = PanIndex + 1;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Returns false when either last recorded data coordinate is within 1e-8 of zero. This
        /// includes the initial state, because both fields start at zero.
        /// </summary>
        private bool IsZoomValid()
        {
            float epsilon = 1.0e-8f;
            if ((Math.Abs(0 - _lastMouseX) < epsilon) || (Math.Abs(0 - _lastMouseY) < epsilon))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Returns the nearest LineSeries other than the selected one, and its vertical distance as
        /// a fraction of the visible Y range. Example: with a range of 0 to 2, a cursor 0.05 above
        /// the line gives 0.025. A series that does not span the cursor's X keeps the 999999
        /// sentinel. With no candidates the method returns null and 999999.
        /// </summary>
        private LineSeries GetClosestSeries(DataPoint dp, out double lowestDistance)
        {
            LineSeries closest = null;

            var lowestd = 999999.0;
            foreach (var s in ViewModel.Series)
            {
                if (!(s is LineSeries ls && SelectedSeries != ls))
                {
                    continue;
                }
                var d = 999999.0;

                if (ls.Points.Any(x => x.X >= dp.X) && ls.Points.Any(x => x.X <= dp.X))
                {
                    if (ls.Points.Any(x => x.X.Equals(dp.X)))
                    {
                        // Signed difference between the cursor and the curve; it is made absolute
                        // after normalising.
                        d = dp.Y - ls.Points.First(x => x.X.Equals(dp.X)).Y;
                    }
                    else
                    {
                        var pt1 = ls.Points.Last(x => x.X < dp.X);
                        var pt2 = ls.Points.First(x => x.X > dp.X);
                        var m = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);

                        d = dp.Y - (m * (dp.X - pt1.X) + pt1.Y);
                    }
                    d /= VerticalAxis.ActualMaximum - VerticalAxis.ActualMinimum;
                    d = Math.Abs(d);
                }

                if (d < lowestd)
                {
                    closest = ls;
                    lowestd = d;
                }
            }
            lowestDistance = lowestd;
            return closest;
        }

        /// <summary>
        /// Resets the axes and redraws without updating the series data.
        /// </summary>
        private void DoAutoscale()
        {
            ViewModel.ResetAllAxes();
            ViewModel.InvalidatePlot(false);
        }
        
        public ICommand FormatXAxisCommand { get; set; }
        public ICommand FormatYAxisCommand { get; set; }
        public ICommand DoAutoscaleCommand { get; set; }

        /// <summary>
        /// Opens the axis dialog starting from the current visible range. Reversed bounds are
        /// swapped, so entering 2 and 0.5 zooms to 0.5–2.
        /// </summary>
        private void FormatYAxis()
        {
            var svm = new FormatAxisViewModel(false, VerticalAxis.ActualMinimum,
                VerticalAxis.ActualMaximum);
            svm.ShowFormatAxisDialogCommand.Execute();

            var min = svm.AxisMin;
            var max = svm.AxisMax;
            if (svm.AxisMin > svm.AxisMax)
            {
                min = svm.AxisMax;
                max = svm.AxisMin;
            }
            VerticalAxis.Zoom(min, max);
            ViewModel.InvalidatePlot(false);

        }

        /// <summary>
        /// Same as FormatYAxis, but for the horizontal axis.
        /// </summary>
        private void FormatXAxis()
        {
            var svm = new FormatAxisViewModel(true, HorizontalAxis.ActualMinimum,
                HorizontalAxis.ActualMaximum);
            svm.ShowFormatAxisDialogCommand.Execute();

            var min = svm.AxisMin;
            var max = svm.AxisMax;
            if (svm.AxisMin > svm.AxisMax)
            {
                min = svm.AxisMax;
                max = svm.AxisMin;
            }
            HorizontalAxis.Zoom(min, max);
            ViewModel.InvalidatePlot(false);
        }
        #endregion

        public DelegateCommand OpenPeakFindCommand { get; set; }
    }
}
