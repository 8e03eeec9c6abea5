using System.Collections.Generic;
using Pegasus.Client.Core.ViewObjects;

namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// The data engine's answer to a query for the chemometric methods.
    /// </summary>
    public interface IChemometricMethodQueryEvent
    {
        List<ChemometricMethodData> Methods { get; }
    }

    public class ChemometricMethodQueryEvent : IChemometricMethodQueryEvent
    {
        public List<ChemometricMethodData> Methods { get; set; }
    }
}
