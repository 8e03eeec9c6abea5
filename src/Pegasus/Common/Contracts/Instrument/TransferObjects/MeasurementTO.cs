using System;

namespace Pegasus.Common.Contracts.Instrument.TransferObjects
{
    /// <summary>
    /// One stored measurement. Blob holds its data: UTF-8 text of a string-to-string dictionary
    /// in the TypeSerializer format, with the keys the data extraction reads
    /// (see Pegasus.Client.Core.Domain.DataExtraction.MeasurementBlob).
    /// </summary>
    public class MeasurementTO
    {
        public Guid Id { get; set; }

        public Guid ExperimentId { get; set; }

        public string ExperimentName { get; set; }

        public string SampleName { get; set; }

        /// <summary>
        /// "Blank", "Sample" or "Standard".
        /// </summary>
        public string MeasurementType { get; set; }

        /// <summary>
        /// The application, with its sub-type after '^' where it has one (e.g. "MicroArray^Cy3").
        /// </summary>
        public string AppType { get; set; }

        /// <summary>
        /// The name the report template of this measurement is registered under.
        /// </summary>
        public string AppTypeSearchable { get; set; }

        /// <summary>
        /// Measurement time in ticks.
        /// </summary>
        public long DateTime { get; set; }

        public byte[] Blob { get; set; }
    }
}
