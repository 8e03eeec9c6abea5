// Stand-in for the maker's DataStorage.SharedObjects library: reading stored quantitation results.
using System;
using System.Collections.Generic;
using System.Globalization;
using DataStorage.SharedObjects_S;
using DataVectorInterfaces;

namespace DataStorage.SharedObjects
{
    public static class ResultExtensions
    {
        /// <summary>
        /// Turns a number stored in invariant culture (e.g. "0.99876") into the current culture's
        /// spelling; text that is no number is returned as it is.
        /// </summary>
        public static string MakeInvariantFloatStringCultureSpecific(this string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                ? value.ToString(CultureInfo.CurrentCulture)
                : text;
        }

        /// <summary>
        /// Reads a stored curve-type name: "Interpolation" or a CurveTypeEnum name; anything else is Linear.
        /// </summary>
        public static CurveTypeEnum ConvertFromStringCurveType(this string curveType)
        {
            if (string.Equals(curveType, "Interpolation", StringComparison.OrdinalIgnoreCase))
            {
                return CurveTypeEnum.Linear2Point;
            }

            return Enum.TryParse(curveType, true, out CurveTypeEnum value) ? value : CurveTypeEnum.Linear;
        }

        /// <summary>
        /// Fills the standards' concentrations and absorbances from the stored pairs vector
        /// ("absconcpairs" or "ConcentrationXYPairs": X concentration, Y absorbance). With
        /// replicates above 1, up to that many consecutive points of one concentration (the replicates
        /// of a standard) are averaged into one point.
        /// </summary>
        public static void GetColorimetricsAnalysisResult(this Dictionary<string, object> quantResults, int replicates,
            List<double> concentrations, List<double> absorbances)
        {
            object stored;
            if (quantResults == null ||
                !quantResults.TryGetValue("absconcpairs", out stored) && !quantResults.TryGetValue("ConcentrationXYPairs", out stored))
            {
                return;
            }

            var vector = stored?.ToString().DeserializeDVFromString();
            if (vector == null)
            {
                return;
            }

            vector.GetAxisByType(DimensionTypes.ContinuousAbscissa, out var xAxis);
            vector.GetAxisByType(DimensionTypes.Ordinate, out var yAxis);
            xAxis.GetData(out var x);
            yAxis.GetData(out var y);
            for (int i = 0; i < x.Length;)
            {
                int count = 1;
                double sum = y[i];
                while (count < replicates && i + count < x.Length && x[i + count] == x[i])
                {
                    sum += y[i + count];
                    count++;
                }

                concentrations.Add(x[i]);
                absorbances.Add(sum / count);
                i += count;
            }
        }
    }
}
