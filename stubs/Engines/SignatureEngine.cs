// Stand-in for the signature engine server: keeps each experiment's electronic signatures in memory and answers through events.
using System;
using System.Collections.Generic;
using System.Linq;
using Pegasus.Client.Core.Messaging;
using Pegasus.Common.Contracts.BaseDefinitions;
using Prism.Events;

namespace Engines
{
    public class SignatureEngine : ISignatureEngineClient
    {
        private readonly IEventAggregator _events;
        private readonly Dictionary<Guid, List<SignatureEntry>> _signatures = new Dictionary<Guid, List<SignatureEntry>>();

        public SignatureEngine(IEventAggregator events)
        {
            _events = events;
        }

        /// <summary>
        /// The experiment's signatures, oldest first (what a signature overview lists as "Signatures").
        /// </summary>
        public List<SignatureEntry> GetSignatures(Guid experimentId)
        {
            lock (_signatures)
            {
                return _signatures.TryGetValue(experimentId, out var list) ? list.ToList() : new List<SignatureEntry>();
            }
        }

        /// <summary>
        /// A signature needs a signer; without one nothing is recorded and the replies report failure.
        /// </summary>
        public void SignExperiment(Guid experimentId, string signer, string reason)
        {
            var succeeded = !string.IsNullOrEmpty(signer);
            if (succeeded)
            {
                lock (_signatures)
                {
                    if (!_signatures.TryGetValue(experimentId, out var list))
                    {
                        _signatures[experimentId] = list = new List<SignatureEntry>();
                    }

                    list.Add(new SignatureEntry { Signer = signer, Reason = reason, SignAt = DateTime.Now, IsValid = true });
                }
            }

            Server.Reply(() =>
            {
                _events.GetEvent<PubSubEvent<IExperimentSignedEvent>>().Publish(new ExperimentSignedEvent { IsSucceeded = succeeded, Reason = reason });
                _events.GetEvent<PubSubEvent<IExperimentExportEvent>>().Publish(new ExperimentExportEvent { IsSucceeded = succeeded, Reason = reason });
            });
        }

        public void VerifyExperiment(Guid experimentId)
        {
            var signature = new ElectronicSignature { Signatures = GetSignatures(experimentId) };
            Server.Reply(() => _events.GetEvent<PubSubEvent<IExperimentVerifiedEvent>>().Publish(new ExperimentVerifiedEvent { ElectronicSignature = signature }));
        }
    }
}
