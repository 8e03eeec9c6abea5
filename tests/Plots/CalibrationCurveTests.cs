/*
 * Tests for EquationHelper and ChartObjectFactory drawing a standard curve and for the chart
 * palette. The model from CreateCustomCurvePlotModel has the absorbance axis as Axes[0] and the
 * concentration axis as Axes[1]. In the full test, the fitted line is Series[0], the standards are
 * Series[1] and the sample is Series[2], with the guides as annotations.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using DataStorage.SharedObjects_S;
using DataVectorInterfaces;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Series;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Constants;
using Xunit;

public class CalibrationCurveTests
{
    public CalibrationCurveTests()
    {
        // The invariant culture keeps the "0.50000" style of number text stable.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
    }

    private static PlotModel Chart() => ChartObjectFactory.CreateCustomCurvePlotModel(OxyColors.Black, OxyColors.White);

    // A BCA curve through zero, stored as the engine stores it: the fitted line, R² and coefficients.
    [Fact]
    public void StandardCurveShowsFittedEquationR2StandardsAndSample()
    {
        var model = Chart();
        var method = CustomStandardSettings.GetColorimetricsStandardMethod("ProteinBCA", ProteinUnitsEnum.Conc, CurveTypeEnum.LinearThruZero);
        var curve = new DataVector("curve", AxisTypes.Concentration, new[] { 0.0, 1, 2 }, AxisTypes.Absorbance, new[] { 0.0, 0.5, 1 });
        var results = new Dictionary<string, object>
        {
            { "r2value", "0.9987" },
            { "standardcurve", JsonConvert.SerializeObject(curve) },
            { "CorrectionPolynomial", "[0,0.5]" }
        };

        EquationHelper.AddStandardVectorData(model, results, method);
        EquationHelper.AddStandardScatterPoints(model, new List<double> { 0, 1, 2 }, new List<double> { 0.01, 0.49, 1.02 });
        EquationHelper.AddSampleScatterPoints(model, 1.2344, 0.6171);
        EquationHelper.AddMeasurementPointGuides(model, 1.2344, 0.6171);

        Assert.Equal("Curve Type: " + Strings.strLinearThruZero + "  R2 Value: 0.9987", model.Title);
        var line = Assert.IsType<LineSeries>(model.Series[0]);
        Assert.Equal("Y = 0.50000X", line.Title);
        Assert.Equal(new[] { 0.0, 0.5, 1 }, line.Points.Select(p => p.Y));
        Assert.Equal(Strings.str10mmAbs, model.Axes[0].Title);
        Assert.Equal(Strings.Protein + " (mg/mL)", model.Axes[1].Title);
        Assert.Equal(new[] { 0.49 }, ((ScatterSeries)model.Series[1]).Points.Where(p => p.X == 1).Select(p => p.Y));
        // AddMeasurementPointGuides adds two annotations.
        Assert.Equal(2, model.Annotations.Count);

        // The sample is removed by its values rounded to three decimals.
        EquationHelper.RemoveSampleScatterPoints(model, 1.234, 0.617);
        // 1.2344 and 0.6171 round to 1.234 and 0.617, which match, so the sample goes. The three
        // standards stay.
        Assert.Empty(((ScatterSeries)model.Series[2]).Points);
        Assert.Equal(3, ((ScatterSeries)model.Series[1]).Points.Count);
    }

    /// <summary>
    /// Zero terms are dropped (the X² term of 1,-2,0,4), negative terms print with a minus, and
    /// ThruZero types drop the constant. Linear2Point gives no text. Too few coefficients give "Y =
    /// " or an empty string.
    /// </summary>
    [Theory]
    [InlineData(CurveTypeEnum.Linear, new[] { 0.1, 2 }, "Y = 2.00000X + 0.10000")]
    [InlineData(CurveTypeEnum.Linear, new[] { -0.5, 2 }, "Y = 2.00000X - 0.50000")]
    [InlineData(CurveTypeEnum.LinearThruZero, new[] { 0.1, 2 }, "Y = 2.00000X")]
    [InlineData(CurveTypeEnum.Linear2Point, new[] { 0.1, 2 }, "")]
    [InlineData(CurveTypeEnum.SecondDegreePoly, new[] { 0.1, 2, -0.5 }, "Y = -0.50000X² + 2.00000X + 0.10000")]
    [InlineData(CurveTypeEnum.SecondDegreePolyThruZero, new[] { 0.1, 2, -0.5 }, "Y = -0.50000X² + 2.00000X")]
    [InlineData(CurveTypeEnum.ThirdDegreePoly, new[] { 1, -2, 0, 4.0 }, "Y = 4.00000X³ - 2.00000X + 1.00000")]
    [InlineData(CurveTypeEnum.ThirdDegreePolyThruZero, new[] { 1, 2, 3, 4.0 }, "Y = 4.00000X³ + 3.00000X² + 2.00000X")]
    [InlineData(CurveTypeEnum.SecondDegreePoly, new[] { 0.1, 2 }, "Y = ")]
    [InlineData(CurveTypeEnum.Linear, new[] { 0.1 }, "")]
    public void EquationTextFollowsCurveTypeAndCoefficients(CurveTypeEnum type, double[] coefficients, string expected)
    {
        Assert.Equal(expected, EquationHelper.GetEquationFromStandardDataVectors(type, coefficients));
    }

    [Fact]
    public void ResultsWithoutCoefficientsShowTitleButNoLine()
    {
        var model = Chart();
        var curve = new DataVector("curve", AxisTypes.Concentration, new[] { 0.0, 1 }, AxisTypes.Absorbance, new[] { 0.0, 0.5 });
        var method = CustomStandardSettings.GetColorimetricsStandardMethod("ProteinLowry", ProteinUnitsEnum.ugml, CurveTypeEnum.Linear2Point);

        // With no CorrectionPolynomial no line is drawn, and Linear2Point is titled as
        // interpolation.
        EquationHelper.AddStandardVectorData(model, new Dictionary<string, object> { { "R2Value", "1" }, { "StandardCurve", JsonConvert.SerializeObject(curve) } }, method);

        Assert.Equal("Curve Type: " + Strings.strInterpolation + "  R2 Value: 1", model.Title);
        Assert.Empty(model.Series);
    }

    [Fact]
    public void NaNSampleDrawsNoGuides()
    {
        var model = new PlotModel();
        // A NaN concentration adds no guides.
        EquationHelper.AddMeasurementPointGuides(model, double.NaN, 0.5);
        Assert.Empty(model.Annotations);
    }

    // The vertical axis refits to the points ±10% once standards are drawn.
    [Theory]
    [InlineData(new[] { 2.0, 12 }, 1, 13)]
    [InlineData(new[] { 5.0 }, 4.5, 5.5)]
    [InlineData(new[] { -5.0 }, -5.5, -4.5)]
    public void ChartRefitsVerticalAxisToStandards(double[] ys, double min, double max)
    {
        var model = Chart();
        EquationHelper.AddStandardScatterPoints(model, ys.Select((y, i) => (double)i).ToList(), ys.ToList());

        // Rendering to SVG makes OxyPlot compute ActualMinimum and ActualMaximum, which the
        // asserts read.
        new SvgExporter { Width = 600, Height = 400 }.ExportToString(model);

        Assert.Equal(min, model.Axes[0].ActualMinimum, 6);
        Assert.Equal(max, model.Axes[0].ActualMaximum, 6);
        // Zoom is turned off on the refitted axis.
        Assert.False(model.Axes[0].IsZoomEnabled);
    }

    [Fact]
    public void LineAloneDoesNotRefit()
    {
        var model = Chart();
        model.Series.Add(new LineSeries { Points = { new DataPoint(0, 3), new DataPoint(1, 7) } });
        // The delegate is called directly. With only a line series it leaves zoom on, so no refit
        // took place.
        ChartObjectFactory.AxisChangedDelegate(model);
        Assert.True(model.Axes[0].IsZoomEnabled);
    }

    [Fact]
    public void PaletteFillsMatchLines()
    {
        Assert.Equal(ChartConstants.ColorLineList, ChartConstants.SeriesOxyColors);
        // Fills share their RGB values with the lines; only alpha is left unchecked.
        Assert.Equal(ChartConstants.ColorLineList.Select(c => (c.R, c.G, c.B)), ChartConstants.ColorFillList.Select(c => (c.R, c.G, c.B)));
    }
}
