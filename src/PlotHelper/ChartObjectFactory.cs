/*
 * Builds themed OxyPlot PlotModels with a left value axis and a bottom axis. Each public builder
 * reads the WPF resources "PlotBackgroundColor" and "PlotNormalColor" and falls back to fixed
 * colors when they are absent. CreatePvCurvePlotModel builds its model directly. The custom and
 * kinetics builders resolve the colors the same way and pass them to the two-argument
 * CreateCustomCurvePlotModel. That overload hooks AxisChangedDelegate to both axes'
 * TransformChanged, so the vertical range refits to the data, and it adds a crosshair that follows
 * the mouse.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace Pegasus.Client.Core.CommonUI.PlotHelper
{
    public static class ChartObjectFactory
    {
        /// <summary>
        /// The model has no axis-change hook and no crosshair, so its axes keep whatever range
        /// OxyPlot computes or the user sets by zooming the vertical axis. Its fallback background
        /// is ChartConstants.BackgroundColor, not the grey used by the other builders.
        /// </summary>
        public static PlotModel CreatePvCurvePlotModel()
        {
            var plotModel = new PlotModel();
            var themeBackground = ChartConstants.BackgroundColor;
            // Needs a running WPF Application, because Application.Current is dereferenced
            // directly. The lookup returns null when no resource has this key, and the default
            // color is then kept.
            var tryFindResource = Application.Current.TryFindResource("PlotBackgroundColor");
            if (tryFindResource != null)
            {
                // The resource must be a SolidColorBrush. Any other brush type makes this cast
                // throw InvalidCastException.
                var backgroundColorBrush = (SolidColorBrush)tryFindResource;
                // Copies the WPF color channel by channel, alpha included, so a translucent theme
                // brush stays translucent in the plot.
                themeBackground = OxyColor.FromArgb(backgroundColorBrush.Color.A, backgroundColorBrush.Color.R, backgroundColorBrush.Color.G,
                    backgroundColorBrush.Color.B);
            }
            var themeForeground = ChartConstants.TextColor;
            tryFindResource = Application.Current.TryFindResource("PlotNormalColor");
            if (tryFindResource != null)
            {
                var foregroundColorBrush = (SolidColorBrush)tryFindResource;
                themeForeground = OxyColor.FromArgb(foregroundColorBrush.Color.A, foregroundColorBrush.Color.R, foregroundColorBrush.Color.G,
                    foregroundColorBrush.Color.B);
            }
            var margins = ChartConstants.Margins;
            plotModel.PlotMargins = margins;
            plotModel.SubtitleFontSize = 16;
            plotModel.TitleColor = themeForeground;
            plotModel.SubtitleColor = themeForeground;
            plotModel.Background = themeBackground;
            plotModel.PlotAreaBackground = themeBackground;
            plotModel.LegendTextColor = themeForeground;
            plotModel.LegendFontSize = 12;
            plotModel.IsLegendVisible = true;
            plotModel.LegendOrientation = LegendOrientation.Horizontal;
            plotModel.LegendPosition = LegendPosition.TopLeft;
            plotModel.LegendPlacement = LegendPlacement.Outside;
            //By default the first axis is on the left, the second at the bottom
            var verticalAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                TextColor = themeForeground,
                TitleColor = themeForeground,
                AxisTitleDistance = 10,
                AxislineColor = themeForeground,
                TicklineColor = themeForeground,
                MajorTickSize = 8,
                TitleFontSize = 13,
                AxislineThickness = 1.5,
                AxislineStyle = LineStyle.Solid,
                IsZoomEnabled = true
            };
            // This is the horizontal (bottom) axis. Zoom is disabled on it, so
            // only the vertical range can be zoomed.
            var horizontalAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                TextColor = themeForeground,
                TitleColor = themeForeground,
                AxislineColor = themeForeground,
                MajorTickSize = 8,
                TicklineColor = themeForeground,
                TitleFontSize = 13,
                AxislineThickness = 1.5,
                AxislineStyle = LineStyle.Solid,
                IsZoomEnabled = false
            };

            // The insertion order matters: AxisChangedDelegate treats Axes[0] as the vertical axis
            // and Axes[1] as the bottom one.
            plotModel.Axes.Add(verticalAxis);
            plotModel.Axes.Add(horizontalAxis);
            // The border takes the background color and zero thickness, so no frame is drawn
            // around the plot area.
            plotModel.PlotAreaBorderColor = themeBackground;
            plotModel.PlotAreaBorderThickness = new OxyThickness(0.0, 0.0, 0.0, 0.0);
            plotModel.SelectionColor = ChartConstants.MostRecentBlueLine;
            return plotModel;
        }

        /// <summary>
        /// Fits the vertical axis to the Y range of the plotted data plus a 10 % margin on each
        /// side. It needs at least two axes, because Axes[0] and Axes[1] are indexed before the
        /// null checks. Nothing changes unless some ScatterSeries has at least one point. Once that
        /// holds, the Y values of every LineSeries are included too.
        /// </summary>
        public static void AxisChangedDelegate(PlotModel plotModel)
        {
            if (plotModel.Axes[0] != null && plotModel.Axes[1] != null && plotModel.Series.Count != 0)
            {
                //Only rescale when a scatter series holds points:
                if (plotModel.Series.Any(x => x is ScatterSeries scatterSeries && scatterSeries?.Points.Count > 0))
                {
                    //Find the min & max Y of all points:
                    var yMinimum = double.MaxValue;
                    // MaxValue and MinValue are starting sentinels: the first point read replaces
                    // both.
                    var yMaximum = double.MinValue;
                    // Only points stored in each series' Points collection are read.
                    var xPointsOfScatterSeriesList = plotModel.Series.Where(x => x is ScatterSeries).Select(x => (x as ScatterSeries)?.Points).ToList();
                    for (var i = 0; i < xPointsOfScatterSeriesList.Count; i++)
                    {
                        for (var j = 0; j < xPointsOfScatterSeriesList[i].Count; j++)
                        {
                            yMinimum = Math.Min(yMinimum, xPointsOfScatterSeriesList[i][j].Y);
                            yMaximum = Math.Max(yMaximum, xPointsOfScatterSeriesList[i][j].Y);
                        }
                    }

                    // "is LineSeries" also matches types derived from LineSeries, so their points
                    // widen the range as well.
                    var xPointsOfLineSeriesList = plotModel.Series.Where(x => x is LineSeries).Select(x => (x as LineSeries)?.Points).ToList();
                    for (var i = 0; i < xPointsOfLineSeriesList.Count; i++)
                    {
                        for (var j = 0; j < xPointsOfLineSeriesList[i].Count; j++)
                        {
                            yMinimum = Math.Min(yMinimum, xPointsOfLineSeriesList[i][j].Y);
                            yMaximum = Math.Max(yMaximum, xPointsOfLineSeriesList[i][j].Y);
                        }
                    }

                    // Worked example: Y from 2 to 12 gives a margin of 1 and a range of 1 to 13.
                    var zoomMargin = (yMaximum - yMinimum) * 0.1;
                    // When every Y is equal, the range is zero, so the margin becomes 10 % of that
                    // value. For Y = 5 this gives 4.5 to 5.5. When every Y is 0, the margin stays
                    // 0 and the range is 0 to 0.
                    if (zoomMargin == 0) zoomMargin = yMinimum * 0.1;
                    // A negative Y minimum gives a negative margin here, which is flipped to
                    // positive. For all Y = -5 the margin is 0.5, giving -5.5 to -4.5.
                    if (zoomMargin < 0) zoomMargin *= -1;
                    // OxyPlot's Axis.Zoom does nothing while IsZoomEnabled is false, so zoom is
                    // switched on just for this call.
                    plotModel.Axes[0].IsZoomEnabled = true;
                    plotModel.Axes[0].Zoom(yMinimum - zoomMargin, yMaximum + zoomMargin);
                    // Switched off again afterwards, so after the first refit the user can no
                    // longer zoom the vertical axis with the mouse.
                    plotModel.Axes[0].IsZoomEnabled = false;
                }
            }
        }

        /// <summary>
        /// The fallback background here is (246, 247, 247), not ChartConstants.BackgroundColor.
        /// </summary>
        public static PlotModel CreateCustomCurvePlotModel()
        {
            //Default colors:
            var themeBackground = OxyColor.FromArgb(0xff, 246, 247, 247);
            var tryFindResource = Application.Current.TryFindResource("PlotBackgroundColor");
            if (tryFindResource != null)
            {
                var backgroundColorBrush = (SolidColorBrush)tryFindResource;
                themeBackground = OxyColor.FromArgb(backgroundColorBrush.Color.A, backgroundColorBrush.Color.R, backgroundColorBrush.Color.G,
                    backgroundColorBrush.Color.B);
            }
            var themeForeground = ChartConstants.TextColor;
            tryFindResource = Application.Current.TryFindResource("PlotNormalColor");
            if (tryFindResource != null)
            {
                var foregroundColorBrush = (SolidColorBrush)tryFindResource;
                themeForeground = OxyColor.FromArgb(foregroundColorBrush.Color.A, foregroundColorBrush.Color.R, foregroundColorBrush.Color.G,
                    foregroundColorBrush.Color.B);
            }
            // The colors are resolved once here, and the returned model does not follow later
            // theme resource changes.
            return CreateCustomCurvePlotModel(themeForeground, themeBackground);
        }

        /// <summary>
        /// Styles the model with the given colors and then adds behavior on top of the shared
        /// layout. The behavior is automatic vertical refitting and a mouse-following crosshair.
        /// </summary>
        public static PlotModel CreateCustomCurvePlotModel(OxyColor themeForeground, OxyColor themeBackground)
        {
            var plotModel = new PlotModel();
            var margins = ChartConstants.Margins;
            plotModel.PlotMargins = margins;
            plotModel.SubtitleFontSize = 16;
            plotModel.TitleColor = themeForeground;
            plotModel.SubtitleColor = themeForeground;
            plotModel.Background = themeBackground;
            plotModel.PlotAreaBackground = themeBackground;
            plotModel.LegendTextColor = themeForeground;
            plotModel.LegendFontSize = 12;
            plotModel.IsLegendVisible = true;
            plotModel.LegendOrientation = LegendOrientation.Horizontal;
            plotModel.LegendPosition = LegendPosition.TopLeft;
            plotModel.LegendPlacement = LegendPlacement.Outside;
            //By default the first axis is on the left, the second at the bottom
            var verticalAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                TextColor = themeForeground,
                TitleColor = themeForeground,
                AxisTitleDistance = 10,
                AxislineColor = themeForeground,
                TicklineColor = themeForeground,
                MajorTickSize = 8,
                TitleFontSize = 13,
                AxislineThickness = 1.5,
                AxislineStyle = LineStyle.Solid,
                IsZoomEnabled = true
            };
            var horizontalAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                TextColor = themeForeground,
                TitleColor = themeForeground,
                AxislineColor = themeForeground,
                MajorTickSize = 8,
                TicklineColor = themeForeground,
                TitleFontSize = 13,
                AxislineThickness = 1.5,
                AxislineStyle = LineStyle.Solid,
                IsZoomEnabled = false
            };

            // Both handlers capture this plotModel, so each model refits only its own data. A
            // change on either axis triggers the refit.
            verticalAxis.TransformChanged += (sender, e) => AxisChangedDelegate(plotModel);
            horizontalAxis.TransformChanged += (sender, e) => AxisChangedDelegate(plotModel);

            plotModel.Axes.Add(verticalAxis);
            plotModel.Axes.Add(horizontalAxis);
            plotModel.PlotAreaBorderColor = themeBackground;
            plotModel.PlotAreaBorderThickness = new OxyThickness(0.0, 0.0, 0.0, 0.0);
            //Add Crosshair:
            plotModel.SelectionColor = ChartConstants.MostRecentBlueLine;
            // Two white line annotations form the crosshair. They are added once and moved on
            // every mouse move, not recreated.
            var crosshairV = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                Color = OxyColors.White,
                StrokeThickness = 1.05,
                LineStyle = LineStyle.Solid
            };
            var crosshairH = new LineAnnotation
            {
                Type = LineAnnotationType.Horizontal,
                Color = OxyColors.White,
                StrokeThickness = 1.05,
                LineStyle = LineStyle.Solid
            };
            plotModel.Annotations.Add(crosshairV);
            plotModel.Annotations.Add(crosshairH);
            // Runs on every mouse move over the plot. It converts the pointer position into data
            // coordinates, using the model's default X and Y axes.
            plotModel.MouseMove += (s, e) =>
            {
                var p = Axis.InverseTransform(e.Position, plotModel.DefaultXAxis, plotModel.DefaultYAxis);
                crosshairV.X = p.X;
                // A vertical LineAnnotation uses only X and a horizontal one uses only Y, so the
                // zeros set here have no visible effect.
                crosshairV.Y = 0;
                crosshairH.X = 0;
                crosshairH.Y = p.Y;
                // Passing false redraws the plot without re-reading series data, which keeps each
                // mouse move cheap.
                plotModel.InvalidatePlot(false);
                // Marking the event handled stops later mouse-move handlers from processing this
                // move.
                e.Handled = true;
            };
            return plotModel;
        }

        /// <summary>
        /// Gives exactly the same model as the parameterless CreateCustomCurvePlotModel: same color
        /// lookup, same fallbacks and the same overload.
        /// </summary>
        public static PlotModel CreateKineticsCurvePlotModel()
        {
            //Default colors:
            var themeBackground = OxyColor.FromArgb(0xff, 246, 247, 247);
            var tryFindResource = Application.Current.TryFindResource("PlotBackgroundColor");
            if (tryFindResource != null)
            {
                var backgroundColorBrush = (SolidColorBrush)tryFindResource;
                themeBackground = OxyColor.FromArgb(backgroundColorBrush.Color.A, backgroundColorBrush.Color.R, backgroundColorBrush.Color.G,
                    backgroundColorBrush.Color.B);
            }
            var themeForeground = ChartConstants.TextColor;
            tryFindResource = Application.Current.TryFindResource("PlotNormalColor");
            if (tryFindResource != null)
            {
                var foregroundColorBrush = (SolidColorBrush)tryFindResource;
                themeForeground = OxyColor.FromArgb(foregroundColorBrush.Color.A, foregroundColorBrush.Color.R, foregroundColorBrush.Color.G,
                    foregroundColorBrush.Color.B);
            }
            return CreateCustomCurvePlotModel(themeForeground, themeBackground);
        }
    }
}
