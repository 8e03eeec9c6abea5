using System.Collections.Generic;
using System.Linq;
using Pegasus.Common.Contracts.BaseDefinitions;

namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// The signature engine's answer to a verification: the experiment's signatures.
    /// </summary>
    public interface IExperimentVerifiedEvent
    {
        ElectronicSignature ElectronicSignature { get; }
    }

    public class ExperimentVerifiedEvent : IExperimentVerifiedEvent
    {
        public ElectronicSignature ElectronicSignature { get; set; }
    }

    public class ElectronicSignature
    {
        /// <summary>
        /// Oldest first.
        /// </summary>
        public List<SignatureEntry> Signatures { get; set; } = new List<SignatureEntry>();

        public SignatureEntry LastSignature => Signatures.LastOrDefault();
    }
}
