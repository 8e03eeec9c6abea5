// Stand-in for the maker's DataVectorOperations library: reading axes and values out of a data vector.
using DataVectorInterfaces;

namespace DataVectorOperations
{
    public static class VectorTools
    {
        /// <summary>
        /// Gives the vector's abscissa (e.g. wavelength) as x and its ordinate (e.g. absorbance) as y;
        /// both null for a null vector.
        /// </summary>
        public static void GetXYPairs(ref IDataVector dv, out IVectorAxis x, out IVectorAxis y)
        {
            x = null;
            y = null;
            if (dv == null)
            {
                return;
            }

            dv.GetAxisByType(DimensionTypes.ContinuousAbscissa, out x);
            dv.GetAxisByType(DimensionTypes.Ordinate, out y);
        }

        /// <summary>
        /// Sets y to the ordinate at abscissa x, interpolated linearly between the two nearest points
        /// (exact at a point); NaN when x lies outside the data.
        /// </summary>
        public static void ExtractElement(this IDataVector dv, double x, ref double y)
        {
            y = double.NaN;
            GetXYPairs(ref dv, out var xAxis, out var yAxis);
            if (xAxis == null || yAxis == null)
            {
                return;
            }

            xAxis.GetData(out var xs);
            yAxis.GetData(out var ys);
            for (int i = 0; i < xs.Length && i < ys.Length; i++)
            {
                if (xs[i] == x)
                {
                    y = ys[i];
                    return;
                }

                if (i + 1 < xs.Length && i + 1 < ys.Length && (xs[i] - x) * (xs[i + 1] - x) < 0)
                {
                    y = ys[i] + (ys[i + 1] - ys[i]) * (x - xs[i]) / (xs[i + 1] - xs[i]);
                    return;
                }
            }
        }
    }
}
