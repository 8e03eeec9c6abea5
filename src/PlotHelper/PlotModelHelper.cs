/*
 * Turns data into OxyPlot series. A data vector becomes a line series, and the titles of the
 * caller's axes are set while doing so. A standard-deviation array becomes a scatter series whose
 * marker, colour and title depend on a numeric id.
 */
using System;
using System.Globalization;
using DataVectorInterfaces;
using DataVectorOperations;
using DataVectorResources;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Pegasus.Client.Core.Resources.Localization;


namespace Pegasus.Client.Core.CommonUI.PlotHelper
{
    public static class PlotModelHelper
    {
        public static LineSeries GetLineSeriesFromDataVector(
            OxyColor color,
            IDataVector dataVector,
            Axis verticalAxis,
            Axis horizontalAxis)
        {
            var line = new LineSeries
            {
                Title = dataVector.Title.StartsWith(".") ? "0" + dataVector.Title : dataVector.Title,
                Color = color,
                StrokeThickness = 2,
                
            };
            line.CanTrackerInterpolatePoints = false;
            line.TrackerFormatString = "{0} " + Environment.NewLine + "{1}: {2:0.0} " + Environment.NewLine +
                                       "{3}: {4:0.00} ";
            
            VectorTools.GetXYPairs(ref dataVector, out var x, out var y);

            var xp = new double[]{};
            var yp = new double[]{};
            
            x?.GetData(out xp);
            y?.GetData(out yp);

            if (y != null)
            {
                // The vertical axis gets a fixed localized title whenever a Y vector exists.
                verticalAxis.Title = Strings.str10mmAbs;
            }

            // A failure while reading the unit or looking up its title is only written to the
            // console. The horizontal axis then keeps its previous title.
            try
            {
                if (x != null)
                {
                    horizontalAxis.Title = DataVectorStrings.GetLongAxisTitle((AxisTypes)x.AxisUnit);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Stops at the shorter of the two arrays, so values left over in the longer one are
            // not plotted.
            for (var i = 0; i < xp.Length && i < yp.Length; i++)
            {
                var point = new DataPoint(xp[i], yp[i]);
                line.Points.Add(point);
            }

            return line;
        }

        /// <summary>
        /// Only the ids 1000, 200, 100, 50 and 30 get a styled, titled series; any other id gets a
        /// default series with no title. Decimal titles use the current culture, so 200 can show as
        /// "0,2 mm".
        /// </summary>
        public static ScatterSeries GetDeviationScatterSeries(int pedId, float[] stdDev, int count)
        {
            var scatterSeries = new ScatterSeries();
            switch (pedId)
            {
                case 1000:

                    scatterSeries = new ScatterSeries
                    {
                        MarkerFill = OxyColors.Transparent,
                        MarkerStroke = ChartConstants.GreenLine,
                        MarkerStrokeThickness = 2,
                        MarkerType = MarkerType.Circle,
                        MarkerSize = 5,
                        Title = 1.ToString("F0") + " mm"
                    };

                    break;
                case 200:
                    scatterSeries = new ScatterSeries
                    {
                        MarkerFill = OxyColors.Transparent,
                        MarkerStroke = ChartConstants.YellowLine,
                        MarkerStrokeThickness = 2,
                        MarkerType = MarkerType.Square,
                        MarkerSize = 5,
                        Title = 0.2.ToString("F1", CultureInfo.CurrentCulture) + " mm"
                    };
                    break;
                case 100:
                    scatterSeries = new ScatterSeries
                    {
                        MarkerFill = OxyColors.Transparent,
                        MarkerStroke = ChartConstants.RedLine,
                        MarkerStrokeThickness = 2,
                        MarkerType = MarkerType.Diamond,
                        MarkerSize = 5,
                        Title = 0.1.ToString("F1", CultureInfo.CurrentCulture) + " mm"
                    };
                    break;
                case 50:
                    scatterSeries = new ScatterSeries
                    {
                        MarkerFill = OxyColors.Transparent,
                        MarkerStroke = ChartConstants.VioletLine,
                        MarkerStrokeThickness = 2,
                        MarkerType = MarkerType.Triangle,
                        MarkerSize = 5,
                        Title = 0.05.ToString("F2", CultureInfo.CurrentCulture) + " mm"
                    };

                    break;

                case 30:
                    scatterSeries = new ScatterSeries
                    {
                        MarkerFill = OxyColors.Transparent,
                        MarkerStroke = ChartConstants.OrangeLine,
                        MarkerStrokeThickness = 2,
                        MarkerType = MarkerType.Star,
                        MarkerSize = 5,
                        Title = 0.03.ToString("F2", CultureInfo.CurrentCulture) + " mm"
                    };
                    break;
            }

            // X is the 1-based position and Y is the deviation, so count 3 gives (1, stdDev[0]),
            // (2, stdDev[1]) and (3, stdDev[2]). count must not exceed the length of stdDev.
            for (var i = 0; i < count; i++)
            {
                var dataPoint = new ScatterPoint(i + 1, stdDev[i]);
                scatterSeries.Points.Add(dataPoint);
            }

            return scatterSeries;
        }
    }
}
