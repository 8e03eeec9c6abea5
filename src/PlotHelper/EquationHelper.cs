/*
 * Builds OxyPlot content for a calibration curve: a text equation from polynomial coefficients,
 * the fitted line, violet standard points, orange sample points and orange guide lines to a
 * measured point. AddStandardVectorData is the entry point. It clears the model's series and reads
 * the R² value, the curve vector and the coefficients from a results dictionary, accepting two
 * spellings of each key. It then titles the plot and, when coefficients exist, passes the text
 * from GetEquationFromStandardDataVectors as the title of the line that
 * AddStandardLineSeriesFromDv adds. All the helpers change the same PlotModel.
 * AddStandardScatterPoints and AddStandardVectorData clear annotations, so guides from
 * AddMeasurementPointGuides must be added after them to stay visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataStorage.SharedObjects;
using DataStorage.SharedObjects_S;
using DataVectorInterfaces;
using DataVectorOperations;
using DataVectorResources;
using Microsoft.Extensions.Logging;
using NServiceKit.Text;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using Pegasus.Common.Utilities;

namespace Pegasus.Client.Core.CommonUI.PlotHelper
{
    public static class EquationHelper
    {
        /// <summary>
        /// Shared by the class's static methods; in this class only AddMeasurementPointGuides
        /// writes to it.
        /// </summary>
        private static ILogger Logger = CommonLogger.GetCurrent(typeof(EquationHelper));

        /// <summary>
        /// Coefficients are indexed by power: [0] is the constant term, [1] the X term, and so on.
        /// With null or fewer than two coefficients the result is an empty string. Example:
        /// SecondDegreePoly with {0.1, 2, -0.5} gives "Y = -0.50000X² + 2.00000X + 0.10000".
        /// </summary>
        public static string GetEquationFromStandardDataVectors(
            CurveTypeEnum curveType,
            IList<double> correctionPolynomialList)
        {
            var equation = string.Empty;
            if (correctionPolynomialList != null && correctionPolynomialList.Count >= 2)
            {
                equation = "Y = ";
                // A curve type not listed here, or a list too short for its case, leaves the
                // result as just "Y = ". For example, SecondDegreePoly with two coefficients gives
                // "Y = ".
                switch (curveType)
                {
                    // Prints only the slope, since the line passes through the origin.
                    case CurveTypeEnum.LinearThruZero:
                        // F5 uses the current culture, so the decimal separator can be a comma.
                        // The leading coefficient keeps its own sign, so -0.5 prints as
                        // "-0.50000".
                        equation += correctionPolynomialList[1].ToString("F5") +
                                    "X";
                        break;
                    case CurveTypeEnum.Linear:
                        // Example: Linear with {-1.2, 3} gives "Y = 3.00000X - 1.20000". A
                        // constant of exactly 0 adds nothing.
                        equation += correctionPolynomialList[1].ToString("F5") +
                                    "X" + GetEquationPart(correctionPolynomialList[0], "");
                        break;
                    // Interpolation between the standards has no single equation.
                    case CurveTypeEnum.Linear2Point:
                        return string.Empty;
                    case CurveTypeEnum.SecondDegreePolyThruZero:
                        // Prints the X² and X terms and leaves out the constant term.
                        if (correctionPolynomialList.Count >= 3)
                        {
                            equation += correctionPolynomialList[2].ToString("F5") +
                                        "X²" + GetEquationPart(correctionPolynomialList[1], "X");
                        }

                        break;
                    case CurveTypeEnum.SecondDegreePoly:
                        if (correctionPolynomialList.Count >= 3)
                        {
                            equation += correctionPolynomialList[2].ToString("F5") +
                                        "X²" + GetEquationPart(correctionPolynomialList[1], "X") +
                                        GetEquationPart(correctionPolynomialList[0], "");
                        }

                        break;
                    case CurveTypeEnum.ThirdDegreePolyThruZero:
                        // Leaves out the constant term, as SecondDegreePolyThruZero does.
                        if (correctionPolynomialList.Count >= 4)
                        {
                            equation += correctionPolynomialList[3].ToString("F5") +
                                        "X³" + GetEquationPart(correctionPolynomialList[2], "X²") +
                                        GetEquationPart(correctionPolynomialList[1], "X");
                        }

                        break;

                    case CurveTypeEnum.ThirdDegreePoly:
                        if (correctionPolynomialList.Count >= 4)
                        {
                            equation += correctionPolynomialList[3].ToString("F5") +
                                        "X³" + GetEquationPart(correctionPolynomialList[2], "X²") +
                                        GetEquationPart(correctionPolynomialList[1], "X") +
                                        GetEquationPart(correctionPolynomialList[0], "");
                        }

                        break;
                }
            }

            return equation;
        }

        // To make the output show "- ##" rather than "+ -##" where the y-intercept is negative
        private static string GetEquationPart(double value, string xString)
        {
            // A zero value gives an empty string, and so does NaN, because both comparisons below
            // are false for it. Example: -2.5 with "X" gives " - 2.50000X".
            var equation = "";
            if (value > 0)
            {
                return " + " +
                       Math.Abs(value).ToString("F5") + xString;
            }

            if (value < 0)
            {
                return " - " +
                       Math.Abs(value).ToString("F5") + xString;
            }

            return equation;
        }

        /// <summary>
        /// Draws the curve vector as a cyan line titled seriesTitle and titles the model's first
        /// two axes from the method settings. The model must already hold at least two axes,
        /// because Axes[0] and Axes[1] are indexed directly.
        /// </summary>
        public static void AddStandardLineSeriesFromDv(
            string seriesTitle,
            IDataVector dv,
            PlotModel curveModel,
            CustomMethodParametersInfo method)
        {
            var line = new LineSeries
            {
                Color = OxyColor.FromRgb(41, 229, 255),
                StrokeThickness = 1.5,
                
            };
            // The tracker snaps to stored points only and does not show values between them.
            line.CanTrackerInterpolatePoints = false;
            // In the LineSeries tracker, {0} is the series title, {1} and {2} are the X axis title
            // and value, and {3} and {4} are the Y axis title and value.
            line.TrackerFormatString = "{0} " + Environment.NewLine + "{1}: {2:0.0} " + Environment.NewLine +
                                       "{3}: {4:0.00} ";
            line.Title = seriesTitle;
            
            VectorTools.GetXYPairs(ref dv, out var x, out var y);

            // Empty defaults let the point loop run zero times when GetXYPairs yields no X vector.
            var xp = new double[]{};
            var yp = new double[]{};
            x?.GetData(out xp);
            y?.GetData(out yp);

            if (y != null)
            {
                if (method.AnalysisEquation != null)
                {
                    curveModel.Axes[0].Title = method.AnalysisEquation.EquationName;
                }
                else
                {
                    // Used when the method has no analysis equation; the title is built from the
                    // analysis wavelength.
                    curveModel.Axes[0].Title = $"A({method.AnalysisWavelength})";
                }
            }

            // A failure while building the units text is only written to the console. That axis
            // then keeps its previous title, and the line is still drawn.
            try
            {
                if (x != null)
                {
                    curveModel.Axes[1].Title = method.ResultName + " (" +
                                               CustomUtility
                                                   .GetCustomMethodUnitsEnumString(method
                                                       .ResultUnits) + ")";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Points are paired by index up to the X count, so the Y data must hold at least as
            // many values.
            for (int i = 0; i < xp.Length; i++)
            {
                DataPoint point = new DataPoint(xp[i], yp[i]);
                line.Points.Add(point);
            }


            if (!curveModel.Series.Contains(line))
            {
                curveModel.Series.Add(line);
            }
        }

        /// <summary>
        /// Draws two orange segments that meet at (con, abs). One is horizontal at Y = abs and ends
        /// at X = con; the other is vertical at X = con and ends at Y = abs. For example, con 2.5
        /// and abs 0.8 give a corner at (2.5, 0.8). Unlike the scatter helpers, this method neither
        /// resets the axes nor invalidates the plot.
        /// </summary>
        public static void AddMeasurementPointGuides(PlotModel curveModel, double con, double abs)
        {
            // A NaN concentration means there is no point to mark, so nothing is drawn or logged.
            if (double.IsNaN(con))
            {
                return;
            }

            var orange = OxyColor.FromRgb(253, 144, 1);

            var lineAnno2 = new LineAnnotation
            {
                Type = LineAnnotationType.Horizontal,
                Y = abs,
                MaximumX = con,
                Color = orange,
                LineStyle = LineStyle.Solid
            };
            var lineAnno = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                X = con,
                MaximumY = abs,
                Color = orange,
                LineStyle = LineStyle.Solid
            };
            curveModel.Annotations.Add(lineAnno);
            curveModel.Annotations.Add(lineAnno2);

            Logger.LogDebug(string.Format("Annotations:{0},{1}", con, abs));
        }

        /// <summary>
        /// Each call adds a new one-point series rather than appending to an existing sample
        /// series. RemoveSampleScatterPoints later empties that series but leaves it in the model.
        /// </summary>
        public static void AddSampleScatterPoints(PlotModel curveModel, double con, double abs)
        {
            OxyColor orange = OxyColor.FromRgb(253, 144, 1);

            var scatterSeries1 = new ScatterSeries
            {
                MarkerFill = orange,
                MarkerStroke = orange,
                MarkerStrokeThickness = 1,
                MarkerType = MarkerType.Circle,
                MarkerSize = 5,
            };

            scatterSeries1.Points.Add(new ScatterPoint(con, abs));
            curveModel.Series.Add(scatterSeries1);
            // The axes are reset first, so the redraw that follows fits the axis ranges to the new
            // point as well.
            curveModel.ResetAllAxes();
            curveModel.InvalidatePlot(true);
        }


        /// <summary>
        /// Looks through every series whose exact type is ScatterSeries, including the violet
        /// standards series. In each one it removes at most the first point whose coordinates,
        /// rounded to three decimals, equal con and abs exactly. For example, a point at (1.23449,
        /// 0.5) matches con 1.234 and abs 0.5, but not con 1.2345.
        /// </summary>
        public static void RemoveSampleScatterPoints(PlotModel curveModel, double con, double abs)
        {
            var scatterSeries = curveModel.Series.Where(x => x.GetType() == typeof(ScatterSeries));
            foreach (var series in scatterSeries)
            {
                var scatter = series as ScatterSeries;
                if (scatter != null)
                {
                    var p = scatter.Points.Find((ScatterPoint r) =>
                        Math.Round(r.X, 3).Equals(con) && Math.Round(r.Y, 3).Equals(abs));

                    if (p != null)
                    {
                        scatter.Points.Remove(p);
                    }
                }
            }

            curveModel.ResetAllAxes();
            curveModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Does nothing unless both lists are non-null and non-empty.
        /// </summary>
        public static void AddStandardScatterPoints(PlotModel curveModel, List<double> conList,
            List<double> absList)
        {
            if (absList != null && (absList.Count > 0 && conList != null) && conList.Count > 0)
            {
                OxyColor violet = OxyColor.FromRgb(210, 28, 255);

                var scatterSeries1 = new ScatterSeries
                {
                    MarkerFill = violet,
                    MarkerStroke = violet,
                    MarkerStrokeThickness = 1,
                    MarkerType = MarkerType.Circle,
                    MarkerSize = 5
                };

                // Pairs are taken by index up to the concentration count, so absList must be at
                // least as long as conList.
                for (int i = 0; i < conList.Count; i++)
                {
                    scatterSeries1.Points.Add(new ScatterPoint(conList[i], absList[i]));
                }

                curveModel.Series.Add(scatterSeries1);
                curveModel.ResetAllAxes();
                // Clearing annotations also removes any guide lines added earlier by
                // AddMeasurementPointGuides.
                curveModel.Annotations.Clear();
                curveModel.InvalidatePlot(true);
            }
        }

        public static void AddStandardVectorData(
            PlotModel curveModel,
            Dictionary<string, object> mResults,
            CustomMethodParametersInfo method)
        {
            String dvString;
            string curveType = CustomStandardSettings.GetCurveType(method.CurveType);
            var standardDataVectors = new StandardDataVectors {CurveType = curveType};

            // Clears all earlier series, including standard and sample scatter points, so those
            // must be added after this call.
            curveModel.Series.Clear();

            // Lower-case keys are checked before their PascalCase forms. If both are present, the
            // lower-case value wins.
            if (mResults.ContainsKey("r2value"))
            {
                dvString = mResults["r2value"].ToString();
                standardDataVectors.R2Value = dvString.MakeInvariantFloatStringCultureSpecific();
            }
            else if (mResults.ContainsKey("R2Value"))
            {
                dvString = mResults["R2Value"].ToString();
                standardDataVectors.R2Value = dvString.MakeInvariantFloatStringCultureSpecific();
            }

            if (mResults.ContainsKey("absconcpairs"))
            {
                dvString = mResults["absconcpairs"].ToString();
                standardDataVectors.AbsConcPairsDataVector = dvString.DeserializeDVFromString();
            }
            else if (mResults.ContainsKey("ConcentrationXYPairs"))
            {
                dvString = mResults["ConcentrationXYPairs"].ToString();
                standardDataVectors.AbsConcPairsDataVector = dvString.DeserializeDVFromString();
            }

            if (mResults.ContainsKey("standardcurve"))
            {
                dvString = mResults["standardcurve"].ToString();
                standardDataVectors.StandardsDataVector = dvString.DeserializeDVFromString();
                // If neither R² key was present, R2Value keeps whatever StandardDataVectors holds
                // by default when it is shown in this title.
                curveModel.Title = "Curve Type: " + curveType + "  R2 Value: " + standardDataVectors.R2Value;
                curveModel.TitleFontSize = 12.0;


                if (mResults.ContainsKey("CorrectionPolynomial"))
                {
                    // The coefficient list is parsed from its serialized text form and is indexed
                    // by power, as GetEquationFromStandardDataVectors expects. Without this key
                    // the model is left with no series after the clear above.
                    var statResults =
                        TypeSerializer.DeserializeFromString<List<double>>(mResults["CorrectionPolynomial"]
                            .ToString());

                    EquationHelper.AddStandardLineSeriesFromDv(
                        EquationHelper.GetEquationFromStandardDataVectors(method.CurveType, statResults),
                        standardDataVectors.StandardsDataVector,
                        curveModel,
                        method);
                }


                // Axis reset, annotation clearing and redraw happen only when one of the two curve
                // keys exists. Otherwise the cleared model is not invalidated here.
                curveModel.ResetAllAxes();
                curveModel.Annotations.Clear();
                curveModel.InvalidatePlot(true);
            }
            else if (mResults.ContainsKey("StandardCurve"))
            {
                dvString = mResults["StandardCurve"].ToString();
                standardDataVectors.StandardsDataVector = dvString.DeserializeDVFromString();
                curveModel.Title = "Curve Type: " + curveType + "  R2 Value: " + standardDataVectors.R2Value;
                curveModel.TitleFontSize = 12.0;


                if (mResults.ContainsKey("CorrectionPolynomial"))
                {
                    var statResults =
                        TypeSerializer.DeserializeFromString<List<double>>(mResults["CorrectionPolynomial"]
                            .ToString());

                    EquationHelper.AddStandardLineSeriesFromDv(
                        EquationHelper.GetEquationFromStandardDataVectors(method.CurveType, statResults),
                        standardDataVectors.StandardsDataVector,
                        curveModel,
                        method);
                }


                curveModel.ResetAllAxes();
                curveModel.Annotations.Clear();
                curveModel.InvalidatePlot(true);
            }
        }
    }
}
