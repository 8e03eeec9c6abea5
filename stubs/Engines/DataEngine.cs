// Stand-in for the data engine server: keeps experiments (name, tags) and their measurements in memory and answers through events.
using System;
using System.Collections.Generic;
using System.Linq;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Events;

namespace Engines
{
    public class DataEngine : IDataEngineClient
    {
        private readonly IEventAggregator _events;
        private readonly Dictionary<Guid, List<MeasurementTO>> _measurements = new Dictionary<Guid, List<MeasurementTO>>();

        public DataEngine(IEventAggregator events)
        {
            _events = events;
        }

        /// <summary>
        /// The stored experiments by Id, with the name and tags last saved.
        /// </summary>
        public Dictionary<Guid, Experiment> Experiments { get; } = new Dictionary<Guid, Experiment>();

        public List<ChemometricMethodData> ChemometricMethods { get; } = new List<ChemometricMethodData>();

        /// <summary>
        /// Stores measurements of an experiment, as the instrument's measurements would arrive.
        /// </summary>
        public void AddMeasurements(Guid experimentId, IEnumerable<MeasurementTO> measurements)
        {
            lock (_measurements)
            {
                if (!_measurements.TryGetValue(experimentId, out var list))
                {
                    _measurements[experimentId] = list = new List<MeasurementTO>();
                }

                foreach (var measurement in measurements)
                {
                    measurement.ExperimentId = experimentId;
                    list.Add(measurement);
                }

                list.Sort((a, b) => a.DateTime.CompareTo(b.DateTime));
            }
        }

        /// <summary>
        /// An experiment needs a name; a blank one is refused (IsDone false) and nothing is stored.
        /// </summary>
        public void UpdateExperimentNameAndTags(Experiment experiment)
        {
            var done = !string.IsNullOrWhiteSpace(experiment.Name);
            if (done)
            {
                lock (_measurements)
                {
                    Experiments[experiment.Id] = new Experiment
                    {
                        Id = experiment.Id,
                        Name = experiment.Name,
                        Tags = new System.Collections.ObjectModel.ObservableCollection<string>(experiment.Tags)
                    };
                    if (_measurements.TryGetValue(experiment.Id, out var list))
                    {
                        list.ForEach(m => m.ExperimentName = experiment.Name);
                    }
                }
            }

            Server.Reply(() => _events.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Publish(new ExperimentNameTagsUpdateEvent { IsDone = done }));
        }

        public void QueryChemometricMethods()
        {
            var methods = ChemometricMethods.ToList();
            Server.Reply(() => _events.GetEvent<PubSubEvent<IChemometricMethodQueryEvent>>().Publish(new ChemometricMethodQueryEvent { Methods = methods }));
        }

        public List<MeasurementTO> GetMeasurements(Guid experimentId)
        {
            lock (_measurements)
            {
                return _measurements.TryGetValue(experimentId, out var list) ? list.ToList() : new List<MeasurementTO>();
            }
        }
    }
}
