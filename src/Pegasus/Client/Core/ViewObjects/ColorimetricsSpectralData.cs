using System.Collections.Generic;
using System.Linq;
using Pegasus.Common.Constants;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// A colorimetric protein assay measurement (BCA, Bradford, …): a standard or a sample.
    /// </summary>
    public class ColorimetricsSpectralData : SpectralDataInfo
    {
        public ProteinUnitsEnum ConcUnit { get; set; }

        public double AvgConc { get; set; }

        /// <summary>
        /// The absorbance at the assay's wavelength.
        /// </summary>
        public double ProteinWavelengthAbsorbance { get; set; }

        public bool IsStandard { get; set; }

        /// <summary>
        /// 0-based number of the standard this measurement belongs to.
        /// </summary>
        public int StandardIndex { get; set; }

        /// <summary>
        /// 1-based replicate number of a standard's measurement.
        /// </summary>
        public int ReplicateIndex { get; set; }

        public StandardDataInfo StandardDataInfo { get; set; } = new StandardDataInfo();

        /// <summary>
        /// The stored quantitation results (curve vectors, R², coefficients).
        /// </summary>
        public Dictionary<string, object> QuantResultList { get; set; } = new Dictionary<string, object>();

        public List<double> Absorbances { get; set; } = new List<double>();
    }

    /// <summary>
    /// A calibration standard: its concentration and the absorbances of its replicates.
    /// </summary>
    public class StandardDataInfo
    {
        public double Concentration { get; set; }

        public int ReplicateNumber { get; set; }

        /// <summary>
        /// The curve type as stored ("Interpolation", "Linear", …).
        /// </summary>
        public string CurveType { get; set; }

        public List<double> ReplicateAbsorbances { get; set; } = new List<double>();

        public double AverageAbsorbance { get; set; }

        public void CalculateAverageAbsorbance()
        {
            AverageAbsorbance = ReplicateAbsorbances.Count == 0 ? 0 : ReplicateAbsorbances.Average();
        }
    }
}
