using System.Collections.Generic;
using DataStorage.SharedObjects;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// A chemometric measurement: one result value per quantified component of its method.
    /// </summary>
    public class ChemometricSpectralData : SpectralDataInfo
    {
        public ChemometricMethodParametersInfo MethodParametersInfo { get; set; }

        public List<object> QuantResultValues { get; set; } = new List<object>();
    }

    public class ChemometricMethodData
    {
        public ChemometricMethodParametersInfo Method { get; set; }
    }
}
