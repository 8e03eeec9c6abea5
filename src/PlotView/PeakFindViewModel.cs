/*
 * Drives a modal peak-finding dialog for one spectrum: ViewPeakFind turns the chosen data vector
 * into a raw and a smoothed line series, shows one of them, places three draggable markers (start
 * X, end X, threshold Y) and opens the window. Setting any marker, the peak limit, the smoothing
 * choice or the selected series reruns FindPeak, which rebuilds the numbered Peaks list and,
 * through RefreshAnnotations, the plot labels. Mouse handlers attached in InitPlotViewModel either
 * drag one marker or, on the curve, drive PanIndex to show a crosshair readout. InitPlotViewModel
 * must run before any setter, because the setters use Model, the axes and the annotation fields it
 * creates.
 */
using BasicMathOperations;
using DataVectorInterfaces;
using DataVectorOperations;
using DataVectorResources;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Prism.Commands;
using Prism.Mvvm;
using Pegasus.Client.Core.Resources.Localization;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using System.Collections.Generic;

namespace Pegasus.Client.Core.CommonUI.PlotView
{
    public class PeakFindViewModel : BindableBase
    {
        #region Private Members
        /// <summary>
        /// Used as the color of both spectrum series and as the plot's selection color.
        /// </summary>
        private static readonly OxyColor MostRecentBlueLine = OxyColor.FromArgb(0xFF, 0x19, 0xA7, 0xFE);
        private static readonly OxyColor HoveredBlueLine = OxyColor.FromArgb(0xFF, 0x51, 0xBC, 0xFE);
        private static readonly OxyColor SelectedBlueLine = OxyColor.FromArgb(0xFF, 0x9F, 0xDA, 0xFE);
        /// <summary>
        /// Set only by ViewPeakFind; CloseView uses it, so closing requires a dialog opened through
        /// ViewPeakFindCommand.
        /// </summary>
        private PeakFindView _view;
        /// <summary>
        /// Both axes are created in InitPlotViewModel; their titles are filled by
        /// GetLineSeriesFromDataVector, and their actual ranges size the drag tolerances, crosshair
        /// lengths and label placement.
        /// </summary>
        private LinearAxis _verticalAxis;
        private LinearAxis _horizontalAxis;
        /// <summary>
        /// The crosshair lines and readout text are in Model.Annotations only while the spectrum is
        /// being dragged; RefreshAnnotations drops them again.
        /// </summary>
        private LineAnnotation _crosshairH;
        private LineAnnotation _crosshairV;
        private TextAnnotation _textAnnotation;

        private IDataVector _baseVector;
        private Series _baseSeries;

        private IDataVector _smoothVector;
        private Series _smoothSeries;

        /// <summary>
        /// Whichever of the raw or smoothed vector UseSmooth chose; FindPeak searches it, while
        /// PanIndex reads the matching _selectedSeries.
        /// </summary>
        private IDataVector _selectedData;
        private Series _selectedSeries;

        private bool _useSmooth;

        /// <summary>
        /// Peak-count choices 1 to 10; the default of 10 keeps every peak up to that limit.
        /// </summary>
        private ObservableCollection<int> _maxPeakOptions = new ObservableCollection<int>() { 1 ,2 ,3, 4, 5, 6, 7, 8, 9, 10};
        private int _maxPeaks = 10;

        private double _peakStartX;
        private double _peakEndX;
        private double _peakThresholdY;

        /// <summary>
        /// MouseDown sets at most one of these flags, MouseMove routes the pointer to it, and
        /// MouseUp clears all four.
        /// </summary>
        private bool _draggingStart;
        private bool _draggingEnd;
        private bool _draggingThreshold;
        private bool _draggingSpectrum;

        private LineAnnotation _peakStartAnnotation;
        private LineAnnotation _peakEndAnnotation;
        private LineAnnotation _peakThresholdAnnotation;
        
        /// <summary>
        /// Text mirror of the threshold; the two setters update each other, and the threshold
        /// setter's change check ends the round trip.
        /// </summary>
        private string _peakThresholdYStringInput;
        private double _panIndex;
        
        private bool _usePeaksForWavelength;
        /// <summary>
        /// Set by FindPeak to true only when at least one peak was found.
        /// </summary>
        private bool _allowUsePeaksForWavelength;
        #endregion Private Members

        #region Public Members
        /// <summary>
        /// One row of the result list: a 1-based number in wavelength order, the peak location and
        /// its height rounded to five significant digits.
        /// </summary>
        public class Peak
        {
            public int Index { get; set; }
            public double Wavelength { get; set; }
            public double Absorbance { get; set; }
        }
        #endregion Public Members

        #region Constructor
        public PeakFindViewModel()
        {
            // InitPlotViewModel runs here, before any command can fire, so the model and
            // annotations exist when setters first touch them.
            CloseCommand = new DelegateCommand(CloseView);
            FindPeaksCommand = new DelegateCommand(FindPeak);
            InitPlotViewModel();
            ViewPeakFindCommand = new DelegateCommand<SpectralDataInfo>(ViewPeakFind);
        }
        #endregion Constructor

        #region Commands
        public DelegateCommand<SpectralDataInfo> ViewPeakFindCommand { get; }
        /// <summary>
        /// selectedData and its DataVector must be non-null. The order matters: the series are
        /// built first, UseSmooth then selects the raw one and puts it in the plot, and only then
        /// are the markers placed from that series' extent.
        /// </summary>
        private void ViewPeakFind(SpectralDataInfo selectedData)
        {
            _baseVector = selectedData.DataVector;

            _baseVector.CloneTo(ref _smoothVector);

            // make smoothed vector
            VectorOperations.Smooth(_smoothVector, 30);


            var baseLineSeries = GetLineSeriesFromDataVector(_baseVector);
            // Only the points are copied across; the helper's black stroke, thickness and tracker
            // format do not carry over, so apart from the blue color the series keeps LineSeries
            // defaults.
            var _tempBaseSeries = new LineSeries { Color = MostRecentBlueLine };
            foreach (var p in baseLineSeries.Points)
            {
                _tempBaseSeries.Points.Add(p);
            }
            _baseSeries = _tempBaseSeries;

            var smoothLineSeries = GetLineSeriesFromDataVector(_smoothVector);
            var _tempSmoothSeries = new LineSeries { Color = MostRecentBlueLine };
            foreach (var p in smoothLineSeries.Points)
            {
                _tempSmoothSeries.Points.Add(p);
            }
            _smoothSeries = _tempSmoothSeries;

            // Puts the raw data into the plot and runs FindPeak with the markers still at their
            // previous values; the marker assignments below then rerun it.
            UseSmooth = false;

            // DefaultIfEmpty makes an empty series yield 0 for the minimum and maximum instead of
            // throwing, so all markers then land at 0.
            var minWavelength = _tempBaseSeries.Points.Select((x) => x.X).DefaultIfEmpty().Min();
            var maxWavelength = _tempBaseSeries.Points.Select((x) => x.X).DefaultIfEmpty().Max();

            var minAbs = _tempBaseSeries.Points.Select((x) => x.Y).DefaultIfEmpty().Min();
            var maxAbs = _tempBaseSeries.Points.Select((x) => x.Y).DefaultIfEmpty().Max();

            Model.InvalidatePlot(true);

            // Markers start 10% inside each edge: wavelengths 200 to 800 give start 260 and end
            // 740, and absorbance 0 to 2 gives threshold 0.2. Each assignment reruns FindPeak.
            PeakStartX = minWavelength + (maxWavelength - minWavelength) * 0.1;
            PeakEndX = maxWavelength - (maxWavelength - minWavelength) * 0.1;
            PeakThresholdY = minAbs + (maxAbs - minAbs) * 0.1;

            // ShowDialog blocks until the window is closed, for example by CloseCommand.
            _view = new PeakFindView(this) { Owner = System.Windows.Application.Current.MainWindow };
            _view.ShowDialog();
        }

        /// <summary>
        /// Pairs the vector's X and Y data into points and, as a side effect, retitles both shared
        /// axes. A missing axis leaves its array empty, which yields an empty series.
        /// </summary>
        private LineSeries GetLineSeriesFromDataVector(IDataVector dv)
        {
            var series = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 0, 0),
                StrokeThickness = 2,
                CanTrackerInterpolatePoints = false,
                TrackerFormatString = "{0} " + Environment.NewLine + "{1}: {2:0.0} "
                + Environment.NewLine + "{3}: {4:0.00} ",
            };

            IVectorAxis xAxis = null;
            IVectorAxis yAxis = null;
            VectorTools.GetXYPairs(ref dv, out xAxis, out yAxis);
            double[] xData = new double[0];
            double[] yData = new double[0];

            xAxis?.GetData(out xData);
            yAxis?.GetData(out yData);

            if (yAxis != null)
                _verticalAxis.Title = Strings.str10mmAbs;

            // A failed title lookup is only written to the console, and the horizontal title keeps
            // its previous text.
            try
            {
                if (xAxis != null)
                    _horizontalAxis.Title = DataVectorStrings.GetLongAxisTitle((AxisTypes)xAxis.AxisUnit);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }

            // Points are paired by index up to the shorter of the two arrays.
            for (int i = 0; i < xData.Length && i < yData.Length; i++)
            {
                var p = new DataPoint(xData[i], yData[i]);
                series.Points.Add(p);
            }

            return series;
        }
        public ObservableCollection<int> MaxPeakOptions
        {
            get => _maxPeakOptions;
            set => SetProperty(ref _maxPeakOptions, value);
        }
        public PlotModel Model { get; set; }
        /// <summary>
        /// Theme colors come from application resources when they exist as SolidColorBrush,
        /// otherwise from ChartConstants or black. Zoom is disabled on both axes, and all
        /// left-button input is handled by the handlers below.
        /// </summary>
        private void InitPlotViewModel()
        {
            var newModel = new PlotModel();

            //apply styles
            var backgroundColor = ChartConstants.BackgroundColor;
            if (System.Windows.Application.Current.TryFindResource("PlotBackgroundColor") is SolidColorBrush backgroundBrush)
                backgroundColor = OxyColor.FromArgb(backgroundBrush.Color.A, backgroundBrush.Color.R, backgroundBrush.Color.G, backgroundBrush.Color.B);

            var normalColor = ChartConstants.TextColor;
            if (System.Windows.Application.Current.TryFindResource("PlotNormalColor") is SolidColorBrush normalBrush)
                normalColor = OxyColor.FromArgb(normalBrush.Color.A, normalBrush.Color.R, normalBrush.Color.G, normalBrush.Color.B);


            var plotMargins = ChartConstants.Margins;
            newModel.PlotMargins = plotMargins;

            newModel.SubtitleFontSize = 16;

            newModel.TitleColor = normalColor;
            newModel.SubtitleColor = normalColor;

            newModel.Background = backgroundColor;
            newModel.PlotAreaBackground = backgroundColor;

            newModel.LegendTextColor = normalColor;   
            newModel.LegendFontSize = 12;
            newModel.IsLegendVisible = true;
            newModel.LegendOrientation = LegendOrientation.Horizontal;
            newModel.LegendPosition = LegendPosition.TopLeft;
            newModel.LegendPlacement = LegendPlacement.Outside;


            _verticalAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                TextColor = normalColor,
                TitleColor = normalColor,
                AxisTitleDistance = 10,
                AxislineColor = normalColor,
                TicklineColor = normalColor,
                MajorTickSize = 8,
                TitleFontSize = 13,
                AxislineThickness = 1.5,
                AxislineStyle = LineStyle.Solid,
                IsZoomEnabled = false
            };

            newModel.Axes.Add(_verticalAxis);

            _horizontalAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                TextColor = normalColor,
                TitleColor = normalColor,
                AxislineColor = normalColor,
                MajorTickSize = 8,
                TicklineColor = normalColor,
                TitleFontSize = 13,
                AxislineThickness = 1.5,
                AxislineStyle = LineStyle.Solid,
                IsZoomEnabled = false
            };

            newModel.Axes.Add(_horizontalAxis);

            newModel.PlotAreaBorderColor = backgroundColor;
            newModel.PlotAreaBorderThickness = new OxyPlot.OxyThickness(0, 0, 0, 0);

            newModel.SelectionColor = MostRecentBlueLine;

            Model = newModel;

            var crosshairColor = OxyColors.Black;
            if (System.Windows.Application.Current.TryFindResource("PlotCrossHairVColor") is SolidColorBrush crosshairBrush)
                crosshairColor = OxyColor.FromArgb(crosshairBrush.Color.A, crosshairBrush.Color.R, crosshairBrush.Color.G, crosshairBrush.Color.B);

            _crosshairV = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                Color = crosshairColor,
                StrokeThickness = 1.05,
                LineStyle = LineStyle.Solid,
            };
            _crosshairH = new LineAnnotation
            {
                Type = LineAnnotationType.Horizontal,
                Color = crosshairColor,
                StrokeThickness = 1.05,
                LineStyle = LineStyle.Solid,
            };

            var textAnnotationForeground = OxyColors.Black;
            if (System.Windows.Application.Current.TryFindResource("PlotTextAnnotationForeground") is SolidColorBrush textAnnotationForegroundBrush)
                textAnnotationForeground = OxyColor.FromArgb(textAnnotationForegroundBrush.Color.A, textAnnotationForegroundBrush.Color.R, textAnnotationForegroundBrush.Color.G, textAnnotationForegroundBrush.Color.B);

            var textAnnotationBackground = OxyColors.Transparent;
            if (System.Windows.Application.Current.TryFindResource("PlotTextAnnotationBackground") is SolidColorBrush plotTextAnnotationBackgroundBrush)
                textAnnotationBackground = OxyColor.FromArgb(plotTextAnnotationBackgroundBrush.Color.A, plotTextAnnotationBackgroundBrush.Color.R, plotTextAnnotationBackgroundBrush.Color.G, plotTextAnnotationBackgroundBrush.Color.B);

            _textAnnotation = new TextAnnotation
            {
                TextColor = textAnnotationForeground,
                TextHorizontalAlignment = HorizontalAlignment.Left,
                TextVerticalAlignment = VerticalAlignment.Bottom,
                Padding = new OxyThickness(8),
                Stroke = OxyColor.FromArgb(0x00, 0xFF, 0xFF, 0xFF),
                StrokeThickness = 0,
                FontWeight = 700,
                Background = textAnnotationBackground
            };
            _peakStartAnnotation = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                Color = OxyColors.Green,
                StrokeThickness = 3,
                LineStyle = LineStyle.Solid,
            };

            _peakEndAnnotation = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                Color = OxyColors.Cyan,
                StrokeThickness = 3,
                LineStyle = LineStyle.Solid,
            };

            _peakThresholdAnnotation = new LineAnnotation
            {
                Type = LineAnnotationType.Horizontal,
                Color = OxyColors.Magenta,
                StrokeThickness = 3,
                LineStyle = LineStyle.Solid,
            };

            // Only the three markers are shown at first; the crosshair pieces are added solely in
            // the spectrum-drag branch.
            newModel.Annotations.Add(_peakStartAnnotation);
            newModel.Annotations.Add(_peakEndAnnotation);
            newModel.Annotations.Add(_peakThresholdAnnotation);

            // Hit-tests in a fixed order: start marker, end marker, threshold, and otherwise the
            // spectrum itself. When start and end are close, start wins.
            newModel.MouseDown += (s, e) =>
            {
                if (e.ChangedButton == OxyMouseButton.Left)
                {
                    // Ratio of plot width to height without the left and bottom margins. Example:
                    // an 800×400 model with margins 60 and 40 gives 740/360 ≈ 2.06; on an axis of
                    // 200 to 800, a click at 270 with the start at 260 gives 10/600×2.06 ≈ 0.034 <
                    // 0.05, so the start marker is grabbed.
                    var scale = (Model.Width - Model.ActualPlotMargins.Left) / (Model.Height - Model.ActualPlotMargins.Bottom);
                    var dataPoint = Axis.InverseTransform(e.Position, newModel.DefaultXAxis, newModel.DefaultYAxis);
                    if (Math.Abs((dataPoint.X - PeakStartX) / (_horizontalAxis.ActualMaximum - _horizontalAxis.ActualMinimum) * scale) < 0.05)
                    {
                        _draggingStart = true;
                        PeakStartX = dataPoint.X;
                    }
                    else if (Math.Abs((dataPoint.X - PeakEndX) / (_horizontalAxis.ActualMaximum - _horizontalAxis.ActualMinimum) * scale) < 0.05)
                    {
                        _draggingEnd = true;
                        PeakEndX = dataPoint.X;
                    }
                    else if (Math.Abs((dataPoint.Y - PeakThresholdY) / (_verticalAxis.ActualMaximum - _verticalAxis.ActualMinimum)) < 0.05)
                    {
                        _draggingThreshold = true;
                        PeakThresholdY = dataPoint.Y;
                    }
                    else
                    {
                        _draggingSpectrum = true;
                        // Resets the annotations to markers and peak labels before adding the
                        // crosshair, so repeated presses do not stack duplicates.
                        RefreshAnnotations();
                        Model.Annotations.Add(_crosshairH);
                        Model.Annotations.Add(_crosshairV);
                        Model.Annotations.Add(_textAnnotation);
                        PanIndex = dataPoint.X;
                    }

                    Model.InvalidatePlot(false);
                }

                // Marks every press handled, including other buttons, so the default plot
                // controller does not also act on it.
                e.Handled = true;
            };

            // Ends every drag for any button; RefreshAnnotations removes the crosshair and
            // readout.
            newModel.MouseUp += (s, e) =>
            {
                _draggingStart = false;
                _draggingEnd = false;
                _draggingThreshold = false;
                _draggingSpectrum = false;

                RefreshAnnotations();
                Model.InvalidatePlot(false);

                e.Handled = true;
            };

            // Without a drag flag set, moving the pointer changes nothing.
            newModel.MouseMove += (s, e) =>
            {
                var dataPoint = Axis.InverseTransform(e.Position, newModel.DefaultXAxis, newModel.DefaultYAxis);
                if (_draggingSpectrum)
                {
                    PanIndex = dataPoint.X;
                }
                if (_draggingStart)
                {
                    PeakStartX = dataPoint.X;
                }
                if (_draggingEnd)
                {
                    PeakEndX = dataPoint.X;
                }
                if (_draggingThreshold)
                {
                    PeakThresholdY = dataPoint.Y;
                }

                e.Handled = true;
            };
        }
        /// <summary>
        /// Rebuilds the annotation list from scratch: the three markers plus one numbered label per
        /// peak; any crosshair is dropped.
        /// </summary>
        private void RefreshAnnotations()
        {
            Model.Annotations.Clear();
            Model.Annotations.Add(_peakStartAnnotation);
            Model.Annotations.Add(_peakEndAnnotation);
            Model.Annotations.Add(_peakThresholdAnnotation);
            foreach (var peak in Peaks)
            {
                // Labels of peaks below 90% of the vertical range sit above the point
                // (bottom-aligned). On an axis of 0 to 2, a peak at 1.0 is labeled above and one
                // at 1.9 below.
                bool invertText = peak.Absorbance - _verticalAxis.ActualMinimum < (_verticalAxis.ActualMaximum - _verticalAxis.ActualMinimum) * 0.9f;

                Model.Annotations.Add(new TextAnnotation
                {
                    TextColor = OxyColors.Black,
                    TextPosition = new DataPoint(peak.Wavelength, peak.Absorbance),
                    Text = peak.Index.ToString(),
                    Stroke = OxyColor.FromArgb(0x00, 0xFF, 0xFF, 0xFF),
                    StrokeThickness = 0,
                    TextHorizontalAlignment = HorizontalAlignment.Center,
                    TextVerticalAlignment = invertText ? VerticalAlignment.Bottom : VerticalAlignment.Top,
                    FontWeight = 700,
                });
            }
        }

        /// <summary>
        /// Replaces every series in the plot with this one, so only one curve is ever shown. It
        /// reruns FindPeak, then uses a full InvalidatePlot(true) so the axes pick up the new
        /// points.
        /// </summary>
        public Series SelectedSeries
        {
            get => _selectedSeries;
            set
            {
                SetProperty(ref _selectedSeries, value);
                Model.Series.Clear();
                Model.Series.Add(value);

                FindPeak();

                Model.InvalidatePlot(true);
            }
        }

        public int MaxPeaks
        {
            get => _maxPeaks;
            set
            {
                SetProperty(ref _maxPeaks, value);
                // The new limit takes effect by rerunning the search.
                FindPeak();
            }
        }
        /// <summary>
        /// The data and the series are switched together, so the searched vector always matches the
        /// drawn curve. Setting the same value again still replaces the plotted series.
        /// </summary>
        public bool UseSmooth
        {
            get => _useSmooth;
            set
            {
                SetProperty(ref _useSmooth, value);
                if (value)
                {
                    _selectedData = _smoothVector;
                    SelectedSeries = _smoothSeries;
                }
                else
                {
                    _selectedData = _baseVector;
                    SelectedSeries = _baseSeries;
                }
            }
        }
        /// <summary>
        /// Rounds to five significant digits: 456.78912 gives scale 10^(2+1) = 1000, 0.45678912
        /// rounds to 0.45679, and the result is 456.79. Zero is skipped because Log10(0) is
        /// negative infinity. There is no change check, so every drag step reruns FindPeak.
        /// </summary>
        public double PeakStartX { 
            get => _peakStartX;
            set
            {
                    if(value != 0)
                    {
                        double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1);
                        value = scale * Math.Round(value / scale, 5);
                    }
                    SetProperty(ref _peakStartX, value);
                    _peakStartAnnotation.X = value;
                    FindPeak();
            }
        }
        /// <summary>
        /// Same five-digit rounding as PeakStartX, then moves the end marker and searches again.
        /// </summary>
        public double PeakEndX { 
            get => _peakEndX; 
            set
            {
                    if (value != 0)
                    {
                        double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1);
                        value = scale * Math.Round(value / scale, 5);
                    }
                    SetProperty(ref _peakEndX, value);
                    _peakEndAnnotation.X = value;
                    FindPeak();
            }
        }
        public double PeakThresholdY { 
            get => _peakThresholdY;
            set
            {
                // The change check compares against the unrounded input and stops the loop through
                // PeakThresholdYStringInput: that setter parses the text written below and calls
                // back here with the same value.
                if (Math.Abs(value - _peakThresholdY) > 0.0000001f)
                {
                    if (value != 0)
                    {
                        double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1);
                        value = scale * Math.Round(value / scale, 5);
                    }
                    SetProperty(ref _peakThresholdY, value);
                    _peakThresholdAnnotation.Y = value;
                    FindPeak();

                    PeakThresholdYStringInput = value.ToString();
                }
            }
        }
        /// <summary>
        /// Text that does not parse with the current culture is still stored, but the threshold
        /// keeps its old value.
        /// </summary>
        public string PeakThresholdYStringInput
        {
            get => _peakThresholdYStringInput;
            set
            {
                SetProperty(ref _peakThresholdYStringInput, value);

                if(double.TryParse(value, out double num))
                {
                    PeakThresholdY = num;
                }
            }
        }
        /// <summary>
        /// Rounded to a whole X value (Math.Round rounds .5 to the nearest even number). Nothing is
        /// drawn until a series is selected.
        /// </summary>
        public double PanIndex { 
            get => _panIndex;
            set
            {               
                value = Math.Round(value);

                SetProperty(ref _panIndex, value);
                if (_selectedSeries != null)
                {
                    var scale = (Model.Width - Model.ActualPlotMargins.Left) / (Model.Height - Model.ActualPlotMargins.Bottom);

                    _crosshairV.X = value;
                    // The horizontal stroke spans ±10% of the X range divided by the width/height
                    // ratio, so its on-screen length roughly matches the vertical stroke's ±10% of
                    // the Y range.
                    _crosshairH.MinimumX = value - 0.1 * (_horizontalAxis.ActualMaximum - _horizontalAxis.ActualMinimum) / scale;
                    _crosshairH.MaximumX = value + 0.1 * (_horizontalAxis.ActualMaximum - _horizontalAxis.ActualMinimum) / scale;
                    _crosshairV.Y = 0;
                    _crosshairH.X = 0;
                    LineSeries lineSeries = (LineSeries)_selectedSeries;

                    // The Y value is updated only when the pointer lies within the series' X
                    // extent; outside it, the previous Y remains.
                    if (lineSeries.Points.Any((x) => x.X >= value) && lineSeries.Points.Any((x) => x.X <= value))
                    {
                        if (lineSeries.Points.Any((x) => x.X.Equals(value)))
                        {
                            _crosshairH.Y = lineSeries.Points.First((x) => x.X.Equals(value)).Y;
                        }
                        else
                        {
                            // With X ascending, these are the neighbouring points. L=(400, 0.5)
                            // and U=(402, 0.7) give slope 0.1, so at 401 the value is 0.6.
                            var L = lineSeries.Points.Last((x) => x.X < value);
                            var U = lineSeries.Points.First((x) => x.X > value);
                            var m = (U.Y - L.Y) / (U.X - L.X);

                            // calculate point with slope intercept equation
                            _crosshairH.Y = m * (value - L.X) + L.Y;
                        }

                        _crosshairV.MinimumY = _crosshairH.Y - 0.1 * (_verticalAxis.ActualMaximum - _verticalAxis.ActualMinimum);
                        _crosshairV.MaximumY = _crosshairH.Y + 0.1 * (_verticalAxis.ActualMaximum - _verticalAxis.ActualMinimum);
                    }

                    // The readout sits above the point unless it is in the top 20% of the range,
                    // and right of the point unless it is in the rightmost 15%, which keeps it
                    // inside the plot.
                    if (_crosshairH.Y - _verticalAxis.ActualMinimum < (_verticalAxis.ActualMaximum - _verticalAxis.ActualMinimum) * 0.8f)
                    {
                        _textAnnotation.TextVerticalAlignment = VerticalAlignment.Bottom;
                    }
                    else
                    {
                        _textAnnotation.TextVerticalAlignment = VerticalAlignment.Top;
                    }

                    if (_crosshairV.X - _horizontalAxis.ActualMinimum < (_horizontalAxis.ActualMaximum - _horizontalAxis.ActualMinimum) * 0.85f)
                    {
                        _textAnnotation.TextHorizontalAlignment = HorizontalAlignment.Left;
                    }
                    else
                    {
                        _textAnnotation.TextHorizontalAlignment = HorizontalAlignment.Right;
                    }

                    // X is shown to 2 decimals and the interpolated Y to 3.
                    _textAnnotation.Text = string.Format(Strings.WavelengthAbsorbanceText, lineSeries.Title, Math.Round(PanIndex, 2), Math.Round(_crosshairH.Y, 3));
                    _textAnnotation.TextPosition = new DataPoint(PanIndex, _crosshairH.Y);

                    Model.InvalidatePlot(false);
                }          
            }
        }
        public bool UsePeaksForWavelength { 
            get => _usePeaksForWavelength; 
            set => SetProperty(ref _usePeaksForWavelength, value); 
        }
        public bool AllowUsePeaksForWavelength
        {
            get => _allowUsePeaksForWavelength;
            set => SetProperty(ref _allowUsePeaksForWavelength, value);
        }
        #endregion Properties

        #region Commands
        public DelegateCommand CloseCommand { get; }
        private void CloseView()
        {
            _view.Close();
        }
        public DelegateCommand FindPeaksCommand { get; }

        /// <summary>
        /// The setter replaces the instance; FindPeak clears and refills whichever collection is
        /// current.
        /// </summary>
        public ObservableCollection<Peak> Peaks { 
            get => _peaks; 
            set => SetProperty(ref _peaks, value);
        }
        private ObservableCollection<Peak> _peaks = new ObservableCollection<Peak>();
        /// <summary>
        /// Runs after every parameter change. The list is emptied first, so stale peaks vanish even
        /// when there is no data, no annotation holder or no X axis. The holder's ordinate-position
        /// annotations are also cleared before each search.
        /// </summary>
        private void FindPeak()
        {
            Peaks.Clear();
            if (_selectedData != null)
            {
                IAnnotationObjectsHolder annotationObjectsHolder = null;
                if (_selectedData is IParamObjectList pol)
                {
                    annotationObjectsHolder = pol.GetParamObjectByName("DataVectorBaseItems.AnnotationObjectsHolder") as IAnnotationObjectsHolder;
                }

                annotationObjectsHolder?.ClearAnnotations(AnnotationTypes.OrdinatePosAnnotation, 1);

                _selectedData.GetAxisByType(DimensionTypes.XAxis, out IVectorAxis xAxis);

                if (annotationObjectsHolder != null && xAxis != null && VectorOperations.FindPeaks(_selectedData, PeakStartX, PeakEndX, 0.5, PeakThresholdY, out List<PeakData> peaks))
                {
                    // Keeps the MaxPeaks tallest peaks, then orders them by location so numbering
                    // runs left to right. Heights 0.4 at 300, 0.9 at 350 and 0.6 at 420 with a
                    // limit of 2 give 1 at 350 and 2 at 420.
                    foreach (var peak in peaks.OrderByDescending((x) => x.PeakHeight).Take(MaxPeaks).OrderBy((x) => x.PeakLocation))
                    {
                        if (peak.PeakHeight != 0)
                        {
                            // Same five-significant-digit rounding as the marker setters; it
                            // overwrites the height stored in the returned PeakData.
                            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(peak.PeakHeight))) + 1);
                            peak.PeakHeight = scale * Math.Round(peak.PeakHeight / scale, 5);
                        }
                        Peaks.Add(new Peak()
                        {
                            Index = Peaks.Count + 1,
                            Wavelength = peak.PeakLocation,
                            Absorbance = peak.PeakHeight,
                        });
                    }
                }
            }

            AllowUsePeaksForWavelength = Peaks.Count > 0;
            // Redraws with the new peak labels; the data itself is unchanged, so no full refresh
            // is needed.
            RefreshAnnotations();
            Model.InvalidatePlot(false);
        }
        #endregion Commands
    }
}
