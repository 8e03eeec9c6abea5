/*
 * Carries protein measurement results for views and reports: A280 data with extinction
 * coefficient, molecular weight and contaminant analysis, a labelled variant adding two dyes, and
 * A205 data. ProteinA205SpectralData derives from SpectralDataInfo directly, so it has neither the
 * contaminant analysis nor ProteinSubType. ExtractProteinWibDeconvolution fills DeconvolutionData
 * and Contaminants from the inherited Results dictionary, so it must run after that dictionary is
 * filled.
 */
using System.Collections.Generic;
using Pegasus.Common.Constants;

namespace Pegasus.Client.Core.ViewObjects
{
    public class ProteinA280SpectralData : SpectralDataInfo
    {
        public ProteinUnitsEnum ConcUnit { get; set; }

        public double AvgConc { get; set; }

        public double AvgA280 { get; set; }

        public double AvgA260280 { get; set; }

        /// <summary>
        /// The protein type ("Bsa", "OtherProteinE1", …), which is the application's sub-type.
        /// </summary>
        public string ProteinSubType => ApplicationSubType;

        public double ExtCoeff { get; set; }

        public double ExtCoeff1000 { get; set; }

        public double MolWeight { get; set; }

        public string Contaminants { get; set; }

        public DeconvolutionData DeconvolutionData { get; set; }

        /// <summary>
        /// Absorbances at the report's monitor wavelengths, in their order.
        /// </summary>
        public List<double> Absorbances { get; set; } = new List<double>();

        /// <summary>
        /// Reads the contaminant analysis stored with the measurement.
        /// </summary>
        public void ExtractProteinWibDeconvolution()
        {
            // This is null when Results lacks "PureAvrConc". A value there that is not
            // invariant-culture number text throws a FormatException.
            DeconvolutionData = DeconvolutionData.From(Results);
            // With no analysis, Contaminants becomes null, replacing any earlier value.
            Contaminants = DeconvolutionData?.Contaminants;
        }
    }

    /// <summary>
    /// Inherits the A280 fields and extraction; Dye1 and Dye2 stay null until set.
    /// </summary>
    public class ProteinsLabelsSpectralData : ProteinA280SpectralData
    {
        public Dye Dye1 { get; set; }

        public double Dye1Concentration { get; set; }

        public double Dye1Absorbance { get; set; }

        public Dye Dye2 { get; set; }

        public double Dye2Concentration { get; set; }

        public double Dye2Absorbance { get; set; }

        public bool IsSlopingDyeCorrection { get; set; }

        public string AnalysisCorrectionString { get; set; }
    }

    public class ProteinA205SpectralData : SpectralDataInfo
    {
        public ProteinUnitsEnum ConcUnit { get; set; }

        public double AvgConc { get; set; }

        public double AvgA205 { get; set; }

        public double AvgA280 { get; set; }

        /// <summary>
        /// The A205 method (e.g. "Scopes").
        /// </summary>
        public string ProteinType { get; set; }

        public List<double> ProteinA205Absorbances { get; set; } = new List<double>();
    }
}
