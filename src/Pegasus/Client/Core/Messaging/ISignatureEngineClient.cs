using System;

namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// Client of the signature engine, which keeps the electronic signatures of experiments.
    /// </summary>
    public interface ISignatureEngineClient
    {
        /// <summary>
        /// Adds a signature; answered by IExperimentSignedEvent and IExperimentExportEvent.
        /// </summary>
        void SignExperiment(Guid experimentId, string signer, string reason);

        /// <summary>
        /// Answered by one IExperimentVerifiedEvent with the experiment's signatures.
        /// </summary>
        void VerifyExperiment(Guid experimentId);
    }
}
