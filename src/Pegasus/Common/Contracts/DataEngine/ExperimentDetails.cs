using System;

namespace Pegasus.Common.Contracts.DataEngine
{
    /// <summary>
    /// Names an experiment to export; the application types select the export formats offered.
    /// </summary>
    public class ExperimentDetails
    {
        public Guid ExperimentId { get; set; }

        public string ExperimentName { get; set; }

        public DateTime FirstMeasurementTime { get; set; }

        public DateTime LastMeasurementTime { get; set; }

        public string ApplicationMajorType { get; set; } = string.Empty;

        public string ApplicationType { get; set; } = string.Empty;
    }
}
