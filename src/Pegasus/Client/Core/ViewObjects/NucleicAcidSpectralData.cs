/*
 * Carries nucleic-acid measurement results for views and reports: averaged concentration and
 * ratios, monitor-wavelength absorbances and contaminant analysis, with MicroArraySpectralData
 * adding two dye labels. ExtractNucleicAcidWibDeconvolution reads the analysis from the inherited
 * Results dictionary. It must therefore run after Results is filled.
 */
using System.Collections.Generic;
using Pegasus.Common.Constants;

namespace Pegasus.Client.Core.ViewObjects
{
    public class NucleicAcidSpectralData : SpectralDataInfo
    {
        public NucleicAcidUnitsEnum ConcUnit { get; set; }

        public double AvgConc { get; set; }

        public double AvgA260280 { get; set; }

        public double AvgA260230 { get; set; }

        public double AvgA260 { get; set; }

        public double AvgA280 { get; set; }

        public double Factor { get; set; }

        public string OligoSequence { get; set; }

        public string Contaminants { get; set; }

        public DeconvolutionData DeconvolutionData { get; set; }

        /// <summary>
        /// Absorbances at the report's monitor wavelengths, in their order.
        /// </summary>
        public List<double> NucleicAcidAbsorbances { get; set; } = new List<double>();

        /// <summary>
        /// Reads the contaminant analysis stored with the measurement.
        /// </summary>
        public void ExtractNucleicAcidWibDeconvolution()
        {
            // From gives null when Results has no "PureAvrConc" key, and throws a FormatException
            // when that value is not invariant-culture number text.
            DeconvolutionData = DeconvolutionData.From(Results);
            // With no analysis, this sets Contaminants to null, overwriting any value set before.
            Contaminants = DeconvolutionData?.Contaminants;
        }
    }

    public class MicroArraySpectralData : NucleicAcidSpectralData
    {
        public double NucleicAcidFactor { get; set; }

        public Dye Dye1 { get; set; }

        public double Dye1Concentration { get; set; }

        public double Dye1Absorbance { get; set; }

        public Dye Dye2 { get; set; }

        public double Dye2Concentration { get; set; }

        public double Dye2Absorbance { get; set; }

        public string AnalysisCorrectionString { get; set; }
    }
}
