using System;
using System.Collections.Generic;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// Client of the data engine, which keeps experiments and their measurements. Requests are
    /// answered through events on the event aggregator.
    /// </summary>
    public interface IDataEngineClient
    {
        /// <summary>
        /// Stores the experiment's Name and Tags; answered by one IExperimentNameTagsUpdateEvent.
        /// </summary>
        void UpdateExperimentNameAndTags(Experiment experiment);

        /// <summary>
        /// Answered by one IChemometricMethodQueryEvent listing the stored chemometric methods.
        /// </summary>
        void QueryChemometricMethods();

        /// <summary>
        /// The experiment's measurements in measurement order (used by the exporter).
        /// </summary>
        List<MeasurementTO> GetMeasurements(Guid experimentId);
    }
}
