/*
 * Tests CustomStandardSettings, a static store for a standard-curve session: the loaded
 * concentrations, which standards have been collected, and values derived from them. The
 * constructor resets the store before each test, and Load feeds it a second-degree standard-curve
 * method through ResetMethodSettings. Flags set in CollectedStandardList move
 * CurrentLoadStandardId. Edits to ConcentrationList are written back by
 * UpdateStandardListWithNewConcentrations only when the counts match, and a write-back restarts
 * collection. The last tests cover the colorimetric preset methods and the labels for curve types.
 */
using System.Collections.Generic;
using System.Linq;
using DataStorage.SharedObjects;
using DataStorage.SharedObjects_S;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Constants;
using Xunit;

// CustomStandardSettings is static state: its tests stay in this one class, which xunit runs in sequence.
public class StandardsSessionTests
{
    /// <summary>
    /// xunit creates a new instance for every test, so this reset runs before each one.
    /// </summary>
    public StandardsSessionTests()
    {
        CustomStandardSettings.ResetToDefault();
    }

    private static void Load(params float[] concentrations)
    {
        // Each concentration becomes a StandardInfo in the order given, and the curve type is
        // fixed, so the tests can check both.
        CustomStandardSettings.ResetMethodSettings(new CustomMethodParametersInfo
        {
            IsStandardCurveMethod = true,
            CurveType = CurveTypeEnum.SecondDegreePoly,
            StandardList = concentrations.Select(c => new StandardInfo { StandardConcentration = c }).ToList()
        });
    }

    [Fact]
    public void StandardsAreCollectedInOrderAndNewConcentrationsRestartTheSession()
    {
        Load(1, 5, 2);
        // The list keeps load order rather than sorting: 1, 5, 2 stays as it is, while the maximum
        // is still 5.
        Assert.Equal(new double[] { 1, 5, 2 }, CustomStandardSettings.ConcentrationList);
        Assert.Equal(5f, CustomStandardSettings.MaxConcentrationValue());
        Assert.Equal(CurveTypeEnum.SecondDegreePoly, CustomStandardSettings.CurveType);
        Assert.True(CustomStandardSettings.IsStandardMethod);
        Assert.Equal(0, CustomStandardSettings.CurrentLoadStandardId);

        // Traced here: nothing collected gives 0, the first collected gives 1, and all three
        // collected give 3, one past the last index.
        CustomStandardSettings.CollectedStandardList[0] = true;
        Assert.Equal(1, CustomStandardSettings.CurrentLoadStandardId);
        CustomStandardSettings.CollectedStandardList[1] = true;
        CustomStandardSettings.CollectedStandardList[2] = true;
        Assert.Equal(3, CustomStandardSettings.CurrentLoadStandardId);

        // The edit is made in place on the shared list. A successful update copies 1.5 into
        // StandardList[0] as a float, clears every collected flag and brings the id back to 0.
        CustomStandardSettings.ConcentrationList[0] = 1.5;
        Assert.True(CustomStandardSettings.UpdateStandardListWithNewConcentrations());
        Assert.Equal(1.5f, CustomStandardSettings.StandardList[0].StandardConcentration);
        Assert.Equal(0, CustomStandardSettings.CurrentLoadStandardId);
        Assert.DoesNotContain(true, CustomStandardSettings.CollectedStandardList);
    }

    [Fact]
    public void ConcentrationCountMismatchIsRefused()
    {
        Load(1, 2);
        CustomStandardSettings.CollectedStandardList[0] = true;
        // Three concentrations now stand against two standards, so the update returns false and
        // changes nothing: the first standard stays collected and the id stays 1.
        CustomStandardSettings.ConcentrationList.Add(3);
        Assert.False(CustomStandardSettings.UpdateStandardListWithNewConcentrations());
        Assert.Equal(1, CustomStandardSettings.CurrentLoadStandardId);
    }

    [Fact]
    public void MethodWithoutStandardsKeepsTheSession()
    {
        Load(4);
        // A method with no standards turns IsStandardMethod off but leaves the earlier
        // concentrations in place.
        CustomStandardSettings.ResetMethodSettings(new CustomMethodParametersInfo { StandardList = new List<StandardInfo>() });
        Assert.Equal(new double[] { 4 }, CustomStandardSettings.ConcentrationList);
        Assert.False(CustomStandardSettings.IsStandardMethod);
    }

    /// <summary>
    /// Exact names map to 562, 595, 650 and 660 nm. "proteinbradford" does not match in that case
    /// and gets the BCA value 562.
    /// </summary>
    [Theory]
    [InlineData("ProteinBCA", 562)]
    [InlineData("ProteinBradford", 595)]
    [InlineData("ProteinLowry", 650)]
    [InlineData("ProteinPierce660nm", 660)]
    [InlineData("proteinbradford", 562)]
    public void AssayPresetWavelength(string application, int wavelength)
    {
        var method = CustomStandardSettings.GetColorimetricsStandardMethod(application, ProteinUnitsEnum.Conc, CurveTypeEnum.Linear);
        Assert.Equal(wavelength, method.AnalysisWavelength);
        Assert.True(method.IsStandardCurveMethod);
        // Every preset is a standard-curve method whose equation carries the 10 mm absorbance
        // name.
        Assert.Equal(Strings.str10mmAbs, method.AnalysisEquation.EquationName);
    }

    /// <summary>
    /// Conc maps to mg_mL and ugml to µg_mL, and the curve type passed in is kept unchanged.
    /// </summary>
    [Theory]
    [InlineData(ProteinUnitsEnum.Conc, CustomMethodUnitsEnum.mg_mL)]
    [InlineData(ProteinUnitsEnum.ugml, CustomMethodUnitsEnum.µg_mL)]
    public void AssayPresetUnit(ProteinUnitsEnum unit, CustomMethodUnitsEnum expected)
    {
        var method = CustomStandardSettings.GetColorimetricsStandardMethod("ProteinBCA", unit, CurveTypeEnum.ThirdDegreePoly);
        Assert.Equal(expected, method.ResultUnits);
        Assert.Equal(CurveTypeEnum.ThirdDegreePoly, method.CurveType);
    }

    /// <summary>
    /// Each defined curve type has its own resource key. An undefined value such as 99 falls back
    /// to the linear label.
    /// </summary>
    [Theory]
    [InlineData(CurveTypeEnum.Linear, "strLinear")]
    [InlineData(CurveTypeEnum.LinearThruZero, "strLinearThruZero")]
    [InlineData(CurveTypeEnum.Linear2Point, "strInterpolation")]
    [InlineData(CurveTypeEnum.SecondDegreePoly, "strSecondOrderPoly")]
    [InlineData(CurveTypeEnum.SecondDegreePolyThruZero, "strSecondOrderPolyThruZero")]
    [InlineData(CurveTypeEnum.ThirdDegreePoly, "strThirdOrderPoly")]
    [InlineData(CurveTypeEnum.ThirdDegreePolyThruZero, "strThirdOrderPolyThruZero")]
    [InlineData((CurveTypeEnum)99, "strLinear")]
    public void CurveTypeLabel(CurveTypeEnum type, string key)
    {
        // The expected text is looked up through the same resource manager, so the test does not
        // depend on which translation is active.
        Assert.Equal(Strings.ResourceManager.GetString(key), CustomStandardSettings.GetCurveType(type));
    }
}
