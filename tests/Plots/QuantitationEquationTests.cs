/*
 * Tests for CustomUtility's equation checker and its unit label helpers. Check runs
 * CheckEquationValidity on a default or a given checker, asserts the verdict and returns the
 * message, which is "" on success. Expected messages are taken from the resource strings rather
 * than written out. The default checker accepts wavelengths from 220 to 850.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using DataStorage.SharedObjects;
using Pegasus.Client.Core.CommonUI.PlotHelper;
using Pegasus.Client.Core.Resources.Localization;
using Xunit;

public class QuantitationEquationTests
{
    public QuantitationEquationTests()
    {
        // The invariant culture keeps the number formats in messages stable.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
    }

    private static string Check(string equation, bool expectedValid, CustomUtility.QuantEquationValidityChecker checker = null)
    {
        // When no checker is passed, a default one is used: instrument range, no parameters, no
        // component names.
        checker = checker ?? new CustomUtility.QuantEquationValidityChecker();
        Assert.Equal(expectedValid, checker.CheckEquationValidity(equation, out var message));
        return message;
    }

    /// <summary>
    /// The functions A, Area, R, T, Path and log pass, and both range ends, 220 and 850, are
    /// inside.
    /// </summary>
    [Theory]
    [InlineData("A(260)/A(280)")]
    [InlineData("Area(340,450)*2")]
    [InlineData("R(500)-T(600)")]
    [InlineData("Path()*A(260)")]
    [InlineData("log(A(260))")]
    [InlineData("A(220)+A(850)")]
    public void AcceptsValidEquation(string equation)
    {
        Assert.Equal("", Check(equation, true));
    }

    // The first failing check names the fault.
    [Theory]
    [InlineData("A(260", "IDS_UnPairedParen")]
    [InlineData("A(abc)", "strUnparableArg")]
    [InlineData("Area(340)", "IDS_WrongArgInArea")]
    [InlineData("Area(,450)", "IDS_WrongArgInArea")]
    [InlineData("Area(340,)", "IDS_WrongArgInArea")]
    [InlineData("C(x)", "ComponentFunctionAllowedOnly")]
    [InlineData("A(260)+", "IDS_InvalidCharInEquation")]
    [InlineData("A(260)+*A(280)", "IDS_InvalidCharInEquation")]
    [InlineData("foo(260)", "IDS_InvalidCharInEquation")]
    [InlineData("A(260)*x", "IDS_InvalidCharInEquation")]
    public void RejectsEquationWithMessage(string equation, string messageKey)
    {
        // The non-empty check stops a missing resource key from passing by comparing two empty
        // messages.
        var expected = Strings.ResourceManager.GetString(messageKey);
        Assert.False(string.IsNullOrEmpty(expected));
        Assert.Equal(expected, Check(equation, false));
    }

    [Fact]
    public void EmptyArgumentNamesTheFunction()
    {
        // The function and its empty argument are appended after the message as "A( ).".
        Assert.Equal(Strings.IDS_InvalidArgInFunction + "A( ).", Check("A()", false));
    }

    [Theory]
    [InlineData("A(900)")]
    [InlineData("A(219)")]
    [InlineData("Area(340,900)")]
    public void WavelengthOutsideInstrumentIsRejected(string equation)
    {
        // The range message uses the limits 220 and 850. Area's arguments are checked too.
        Assert.Equal(string.Format(Strings.IDS_InstWavelengthLimitsError, 220, 850), Check(equation, false));
    }

    [Fact]
    public void DisplayRangeReplacesInstrumentRange()
    {
        // The display range replaces 220–850: 250 fails even though the instrument covers it, and
        // 650 passes.
        var checker = new CustomUtility.QuantEquationValidityChecker { UseDisplayRange = true, StartWavelength = 300, StopWavelength = 700 };
        Assert.Equal(Strings.IDS_Wavelength_OutOfDisplayRange + " 300 nm - 700 nm", Check("A(250)", false, checker));
        Check("A(650)", true, checker);
    }

    [Fact]
    public void ComponentMustBeNamed()
    {
        var checker = new CustomUtility.QuantEquationValidityChecker();
        // C() accepts only the names set here.
        checker.SetComponentNames(new List<string> { "BSA", "IgG" });
        Check("C(BSA)/C(IgG)", true, checker);
        Assert.Equal(Strings.IDS_InvalidArgInC, Check("C(HSA)", false, checker));
    }

    // Parameters on: constants k and wavelengths w pass; off, the same equations are refused.
    [Theory]
    [InlineData("k1*A(260)")]
    [InlineData("k1*A(w1)")]
    [InlineData("k*A(w2)+k2")]
    [InlineData("Area(w1, w2)*k3")]
    public void ParameterizedEquationIsAcceptedOnlyWhenAllowed(string equation)
    {
        // The same equation must fail on a default checker.
        Assert.Equal("", Check(equation, true, new CustomUtility.QuantEquationValidityChecker { AllowParameterizedValues = true }));
        Check(equation, false);
    }

    [Theory]
    [InlineData("k12+A(260)", "IDS_InvalidConstantParam")]
    [InlineData("kx+A(260)", "IDS_InvalidConstantParam")]
    [InlineData("A(w5)", "strUnparableArg")]
    public void ParameterizedFormsAreChecked(string equation, string messageKey)
    {
        var checker = new CustomUtility.QuantEquationValidityChecker { AllowParameterizedValues = true };
        Assert.Equal(Strings.ResourceManager.GetString(messageKey), Check(equation, false, checker));
    }

    [Theory]
    [InlineData(CustomMethodUnitsEnum.mg_mL, "mg/mL")]
    [InlineData(CustomMethodUnitsEnum.µg_µL, "µg/µL")]
    [InlineData(CustomMethodUnitsEnum.pmole_µL, "pmole/µL")]
    [InlineData(CustomMethodUnitsEnum.IU_mL, "IU")]
    [InlineData(CustomMethodUnitsEnum.percent, "%")]
    public void UnitLabels(CustomMethodUnitsEnum unit, string label)
    {
        Assert.Equal(label, CustomUtility.GetCustomMethodUnitsEnumString(unit));
    }

    [Theory]
    [InlineData(MoleWeightUnitsEnum.Daltons, "strMoleWeightUnitsDaltons")]
    [InlineData(MoleWeightUnitsEnum.DaltonsAtomicMass, "strMoleWeightUnitsAtomicMass")]
    [InlineData(MoleWeightUnitsEnum.KiloDaltons, "strMoleWeightUnitsKiloDaltons")]
    public void MoleWeightUnitLabels(MoleWeightUnitsEnum unit, string key)
    {
        // Mole weight labels come from the resources, so they follow the UI language.
        Assert.Equal(Strings.ResourceManager.GetString(key), CustomUtility.GetMoleWeightUnitsEnumString(unit));
    }
}
