/*
 * Tests for view models that hand a result back to their caller. Each test resolves the view model
 * and takes from Closed(vm) a getter for the result it closed with. It then passes
 * DialogParameters to OnDialogOpened and runs CloseDialogCommand with the button string the view
 * would send. The tests cover notification and confirmation texts, the custom-factor, dye and
 * protein editors with their input checks and rounding, and the naming rules for saving a method
 * under a new name and importing one.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Client.Core.Infrastructure.Events;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Prism.Services.Dialogs;
using Xunit;

// Dialogs that hand a result back to their caller: opened with the parameters the
// DialogServiceExtensions helpers pass, closed through the command their view binds.
public class ResultDialogTests : DialogTestBase
{
    /// <summary>
    /// Button strings are read as booleans without regard to case: "true" gives OK, "False" gives
    /// Cancel and any other string gives None.
    /// </summary>
    [Theory]
    [InlineData("true", ButtonResult.OK)]
    [InlineData("False", ButtonResult.Cancel)]
    [InlineData("x", ButtonResult.None)]
    public void NotificationShowsTextAndReportsButton(string button, ButtonResult expected)
    {
        var vm = Resolve<NotificationDialogViewModel>();
        var closed = Closed(vm);
        // A null CloseWhen value is accepted.
        vm.OnDialogOpened(new DialogParameters { { "Title", "Saved" }, { "Message", "Done." }, { "CloseWhen", null } });
        vm.CloseDialogCommand.Execute(button);

        Assert.Equal(("Saved", "Done."), (vm.Title, vm.Message));
        Assert.Equal(expected, closed().Result);
    }

    // ShowConfirmation passes the caller's title; without one the confirmation title stays.
    [Theory]
    [InlineData("Delete?", "Delete?")]
    [InlineData(null, "Confirmation")]
    public void ConfirmationTitleAndOkCancel(string title, string expectedTitle)
    {
        var vm = Resolve<ConfirmationDialogViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(new DialogParameters { { "Title", title }, { "Message", "Sure?" } });
        Assert.Equal(expectedTitle, vm.Title);

        vm.CloseDialogCommand.Execute("false");
        Assert.Equal(ButtonResult.Cancel, closed().Result);
    }

    [Fact]
    public void ImportConfirmationShowsTheMessage()
    {
        var vm = Resolve<ImportConfirmationViewModel>();
        vm.OnDialogOpened(new DialogParameters { { "Msg", "3 experiments imported." } });
        // The title comes from the resources, not from the parameters. The message is read from
        // the "Msg" key.
        Assert.Equal((Strings.ImportConfirmation, "3 experiments imported."), (vm.Title, vm.Msg));
    }

    // Close by name reaches only open dialogs: once closed, the lower-arm prompt no longer listens.
    [Fact]
    public void ClosedDialogIgnoresCloseByName()
    {
        var vm = Resolve<LowerArmDialogViewModel>();
        var closes = 0;
        // This counts every RequestClose raised.
        vm.RequestClose += r => closes++;
        vm.OnDialogOpened(new DialogParameters());
        vm.CloseDialogCommand.Execute("true");

        // The dialog closed above must not raise RequestClose again, so the count stays at 1.
        Host.Events.GetEvent<DialogCloseEvent>().Publish("LowerArmDialog");

        Assert.Equal(1, closes);
    }

    [Fact]
    public void CustomFactorIsShownAndReturnedRoundedToTwoPlaces()
    {
        var vm = Resolve<CustomFactorSetupDialogViewModel>();
        var closed = Closed(vm);
        // The float is shown with two decimals: 1.5 becomes "1.50".
        vm.OnDialogOpened(new DialogParameters { { "Factor", 1.5f } });
        Assert.Equal("1.50", vm.CustomFactor);

        // Done is refused while the box holds no number.
        vm.CustomFactor = "";
        Assert.False(vm.CloseDialogCommand.CanExecute("done"));
        vm.CustomFactor = "33.456";
        Assert.True(vm.CloseDialogCommand.CanExecute("done"));
        // 33.456 rounds to 33.46 in the returned "Factor" parameter.
        vm.CloseDialogCommand.Execute("done");

        Assert.Equal(ButtonResult.OK, closed().Result);
        Assert.Equal(33.46f, closed().Parameters.GetValue<float>("Factor"));
    }

    /// <summary>
    /// Only "done" returns a factor. "cancel" gives Cancel, and any other string, such as "true",
    /// gives None.
    /// </summary>
    [Theory]
    [InlineData("cancel", ButtonResult.Cancel)]
    [InlineData("true", ButtonResult.None)]
    public void CustomFactorOtherButtonsReturnNoFactor(string button, ButtonResult expected)
    {
        var vm = Resolve<CustomFactorSetupDialogViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(new DialogParameters { { "Factor", 2f } });
        vm.CloseDialogCommand.Execute(button);

        Assert.Equal(expected, closed().Result);
        Assert.False(closed().Parameters.ContainsKey("Factor"));
    }

    [Fact]
    public void DyeCreateWritesTheEditedValuesBack()
    {
        // Correction260 is 0.123 so that the rounding can be seen: it is shown as "0.12".
        var dye = new Dye { Name = "", Unit = "μM", Coefficient = 0, WaveLength = 0, Correction260 = 0.123, Correction280 = 0 };
        var vm = Resolve<DyeCreateEditDialogViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(new DialogParameters { { "Operate", "Create" }, { "Names", new List<string> { "Cy3", "Cy5" } }, { "Dye", dye } });
        // In Create mode the existing names are joined with a comma for display.
        Assert.Equal((Strings.CreateDye, "Cy3,Cy5", "0.12"), (vm.Title, vm.ExistedNames, vm.Correction260));

        (vm.Name, vm.Unit, vm.Coefficient, vm.WaveLength, vm.Correction280) = ("Alexa 488", "pmol/μL", "71000", "495", "0.17");
        vm.CloseDialogCommand.Execute("done");

        Assert.True(closed().Parameters.GetValue<bool>("Modified"));
        var saved = closed().Parameters.GetValue<Dye>("Dye");
        // Correction260 comes back as 0.12, the rounded value that was shown, not the original
        // 0.123.
        Assert.Equal(("Alexa 488", "pmol/μL", 71000.0, 495, 0.12, 0.17),
            (saved.Name, saved.Unit, saved.Coefficient, saved.WaveLength, saved.Correction260, saved.Correction280));
    }

    [Fact]
    public void DyeEditLeftWithoutDoneKeepsTheDye()
    {
        var dye = new Dye { Name = "Cy3", Unit = "μM", Coefficient = 150000, WaveLength = 550, Correction260 = 0.04, Correction280 = 0.05 };
        var vm = Resolve<DyeCreateEditDialogViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(new DialogParameters { { "Operate", "Edit" }, { "Names", new List<string>() }, { "Dye", dye } });
        Assert.Equal(Strings.strEditDye, vm.Title);

        vm.Coefficient = "1";
        vm.CloseDialogCommand.Execute("false");

        Assert.False(closed().Parameters.ContainsKey("Modified"));
        // Closing with "false" adds no Modified flag and leaves the passed Dye untouched, although
        // Coefficient was edited to "1".
        Assert.Equal(150000, dye.Coefficient);
    }

    // Molar proteins keep ε and MW, mass proteins keep the extinction coefficient; the other set is cleared.
    // The values are shown and read back in the current culture (here with a decimal comma).
    [Theory]
    [InlineData(true, 43.82, 66.4, null)]
    [InlineData(false, null, null, 6.67)]
    public void ProteinEditReturnsOkWithTheValuesOfItsKind(bool molar, double? epsilon, double? mw, double? ext)
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        var protein = new ProteinType { Name = "BSA", IsMolar = molar, Epsilon1000 = 1, MWkda = 2, ExtCoeff = 3 };
        var vm = Resolve<ProteinCreateEditDialogViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(new DialogParameters { { "ProteinType", protein }, { "Operate", "Edit" }, { "Names", new List<string> { "IgG" } } });
        // Under de-DE, Epsilon1000 = 1 is shown as "1,00". Names lists the other proteins' names.
        Assert.Equal((Strings.strEditProtein, false, "1,00", "IgG"), (vm.Title, vm.IsCreating, vm.Epsilon1000, vm.Names));

        (vm.Epsilon1000, vm.MWkda, vm.ExtCoeff) = ("43,82", "66,4", "6,67");
        vm.CloseDialogCommand.Execute("done");

        Assert.Equal(ButtonResult.OK, closed().Result);
        var saved = closed().Parameters.GetValue<ProteinType>("ProteinType");
        // "43,82" is read as 43.82 under de-DE. The set that does not match IsMolar comes back as
        // null.
        Assert.Equal((epsilon, mw, ext), (saved.Epsilon1000, saved.MWkda, saved.ExtCoeff));
    }

    [Fact]
    public void ProteinCreateCancelledReturnsNothing()
    {
        var protein = new ProteinType { IsMolar = true };
        var vm = Resolve<ProteinCreateEditDialogViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(new DialogParameters { { "ProteinType", protein }, { "Operate", "Create" }, { "Names", new List<string>() } });
        // Create mode starts with empty fields, so Epsilon1000 is null.
        Assert.Equal((Strings.strAddNewProtein, true, null), (vm.Title, vm.IsCreating, vm.Epsilon1000));

        // Done is refused while a field of the chosen kind is empty or only a separator.
        Assert.False(vm.CloseDialogCommand.CanExecute("done"));
        (vm.Epsilon1000, vm.MWkda) = ("43.82", ".");
        // A lone "." for MWkda still keeps Done refused.
        Assert.False(vm.CloseDialogCommand.CanExecute("done"));
        vm.MWkda = "66.4";
        Assert.True(vm.CloseDialogCommand.CanExecute("done"));

        // Here "cancel" yields None, not Cancel, and no ProteinType is returned.
        vm.CloseDialogCommand.Execute("cancel");

        Assert.Equal(ButtonResult.None, closed().Result);
        Assert.False(closed().Parameters.ContainsKey("ProteinType"));
    }

    [Fact]
    public void SaveAsProposesTheFirstFreeCopyNameAndReturnsIt()
    {
        var vm = Resolve<MethodSaveAsDialogViewModel>();
        var closed = Closed(vm);
        // Copy numbers start at 1 and skip names that are taken: "(1)" exists, so "(2)" is
        // proposed.
        vm.OnDialogOpened(new DialogParameters { { "MethodList", new List<string> { "Ratio", "Ratio - copy (1)" } }, { "OriginalMethodName", "Ratio" } });
        Assert.Equal("Ratio - copy (2)", vm.MethodName);
        Assert.True(vm.DialogOpened);

        vm.CloseDialogCommand.Execute("true");

        Assert.Equal(ButtonResult.OK, closed().Result);
        Assert.Equal("Ratio - copy (2)", closed().Parameters.GetValue<string>("MethodName"));
    }

    // OK is refused for a name in use (trimmed, case-sensitive) or an empty one; Cancel always passes.
    [Theory]
    [InlineData("Ratio ", "true", false, "\"Ratio \" already exists.")]
    [InlineData("", "true", false, "\"\" is not a valid method name.")]
    [InlineData("ratio", "true", true, "")]
    [InlineData("Ratio", "false", true, null)]
    public void SaveAsNameMustBeNewAndNotEmpty(string name, string button, bool allowed, string error)
    {
        var vm = Resolve<MethodSaveAsDialogViewModel>();
        vm.OnDialogOpened(new DialogParameters { { "MethodList", new List<string> { "Ratio" } }, { "OriginalMethodName", "Ratio" } });
        vm.MethodName = name;
        // ErrorMessage is reset so that only CanExecute can set the value asserted below.
        vm.ErrorMessage = null;

        Assert.Equal(allowed, vm.CloseDialogCommand.CanExecute(button));
        Assert.Equal(error, vm.ErrorMessage);
    }

    // Names are cut to 50 characters and lose the characters a file name cannot hold.
    [Fact]
    public void MethodNameIsCutAndCleaned()
    {
        var vm = Resolve<MethodSaveAsDialogViewModel>();
        vm.MethodName = "a/b:c" + new string('x', 60);
        // The name is cut first and cleaned after. "a/b:c" plus 60 x is 65 characters; cutting to
        // 50 keeps "a/b:c" plus 45 x, and removing "/" and ":" leaves 48 characters.
        Assert.Equal("abc" + new string('x', 45), vm.MethodName);
    }

    [Fact]
    public void ImportedMethodGetsAFreeImportNameAndIsNeverAnOverwrite()
    {
        var vm = Resolve<MethodOverwriteConfirmationDialogViewModel>();
        var closed = Closed(vm);
        // The numbering follows the save-as rule but uses an import suffix: "(1)" is taken, so
        // "(2)" is proposed.
        vm.OnDialogOpened(new DialogParameters { { "MethodList", new List<string> { "Ratio", "Ratio - import (1)" } }, { "OriginalMethodName", "Ratio" } });
        Assert.Equal(("Ratio - import (2)", Strings.ImportMethodExistsPrompt), (vm.MethodName, vm.ImportMethodPrompt));

        vm.CloseDialogCommand.Execute("true");

        Assert.Equal(ButtonResult.OK, closed().Result);
        Assert.Equal("Ratio - import (2)", closed().Parameters.GetValue<string>("MethodName"));
        Assert.False(closed().Parameters.GetValue<bool>("IsOverwrite"));
    }

    [Fact]
    public void ImportedMethodWithALongNameIsCutWithTheLengthPrompt()
    {
        var vm = Resolve<MethodOverwriteConfirmationDialogViewModel>();
        // A 55-character name is cut to 50, and the prompt switches to the length prompt.
        vm.OnDialogOpened(new DialogParameters { { "MethodList", new List<string>() }, { "OriginalMethodName", new string('m', 55) } });
        Assert.Equal((new string('m', 50), Strings.ImportMethodLengPrompt), (vm.MethodName, vm.ImportMethodPrompt));
    }
}
