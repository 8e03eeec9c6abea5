/*
 * Converts a stored MeasurementTO into the view data object of its application. Every method goes
 * through Make, which creates the object and lets SpectralDataHelper.Extract fill the shared
 * fields and return the parsed blob. The method then reads the blob keys its own application
 * needs, such as dyes, a method, a unit or the quantitation values. A missing key reads as its
 * type's default, so lists and the chemometric method fall back to empty objects.
 */
using System.Collections.Generic;
using System.Linq;
using DataStorage.SharedObjects;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Client.Core.Domain.DataExtraction
{
    /// <summary>
    /// Turns a stored measurement into the data object of its application.
    /// </summary>
    public static class ExtractionExtensions
    {
        public static UvVisSpectralData ToUvVisSpectralData(this MeasurementTO measurement)
        {
            // A UV-Vis measurement needs nothing beyond the shared fields.
            return Make<UvVisSpectralData>(measurement, out _);
        }

        public static NucleicAcidSpectralData ToNucleicAcidSpectralData(this MeasurementTO measurement)
        {
            return Make<NucleicAcidSpectralData>(measurement, out _);
        }

        public static MicroArraySpectralData ToMicroArraySpectralData(this MeasurementTO measurement)
        {
            var data = Make<MicroArraySpectralData>(measurement, out var blob);
            // A missing "Dye1" or "Dye2" key leaves that dye at its type's default.
            data.Dye1 = blob.Read<Dye>("Dye1");
            data.Dye2 = blob.Read<Dye>("Dye2");
            return data;
        }

        public static ProteinA280SpectralData ToProteinA280SpectralData(this MeasurementTO measurement)
        {
            return Make<ProteinA280SpectralData>(measurement, out _);
        }

        public static ProteinA205SpectralData ToProteinA205SpectralData(this MeasurementTO measurement)
        {
            return Make<ProteinA205SpectralData>(measurement, out _);
        }

        public static ProteinsLabelsSpectralData ToProteinsLabelsSpectralData(this MeasurementTO measurement)
        {
            var data = Make<ProteinsLabelsSpectralData>(measurement, out var blob);
            data.Dye1 = blob.Read<Dye>("Dye1");
            data.Dye2 = blob.Read<Dye>("Dye2");
            return data;
        }

        public static ColorimetricsSpectralData ToColorimetricsSpetralData(this MeasurementTO measurement)
        {
            var data = Make<ColorimetricsSpectralData>(measurement, out var blob);
            // The match is exact and case-sensitive; any other type, including "Sample", leaves
            // IsStandard false.
            data.IsStandard = measurement.MeasurementType == "Standard";
            // The unit is stored as the "ProteinUnit" setting (read so by the reports too).
            if (blob.Settings.TryGetValue("ProteinUnit", out var unit))
            {
                // Enum.Parse is case-sensitive and throws ArgumentException for a name the enum
                // lacks. Without the setting, ConcUnit keeps its default.
                data.ConcUnit = (ProteinUnitsEnum)System.Enum.Parse(typeof(ProteinUnitsEnum), unit);
            }

            // Fill calls GetType on its target, so StandardDataInfo must already be non-null here.
            MeasurementBlob.Fill(data.StandardDataInfo, blob.Settings);
            // Results become object values under the same keys; the values are still the stored
            // strings.
            data.QuantResultList = ToObjects(blob.Results);
            return data;
        }

        /// <summary>
        /// With a method holder, also reads the custom method and its result column names into it.
        /// </summary>
        public static CustomSpectralData ToCustomSpectralData(this MeasurementTO measurement, CustomMethodData method = null)
        {
            var data = Make<CustomSpectralData>(measurement, out var blob);
            // "Standard" and "Blank" are exclusive, and any other type leaves both flags false.
            data.IsStandard = measurement.MeasurementType == "Standard";
            data.IsBlank = measurement.MeasurementType == "Blank";
            data.QuantResultList = ToObjects(blob.Results);
            data.QuantResultValues = ReadValues(blob);
            // The caller's holder is filled in place. DynamicColumnNames is never left null, so
            // the holder's column list can be iterated even when the blob has no names.
            if (method != null)
            {
                method.Method = blob.Read<CustomMethodParametersInfo>("Method");
                method.DynamicColumnNames = blob.Read<List<string>>("QuantResultNames") ?? new List<string>();
            }

            return data;
        }

        public static ChemometricSpectralData ToChemometricSpectralData(this MeasurementTO measurement)
        {
            var data = Make<ChemometricSpectralData>(measurement, out var blob);
            // Both the method and its component list are replaced by empty objects when missing,
            // so callers can enumerate QuantComponentList without null checks.
            data.MethodParametersInfo = blob.Read<ChemometricMethodParametersInfo>("Method") ?? new ChemometricMethodParametersInfo();
            if (data.MethodParametersInfo.QuantComponentList == null)
            {
                data.MethodParametersInfo.QuantComponentList = new List<ComponentInfo>();
            }

            data.QuantResultValues = ReadValues(blob);
            return data;
        }

        private static T Make<T>(MeasurementTO measurement, out MeasurementBlob blob) where T : SpectralDataInfo, new()
        {
            var data = new T();
            blob = SpectralDataHelper.Extract(measurement, data);
            return data;
        }

        private static Dictionary<string, object> ToObjects(Dictionary<string, string> values)
        {
            // ToDictionary builds a new dictionary, so changing the returned map does not change
            // blob.Results.
            return values.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
        }

        private static List<object> ReadValues(MeasurementBlob blob)
        {
            // A missing "QuantResultValues" key gives an empty list; otherwise each stored string
            // is kept as an object, in stored order.
            return (blob.Read<List<string>>("QuantResultValues") ?? new List<string>()).Cast<object>().ToList();
        }
    }
}
