using System.Collections.Generic;

namespace Pegasus.Client.Core.ViewObjects
{
    public class UvVisSpectralData : SpectralDataInfo
    {
        /// <summary>
        /// Absorbances at the report's wavelengths, in their order.
        /// </summary>
        public List<double> UvVisAbsorbance { get; set; } = new List<double>();
    }
}
