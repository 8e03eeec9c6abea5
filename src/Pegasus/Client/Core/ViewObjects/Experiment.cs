using System;
using System.Collections.ObjectModel;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// An experiment as the end-of-experiment and tag dialogs edit it.
    /// </summary>
    public class Experiment
    {
        public Experiment()
        {
            Tags = new ObservableCollection<string>();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public DateTime FirstMeasurementTime { get; set; }

        public DateTime LastMeasurementTime { get; set; }

        public int MeasurementCount { get; set; }

        public ObservableCollection<string> Tags { get; set; }
    }
}
