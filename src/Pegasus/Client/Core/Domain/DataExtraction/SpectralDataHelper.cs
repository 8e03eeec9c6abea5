using System;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Client.Core.Domain.DataExtraction
{
    public static class SpectralDataHelper
    {
        /// <summary>
        /// Fills the data every application shares: identity, time, sample flag, sub-type,
        /// spectrum, and the stored settings and results of matching names.
        /// </summary>
        public static void ExtractSampleSpectralData(MeasurementTO measurement, SpectralDataInfo data)
        {
            Extract(measurement, data);
        }

        internal static MeasurementBlob Extract(MeasurementTO measurement, SpectralDataInfo data)
        {
            var blob = new MeasurementBlob(measurement.Blob);
            data.Id = measurement.Id;
            data.SampleName = measurement.SampleName;
            data.MeasurementTime = new DateTime(measurement.DateTime);
            data.IsSample = measurement.MeasurementType == "Sample";

            // "Major^Minor": the minor part is the sub-type; a plain type is its own sub-type.
            var parts = (measurement.AppType ?? string.Empty).Split('^');
            data.ApplicationSubType = parts[parts.Length - 1];

            data.DataVector = blob.Vector("Spectrum");
            data.VectorIsValid = data.DataVector != null;
            MeasurementBlob.Fill(data, blob.Settings);
            MeasurementBlob.Fill(data, blob.Results);
            data.Results = blob.Results;
            return blob;
        }
    }
}
