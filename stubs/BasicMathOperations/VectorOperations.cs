// Stand-in for the maker's BasicMathOperations library: smoothing and peak search on a data vector.
using System;
using System.Collections.Generic;
using System.Linq;
using DataVectorInterfaces;

namespace BasicMathOperations
{
    public class PeakData
    {
        public double PeakLocation { get; set; }

        public double PeakHeight { get; set; }
    }

    public static class VectorOperations
    {
        /// <summary>
        /// Smooths the ordinate in place with a centred moving average over the given number of
        /// points (fewer at the ends); the abscissa is unchanged.
        /// </summary>
        public static void Smooth(IDataVector dv, int points)
        {
            dv.GetAxisByType(DimensionTypes.Ordinate, out var yAxis);
            if (yAxis == null || points < 2)
            {
                return;
            }

            yAxis.GetData(out var y);
            var source = (double[])y.Clone();
            int half = points / 2;
            for (int i = 0; i < y.Length; i++)
            {
                int from = Math.Max(0, i - half);
                int to = Math.Min(y.Length - 1, i + half);
                double sum = 0;
                for (int k = from; k <= to; k++)
                {
                    sum += source[k];
                }

                y[i] = sum / (to - from + 1);
            }
        }

        /// <summary>
        /// Finds the local maxima with abscissa between startX and endX (either order) and ordinate
        /// at or above threshold. Of two peaks closer than minSeparation the taller is kept. Each
        /// peak gives its abscissa and its ordinate value. Returns whether any peak was found.
        /// </summary>
        public static bool FindPeaks(IDataVector dv, double startX, double endX, double minSeparation,
            double threshold, out List<PeakData> peaks)
        {
            peaks = new List<PeakData>();
            dv.GetAxisByType(DimensionTypes.ContinuousAbscissa, out var xAxis);
            dv.GetAxisByType(DimensionTypes.Ordinate, out var yAxis);
            if (xAxis == null || yAxis == null)
            {
                return false;
            }

            xAxis.GetData(out var x);
            yAxis.GetData(out var y);
            double low = Math.Min(startX, endX);
            double high = Math.Max(startX, endX);
            var found = new List<PeakData>();
            for (int i = 1; i + 1 < x.Length && i + 1 < y.Length; i++)
            {
                if (x[i] >= low && x[i] <= high && y[i] >= threshold && y[i] > y[i - 1] && y[i] >= y[i + 1])
                {
                    found.Add(new PeakData { PeakLocation = x[i], PeakHeight = y[i] });
                }
            }

            var kept = new List<PeakData>();
            foreach (var peak in found.OrderByDescending(p => p.PeakHeight))
            {
                if (kept.All(p => Math.Abs(p.PeakLocation - peak.PeakLocation) >= minSeparation))
                {
                    kept.Add(peak);
                }
            }

            peaks = kept.OrderBy(p => p.PeakLocation).ToList();
            return peaks.Count > 0;
        }
    }
}
