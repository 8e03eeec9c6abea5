/*
 * Checks how spectra and stored measurement blobs become plot series and report data. Spectrum
 * builds a three-point wavelength/absorbance vector that the tests reuse. Measurement wraps a
 * string dictionary into a MeasurementTO blob as UTF-8 TypeSerializer text. Inside the blob,
 * settings and results are themselves TypeSerializer strings and spectra are JSON strings. The
 * tests feed these blobs to the spectral-data conversions and the result extractors, and check
 * line and deviation series, their titles and markers, the extracted values and unit names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataVectorInterfaces;
using DataVectorOperations;
using Newtonsoft.Json;
using NServiceKit.Text;
using OxyPlot;
using OxyPlot.Axes;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using Pegasus.Client.Core.Domain;
using Pegasus.Client.Core.Domain.DataExtraction;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Constants;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Pegasus.Common.Utilities;
using Xunit;

public class SpectrumDataTests
{
    /// <summary>
    /// Points at 259, 260 and 261 nm with absorbance 0.9, 1.0 and 1.1, so reading 260 nm gives 1.0.
    /// The title can be overridden to test how titles are formatted.
    /// </summary>
    private static DataVector Spectrum(string title = "S1") =>
        new DataVector(title, AxisTypes.Wavelength, new[] { 259.0, 260, 261 }, AxisTypes.Absorbance, new[] { 0.9, 1.0, 1.1 });

    /// <summary>
    /// The same serializer writes both the inner dictionaries and the outer blob, so nested entries
    /// are strings that hold serialized dictionaries.
    /// </summary>
    private static string Serialize(object value) => TypeSerializer.SerializeToString(value);

    /// <summary>
    /// AppType carries a caret-separated subtype, which the nucleic acid test expects back as
    /// "Cy3". DateTime 42 is expected back as new DateTime(42), i.e. 42 ticks.
    /// </summary>
    private static MeasurementTO Measurement(string type, Dictionary<string, string> blob) => new MeasurementTO
    {
        Id = Guid.NewGuid(), SampleName = "dna 1", MeasurementType = type, AppType = "MicroArray^Cy3", DateTime = 42,
        Blob = Encoding.UTF8.GetBytes(Serialize(blob))
    };

    [Fact]
    public void SpectrumBecomesLineSeriesWithAxisTitles()
    {
        var vertical = new LinearAxis();
        var horizontal = new LinearAxis();
        var line = PlotModelHelper.GetLineSeriesFromDataVector(OxyColors.Red, Spectrum(".5 ng"), vertical, horizontal);

        // The title ".5 ng" comes back as "0.5 ng". The helper also sets both axis titles from the
        // vector's axis types.
        Assert.Equal("0.5 ng", line.Title);
        Assert.Equal(new[] { new DataPoint(259, 0.9), new DataPoint(260, 1.0), new DataPoint(261, 1.1) }, line.Points);
        Assert.Equal(Strings.str10mmAbs, vertical.Title);
        Assert.Equal("Wavelength (nm)", horizontal.Title);
    }

    [Fact]
    public void SpectrumWithMissingOrShortOrdinateGivesPairedPointsOnly()
    {
        // Points pair X with Y only where both exist: a null Y axis gives no points, and three X
        // values with two Y values give two points.
        var noY = Spectrum();
        noY.YAxis = null;
        var shortY = Spectrum();
        shortY.YAxis.Data = new[] { 0.9, 1.0 };

        Assert.Empty(PlotModelHelper.GetLineSeriesFromDataVector(OxyColors.Red, noY, new LinearAxis(), new LinearAxis()).Points);
        Assert.Equal(2, PlotModelHelper.GetLineSeriesFromDataVector(OxyColors.Red, shortY, new LinearAxis(), new LinearAxis()).Points.Count);
    }

    // A stored measurement as the nucleic acid report reads it: identity, sample flag, spectrum, settings and results.
    [Fact]
    public void MeasurementBlobBecomesSpectralData()
    {
        // The blob keys are the ones the nucleic acid conversion reads: WorkflowArgs for settings,
        // QuantResults for results, Spectrum for the JSON vector.
        var m = Measurement("Sample", new Dictionary<string, string>
        {
            { "WorkflowArgs", Serialize(new Dictionary<string, string> { { "ConcUnit", "Picogram" }, { "Factor", "50" } }) },
            { "QuantResults", Serialize(new Dictionary<string, string> { { "AvgConc", "1234.5" }, { "PureAvrConc", "1200" }, { "Contaminants", "Protein" } }) },
            { "Spectrum", JsonConvert.SerializeObject(Spectrum()) }
        });

        var data = m.ToNucleicAcidSpectralData();
        // This second step runs before the DeconvolutionData assertion below, which depends on it.
        data.ExtractNucleicAcidWibDeconvolution();

        Assert.Equal(m.Id, data.Id);
        Assert.Equal("dna 1", data.SampleName);
        Assert.True(data.IsSample);
        Assert.Equal("Cy3", data.ApplicationSubType);
        Assert.Equal(new DateTime(42), data.MeasurementTime);
        Assert.True(data.VectorIsValid);
        double a260 = 0;
        // ExtractElement writes the ordinate at the given abscissa into the ref argument: 260 nm
        // yields 1.0.
        data.DataVector.ExtractElement(260, ref a260);
        Assert.Equal(1.0, a260);
        // The string settings are parsed: "Picogram" to the enum member, "50" to the factor,
        // "1234.5" to AvgConc.
        Assert.Equal(NucleicAcidUnitsEnum.Picogram, data.ConcUnit);
        Assert.Equal(50, data.Factor);
        Assert.Equal(1234.5, data.AvgConc);
        Assert.Equal(1200, data.DeconvolutionData.PureAvrConc);
        Assert.Equal("Protein", data.Contaminants);
    }

    [Fact]
    public void BlankWithoutSpectrumIsNoSample()
    {
        // With an empty blob, the "Blank" measurement type alone sets IsBlank and clears IsSample,
        // and no Spectrum entry leaves the vector invalid.
        var data = Measurement("Blank", new Dictionary<string, string>()).ToCustomSpectralData();
        Assert.False(data.IsSample);
        Assert.True(data.IsBlank);
        Assert.False(data.VectorIsValid);
    }

    // The performance-check report: deviations per pathlength read from the blob, one series each.
    [Fact]
    public void PerformanceCheckDeviationsBecomeSeries()
    {
        // Deviations are keyed by integer pathlength. As the assertions show, 1000 becomes "1 mm"
        // and 200 becomes "0.2 mm".
        var blob = new Dictionary<string, string>
        {
            { "Deviations", Serialize(new Dictionary<int, float[]> { { 1000, new[] { 0.01f, 0.02f, 0.03f } }, { 200, new[] { 0.04f, 0.05f } } }) },
            { "QuantResults", Serialize(new Dictionary<string, string> { { "PassFailStatus", "Pass" } }) }
        };
        // The blob is decoded from its stored bytes, just as it would be read from a saved
        // measurement.
        var extractor = new PerformanceResultsExtractor(SerializationExtension.DeserializeFromBytes<Dictionary<string, string>>(Measurement("Sample", blob).Blob));
        var count = 0;
        // GetAnalysisResults sets count through the ref to the number of pathlengths, here 2, and
        // each series receives that count.
        var series = extractor.GetAnalysisResults(ref count).Select(p => PlotModelHelper.GetDeviationScatterSeries(p.Key, p.Value, count)).ToList();

        Assert.Equal(2, count);
        Assert.Equal(new[] { "1 mm", "0.2 mm" }, series.Select(s => s.Title));
        // X is the 1-based position of each deviation: the two values for pathlength 200 sit at X
        // = 1 and 2, with the deviations as Y.
        Assert.Equal(new[] { 1.0, 2 }, series[1].Points.Select(p => p.X));
        Assert.Equal(new[] { 0.04f, 0.05f }, series[1].Points.Select(p => (float)p.Y));
        Assert.Equal("Pass", extractor.GetResultsInfo().PassFailStatus);
    }

    /// <summary>
    /// Known pathlengths each get a title and a marker. 999 gets no title and a square marker, the
    /// same marker as 200.
    /// </summary>
    [Theory]
    [InlineData(1000, "1 mm", MarkerType.Circle)]
    [InlineData(200, "0.2 mm", MarkerType.Square)]
    [InlineData(100, "0.1 mm", MarkerType.Diamond)]
    [InlineData(50, "0.05 mm", MarkerType.Triangle)]
    [InlineData(30, "0.03 mm", MarkerType.Star)]
    [InlineData(999, null, MarkerType.Square)]
    public void DeviationSeriesStyleByPathlength(int pathlength, string title, MarkerType marker)
    {
        var series = PlotModelHelper.GetDeviationScatterSeries(pathlength, new[] { 0.1f }, 1);
        Assert.Equal(title, series.Title);
        Assert.Equal(marker, series.MarkerType);
    }

    [Fact]
    public void IntensityCheckSpectraAreNamedByBand()
    {
        // Only the cuvette UV spectrum is supplied, so the other bands have no vector.
        var extractor = new IntensityCheckResultsExtractor(true, new Dictionary<string, string>
        {
            { "CuvetteUvSpectrum", JsonConvert.SerializeObject(Spectrum()) },
            { "QuantResults", Serialize(new Dictionary<string, string> { { "CuvetteUvStatus", "Passed" }, { "UvStatus", "Failed" } }) }
        });

        var uv = extractor.ProcessUV();
        Assert.Equal(Strings.UV, uv.SampleName);
        // With true passed to the constructor, the UV result reports CuvetteUvStatus "Passed"
        // rather than UvStatus "Failed".
        Assert.Equal("Passed", uv.Status);
        Assert.True(uv.VectorIsValid);
        Assert.False(extractor.ProcessVisible().VectorIsValid);
        Assert.Equal(Strings.strBias, extractor.ProcessBias().SampleName);
    }

    /// <summary>
    /// The expected strings contain the micro sign, so this file must be saved in an encoding that
    /// keeps it.
    /// </summary>
    [Fact]
    public void NucleicAcidUnitNames()
    {
        Assert.Equal("µg/µL", DomainHelper.GetNucleicAcidUnitById(NucleicAcidUnitsEnum.Picogram).UnitName);
    }

    [Fact]
    public void ProteinUnitNames()
    {
        Assert.Equal("µg/mL", DomainHelper.GetProteinUnitById(ProteinUnitsEnum.ugml).UnitName);
    }
}
