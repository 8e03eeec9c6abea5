using System;
using System.Collections.Generic;
using System.Globalization;
using DataVectorInterfaces;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// One measurement as spectra views and reports show it. Report columns are the public
    /// properties; the application data types below add their own.
    /// </summary>
    public class SpectralDataInfo
    {
        public Guid Id { get; set; }

        public string SampleName { get; set; }

        public DateTime MeasurementTime { get; set; }

        public string Location { get; set; }

        public string BaselineCorrectionString { get; set; }

        public string PedestalPathLengthString { get; set; }

        /// <summary>
        /// The application's sub-type: the assay for colorimetric data, the protein type for
        /// protein data.
        /// </summary>
        public string ApplicationSubType { get; set; }

        public IDataVector DataVector { get; set; }

        public bool IsSample { get; set; }

        public bool VectorIsValid { get; set; }

        /// <summary>
        /// The measurement's stored results by name (not a report column).
        /// </summary>
        internal Dictionary<string, string> Results { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// Contaminant analysis of a measurement: the contaminants found and the concentration
    /// corrected for them.
    /// </summary>
    public class DeconvolutionData
    {
        public string Contaminants { get; set; }

        public double PureAvrConc { get; set; }

        /// <summary>
        /// Reads the analysis from a measurement's results ("PureAvrConc", "Contaminants");
        /// null when the measurement has none.
        /// </summary>
        internal static DeconvolutionData From(Dictionary<string, string> results)
        {
            if (!results.TryGetValue("PureAvrConc", out var conc))
            {
                return null;
            }

            results.TryGetValue("Contaminants", out var contaminants);
            return new DeconvolutionData
            {
                Contaminants = contaminants,
                PureAvrConc = double.Parse(conc, CultureInfo.InvariantCulture)
            };
        }
    }
}
