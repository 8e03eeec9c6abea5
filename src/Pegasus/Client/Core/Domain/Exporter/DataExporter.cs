/*
 * Collects file formats, each a file-name suffix paired with a writer that turns an experiment and
 * its measurements into a whole file's text. On a pool thread it then fetches each experiment's
 * measurements from the data engine and writes one UTF-8 file per format. Table, Spectra and
 * Individual parse each measurement's stored blob into tab-separated text, and ExperimentFile
 * writes the stored record with the blob in Base64. The format list is fixed when Export is
 * called, but LocalPath and Experiments are read later, on the pool thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CommonServiceLocator;
using DataVectorOperations;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Common.Contracts.DataEngine;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Utilities;
using Prism.Events;

namespace Pegasus.Client.Core.Domain.Exporter
{
    /// <summary>
    /// Writes experiments to files under LocalPath, one file per experiment and format, in the
    /// background. Measurement and spectrum data follow the two flags; a manual export also writes
    /// the formats the GlobalSettings.Export* flags select (auto-export writes only the two).
    /// Each file written is announced by an IFileExportedEvent; done runs once at the end.
    /// </summary>
    public class DataExporter
    {
        /// <summary>
        /// Returns a whole file's text; only ExperimentFile uses the experiment argument.
        /// </summary>
        private delegate string Writer(ExperimentDetails experiment, List<MeasurementTO> measurements);

        public List<ExperimentDetails> Experiments { get; set; }

        public string LocalPath { get; set; }

        public bool ExportMeasurementData { get; set; }

        public bool ExportSpectrumData { get; set; }

        public void Export(Action done)
        {
            var dataEngine = ServiceLocator.Current.GetInstance<IDataEngineClient>();
            var fileExported = ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<IFileExportedEvent>>();
            // The Add calls set the order in which each experiment's files are written. A format
            // whose flag is false is left out, so with no flag set nothing is written.
            var manual = !GlobalSettings.IsAutoExport;
            var formats = new List<Tuple<string, Writer>>();
            Add(formats, ExportMeasurementData, " Data.tsv", (e, m) => Table(m, b => b.Settings.Concat(b.Results)));
            Add(formats, ExportSpectrumData, " Spectra.tsv", (e, m) => Spectra(m));
            Add(formats, manual && GlobalSettings.ExportIndividualTsv, " Individual.tsv", (e, m) => Individual(m));
            Add(formats, manual && GlobalSettings.ExportResTsv, " Table.tsv", (e, m) => Table(m, b => b.Results));
            Add(formats, manual && GlobalSettings.ExportNed, ".ned", ExperimentFile);
            // Only these two result keys are kept, so the file has at most two value columns after
            // the three fixed ones.
            Add(formats, manual && GlobalSettings.ExportDnaRnaDecon, " Decon.tsv",
                (e, m) => Table(m, b => b.Results.Where(r => r.Key == "Contaminants" || r.Key == "PureAvrConc")));
            // The LC experiment (instrument data) file holds the experiment as stored, like the experiment file.
            Add(formats, manual && GlobalSettings.ExportSql, " LC.ned", ExperimentFile);

            // The task is not kept, so an exception is never rethrown to the caller. It stops the
            // remaining files, and the files already written stay on disk.
            Task.Run(() =>
            {
                try
                {
                    Directory.CreateDirectory(LocalPath);
                    // A null Experiments list writes nothing, but done is still invoked.
                    foreach (var experiment in Experiments ?? new List<ExperimentDetails>())
                    {
                        var measurements = dataEngine.GetMeasurements(experiment.ExperimentId);
                        // A blank name falls back to the experiment id. Experiments whose
                        // sanitized names match write to the same paths, and the later one
                        // replaces the earlier.
                        var name = FilePathSanitizer.RemoveIllegalCharFromFileName(string.IsNullOrWhiteSpace(experiment.ExperimentName) ? experiment.ExperimentId.ToString() : experiment.ExperimentName);
                        foreach (var format in formats)
                        {
                            // The file is written and closed before its event is published, and
                            // publishing happens on the pool thread.
                            File.WriteAllText(Path.Combine(LocalPath, name + format.Item1), format.Item2(experiment, measurements), Encoding.UTF8);
                            fileExported.Publish(new FileExportedEvent());
                        }
                    }
                }
                finally
                {
                    // Because this sits in finally, done runs after an exception too, and it runs
                    // on the pool thread.
                    done?.Invoke();
                }
            });
        }

        private static void Add(List<Tuple<string, Writer>> formats, bool selected, string suffix, Writer writer)
        {
            if (selected)
            {
                formats.Add(Tuple.Create(suffix, writer));
            }
        }

        /// <summary>
        /// Invariant culture keeps a decimal point on every machine, so 260.5 is never written as
        /// 260,5.
        /// </summary>
        private static string Text(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One row per measurement: name, time, type, then the chosen stored values as columns.
        /// </summary>
        private static string Table(List<MeasurementTO> measurements, Func<MeasurementBlob, IEnumerable<KeyValuePair<string, string>>> cells)
        {
            // Each blob is parsed once, and the chosen pairs are kept so the header and the rows
            // use the same values.
            var rows = measurements.Select(m => new { m, values = cells(new MeasurementBlob(m.Blob)).ToList() }).ToList();
            // Columns are the union of keys over all measurements in first-seen order; for
            // example, rows with A,B and B,C give the columns A,B,C.
            var keys = rows.SelectMany(r => r.values.Select(v => v.Key)).Distinct().ToList();
            var text = new StringBuilder("Sample Name\tMeasurement Time\tMeasurement Type\t" + string.Join("\t", keys) + "\n");
            foreach (var row in rows)
            {
                // A key repeated within one measurement keeps its last value, and a key the
                // measurement lacks gives an empty cell.
                var values = row.values.GroupBy(v => v.Key).ToDictionary(g => g.Key, g => g.Last().Value);
                // The stored DateTime is read as ticks and printed in the sortable
                // yyyy-MM-ddTHH:mm:ss pattern.
                text.Append($"{row.m.SampleName}\t{new DateTime(row.m.DateTime):s}\t{row.m.MeasurementType}\t")
                    .Append(string.Join("\t", keys.Select(k => values.TryGetValue(k, out var v) ? v : string.Empty)))
                    .Append('\n');
            }

            return text.ToString();
        }

        /// <summary>
        /// Each measurement's spectrum as a pair of columns: wavelength and absorbance.
        /// </summary>
        private static string Spectra(List<MeasurementTO> measurements)
        {
            var spectra = new List<Tuple<string, double[], double[]>>();
            foreach (var measurement in measurements)
            {
                var vector = new MeasurementBlob(measurement.Blob).Vector("Spectrum");
                // A measurement without a Spectrum vector gets no columns.
                if (vector == null)
                {
                    continue;
                }

                VectorTools.GetXYPairs(ref vector, out var xAxis, out var yAxis);
                xAxis.GetData(out var x);
                yAxis.GetData(out var y);
                spectra.Add(Tuple.Create(measurement.SampleName, x, y));
            }

            var text = new StringBuilder(string.Join("\t", spectra.Select(s => $"{s.Item1} Wavelength (nm)\t{s.Item1} Absorbance")) + "\n");
            // Rows run to the length of the longest spectrum. With no spectra, DefaultIfEmpty
            // makes that 0 and only the header line is written.
            for (var i = 0; i < spectra.Select(s => s.Item2.Length).DefaultIfEmpty().Max(); i++)
            {
                // A spectrum shorter than row i writes a single tab, which makes its two cells
                // empty and keeps later columns aligned. For example, lengths 3 and 5 give rows 3
                // and 4 with the first pair blank.
                text.Append(string.Join("\t", spectra.Select(s => i < s.Item2.Length ? Text(s.Item2[i]) + "\t" + Text(s.Item3[i]) : "\t"))).Append('\n');
            }

            return text.ToString();
        }

        /// <summary>
        /// Each measurement on its own: a block of its settings and results, one per line.
        /// </summary>
        private static string Individual(List<MeasurementTO> measurements)
        {
            var text = new StringBuilder();
            foreach (var measurement in measurements)
            {
                var blob = new MeasurementBlob(measurement.Blob);
                // Unlike Table, this has no measurement type, and each block ends with an empty
                // line.
                text.Append($"Sample Name\t{measurement.SampleName}\nMeasurement Time\t{new DateTime(measurement.DateTime):s}\n");
                foreach (var value in blob.Settings.Concat(blob.Results))
                {
                    text.Append($"{value.Key}\t{value.Value}\n");
                }

                text.Append('\n');
            }

            return text.ToString();
        }

        /// <summary>
        /// The experiment with its measurements as stored, so it can be imported again.
        /// </summary>
        private static string ExperimentFile(ExperimentDetails experiment, List<MeasurementTO> measurements)
        {
            // Each measurement line writes DateTime as its raw number, and a null blob becomes an
            // empty Base64 field.
            var text = new StringBuilder($"Experiment\t{experiment.ExperimentId}\t{experiment.ExperimentName}\t{experiment.ApplicationType}\n");
            foreach (var m in measurements)
            {
                text.Append($"{m.Id}\t{m.SampleName}\t{m.MeasurementType}\t{m.AppType}\t{m.AppTypeSearchable}\t{m.DateTime}\t")
                    .Append(Convert.ToBase64String(m.Blob ?? new byte[0])).Append('\n');
            }

            return text.ToString();
        }
    }
}
