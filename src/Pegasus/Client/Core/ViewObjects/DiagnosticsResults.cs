using System;
using System.Collections.Generic;
using DataVectorInterfaces;

namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// One spectrum of an intensity check (UV, visible or bias) with its verdict.
    /// </summary>
    public class IntensityCheckSpectralData : SpectralDataInfo
    {
        public string Status { get; set; }

        public string Details { get; set; }
    }

    public class PedestalIntensityCheckResultsItem
    {
        public string SampleName { get; set; }

        public string Status { get; set; }

        public string Details { get; set; }

        public DateTime MeasurementTime { get; set; }
    }

    public class PedestalIntensityCheckResultsInfo
    {
        public string UvStatus { get; set; }

        public string VisStatus { get; set; }

        public string BiasStatus { get; set; }

        public List<PedestalIntensityCheckResultsItem> ResultList { get; set; } = new List<PedestalIntensityCheckResultsItem>();
    }

    /// <summary>
    /// The outcome of a pedestal camera (image) check: its completion code and measured values.
    /// </summary>
    public class PedestalImageCheckResultsInfo
    {
        public string CheckName { get; set; }

        public string CompletionCode { get; set; }

        public List<KeyValuePair<string, string>> Results { get; set; }
    }

    /// <summary>
    /// The outcome of a performance (pathlength) check.
    /// </summary>
    public class PerformanceResultsInfo
    {
        public string PassFailStatus { get; set; }

        public List<KeyValuePair<string, string>> Results { get; set; }
    }

    /// <summary>
    /// The spectra of one performance-check measurement.
    /// </summary>
    public class PerformanceSpectraData
    {
        public string SampleName { get; set; }

        public DateTime MeasurementTime { get; set; }

        public List<IDataVector> SpectrumVectors { get; set; }
    }
}
