using System;
using System.Collections.Generic;
using System.Globalization;
using DataVectorInterfaces;
using Pegasus.Common.Utilities;

namespace Pegasus.Client.Core.Domain.DataExtraction
{
    /// <summary>
    /// The stored data of a measurement (MeasurementTO.Blob): a string-to-string dictionary in
    /// the TypeSerializer format, UTF-8 encoded. Nested values are themselves serialized strings,
    /// spectra are data-vector strings. Keys:
    /// WorkflowArgs (settings dictionary), QuantResults (results dictionary), Spectrum,
    /// QuantResultNames / QuantResultValues (lists), Method (method parameters), Dye1 / Dye2,
    /// UvSpectrum / VisSpectrum / BiasSpectrum (intensity check, "Cuvette" prefix for the
    /// cuvette), Deviations (performance check, pathlength in µm to deviations).
    /// Settings and results are read into the data objects' properties of the same name.
    /// </summary>
    internal class MeasurementBlob
    {
        public MeasurementBlob(byte[] blob)
            : this(blob == null ? null : SerializationExtension.DeserializeFromBytes<Dictionary<string, string>>(blob))
        {
        }

        public MeasurementBlob(Dictionary<string, string> items)
        {
            Items = items ?? new Dictionary<string, string>();
            Settings = Read<Dictionary<string, string>>("WorkflowArgs") ?? new Dictionary<string, string>();
            Results = Read<Dictionary<string, string>>("QuantResults") ?? new Dictionary<string, string>();
        }

        public Dictionary<string, string> Items { get; }

        public Dictionary<string, string> Settings { get; }

        public Dictionary<string, string> Results { get; }

        public string Get(string key)
        {
            return Items.TryGetValue(key, out var value) ? value : null;
        }

        public T Read<T>(string key)
        {
            var value = Get(key);
            return string.IsNullOrEmpty(value) ? default(T) : SerializationExtension.DeserializeFromString<T>(value);
        }

        public IDataVector Vector(string key)
        {
            return Get(key).DeserializeDVFromString();
        }

        /// <summary>
        /// Sets the target's text, number, flag and enum properties from the values of the same
        /// name (numbers in invariant culture).
        /// </summary>
        public static void Fill(object target, Dictionary<string, string> values)
        {
            foreach (var property in target.GetType().GetProperties())
            {
                var type = property.PropertyType;
                if (!property.CanWrite || !values.TryGetValue(property.Name, out var text) || string.IsNullOrEmpty(text) ||
                    !(type == typeof(string) || type.IsPrimitive || type.IsEnum))
                {
                    continue;
                }

                property.SetValue(target, type.IsEnum
                    ? Enum.Parse(type, text)
                    : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
            }
        }
    }
}
