/*
 * Reads diagnostic check measurements from their stored string dictionary into the info objects
 * the reports show. Each reader wraps the dictionary in a MeasurementBlob once, in its
 * constructor, and reads settings and results from it. The camera check has two readers: one
 * reduces it to a pass flag, the other copies the completion code and every result. The intensity
 * reader builds its lookup keys from an optional "Cuvette" prefix, a band name and a suffix. The
 * performance reader collects deviations per pathlength, spectra and the pass/fail status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Client.Core.Domain.DataExtraction
{
    /// <summary>
    /// The verdict of a camera (image) check: completion code "0" is a pass.
    /// </summary>
    public class ImageCheckResults
    {
        public ImageCheckResults(Dictionary<string, string> blob)
        {
            // A missing code leaves code null, so the check fails; "0" passes and any other
            // string, such as "1", fails.
            new MeasurementBlob(blob).Results.TryGetValue("CompletionCode", out var code);
            CompletionCodePass = code == "0";
        }

        public bool CompletionCodePass { get; }
    }

    public class ImageCheckResultsExtractor
    {
        private readonly string _checkName;
        private readonly MeasurementBlob _blob;

        public ImageCheckResultsExtractor(string checkName, Dictionary<string, string> blob)
        {
            _checkName = checkName;
            _blob = new MeasurementBlob(blob);
        }

        public PedestalImageCheckResultsInfo Process()
        {
            // CompletionCode is null when the key is missing. Results is a new list of the
            // key/value pairs, so it does not follow later changes to the blob.
            _blob.Results.TryGetValue("CompletionCode", out var code);
            return new PedestalImageCheckResultsInfo
            {
                CheckName = _checkName,
                CompletionCode = code,
                Results = _blob.Results.ToList()
            };
        }
    }

    /// <summary>
    /// Reads an intensity check: the UV, visible and bias spectra with their status and details
    /// (results "UvStatus", "UvDetails", …), of the pedestal or, with isCuvette, of the cuvette.
    /// </summary>
    public class IntensityCheckResultsExtractor
    {
        private readonly string _prefix;
        private readonly MeasurementBlob _blob;

        public IntensityCheckResultsExtractor(bool isCuvette, Dictionary<string, string> blob)
        {
            // Pedestal keys have no prefix ("UvSpectrum", "UvStatus"); cuvette keys start with
            // "Cuvette" ("CuvetteUvSpectrum", "CuvetteUvStatus").
            _prefix = isCuvette ? "Cuvette" : string.Empty;
            _blob = new MeasurementBlob(blob);
        }

        /// <summary>
        /// Must be set before the Process methods for the data to carry an identity. Left null,
        /// they give Guid.Empty and DateTime.MinValue (0 ticks).
        /// </summary>
        public MeasurementTO CurrentMeasurement { get; set; }

        public IntensityCheckSpectralData ProcessUV()
        {
            return Process("Uv", Strings.UV);
        }

        public IntensityCheckSpectralData ProcessVisible()
        {
            return Process("Vis", Strings.Visible);
        }

        public IntensityCheckSpectralData ProcessBias()
        {
            return Process("Bias", Strings.strBias);
        }

        public PedestalIntensityCheckResultsInfo GetResultsInfo()
        {
            return new PedestalIntensityCheckResultsInfo
            {
                UvStatus = Result("UvStatus"),
                VisStatus = Result("VisStatus"),
                BiasStatus = Result("BiasStatus")
            };
        }

        private IntensityCheckSpectralData Process(string band, string name)
        {
            // For a cuvette and band "Vis" this reads "CuvetteVisSpectrum"; the status and details
            // come from "CuvetteVisStatus" and "CuvetteVisDetails".
            var vector = _blob.Vector(_prefix + band + "Spectrum");
            if (vector != null)
            {
                // The report's legend names each band by its vector's title.
                vector.Title = name;
            }

            return new IntensityCheckSpectralData
            {
                Id = CurrentMeasurement?.Id ?? Guid.Empty,
                SampleName = name,
                MeasurementTime = new DateTime(CurrentMeasurement?.DateTime ?? 0),
                IsSample = true,
                DataVector = vector,
                VectorIsValid = vector != null,
                Status = Result(band + "Status"),
                Details = Result(band + "Details")
            };
        }

        private string Result(string key)
        {
            // A missing key gives an empty string, so an unmeasured band shows blank status and
            // details instead of null.
            return _blob.Results.TryGetValue(_prefix + key, out var value) ? value : string.Empty;
        }
    }

    /// <summary>
    /// Reads a performance (pathlength) check: the deviations per pathlength, its spectra and
    /// its verdict.
    /// </summary>
    public class PerformanceResultsExtractor
    {
        private readonly MeasurementBlob _blob;

        public PerformanceResultsExtractor(Dictionary<string, string> blob)
        {
            _blob = new MeasurementBlob(blob);
        }

        /// <summary>
        /// Deviations by pathlength in µm; count is set to the number of points every pathlength has.
        /// </summary>
        public Dictionary<int, float[]> GetAnalysisResults(ref int count)
        {
            // Read gives null when the key is missing or empty. In that case count keeps the
            // caller's value, because it is only assigned inside the if.
            var deviations = _blob.Read<Dictionary<int, float[]>>("Deviations");
            if (deviations != null)
            {
                // The shortest list sets the count: {200: 5 values, 500: 3 values} gives 3, so
                // indexing up to count stays in range for every pathlength. An empty dictionary
                // gives 0.
                count = deviations.Count == 0 ? 0 : deviations.Values.Min(values => values.Length);
            }

            return deviations;
        }

        public PerformanceSpectraData GetSpectraData(Dictionary<string, string> workflowArgs)
        {
            // Takes every key that starts with "Spectrum", in key order (for example "Spectrum",
            // "Spectrum1", "Spectrum2"), and drops the keys whose vectors come back null.
            var vectors = _blob.Items.Keys.Where(key => key.StartsWith("Spectrum")).OrderBy(key => key)
                .Select(_blob.Vector).Where(vector => vector != null).ToList();
            if (vectors.Count == 0)
            {
                // With no usable spectrum the caller gets null rather than data with an empty
                // list.
                return null;
            }

            string sampleName = null;
            // With null workflowArgs, or no "SampleName" entry, the sample name stays null.
            workflowArgs?.TryGetValue("SampleName", out sampleName);
            return new PerformanceSpectraData { SampleName = sampleName, SpectrumVectors = vectors };
        }

        public PerformanceResultsInfo GetResultsInfo()
        {
            // status is null when the blob has no "PassFailStatus" result.
            _blob.Results.TryGetValue("PassFailStatus", out var status);
            return new PerformanceResultsInfo { PassFailStatus = status, Results = _blob.Results.ToList() };
        }
    }
}
