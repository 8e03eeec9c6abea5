using System.Collections.Generic;
using DataStorage.SharedObjects;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// A custom-method measurement (blank, standard or sample) with its result values.
    /// </summary>
    public class CustomSpectralData : SpectralDataInfo
    {
        public bool IsStandard { get; set; }

        public bool IsBlank { get; set; }

        /// <summary>
        /// Index in the experiment's measurements of the standard that last calibrated the
        /// method; negative when none did.
        /// </summary>
        public int LastCalibrationIndex { get; set; } = -1;

        public string AnalyticalWavelengthString { get; set; }

        /// <summary>
        /// The stored quantitation results (curve vectors, R², coefficients).
        /// </summary>
        public Dictionary<string, object> QuantResultList { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// One value per result column of the method: [0] concentration, [1] absorbance, then
        /// the formulas.
        /// </summary>
        public List<object> QuantResultValues { get; set; } = new List<object>();
    }

    /// <summary>
    /// The method of a custom-method experiment and the names of its result columns.
    /// </summary>
    public class CustomMethodData
    {
        public CustomMethodParametersInfo Method { get; set; }

        public List<string> DynamicColumnNames { get; set; } = new List<string>();
    }
}
