/*
 * Tests for the export dialog's view model. Each test opens the dialog for some experiments,
 * presets the output folder on the host's folder browser, clears every format, ticks the formats
 * under test and runs ExportCommand. Total is asserted as soon as Execute returns. Processed and
 * the written files are polled with WaitUntil, because they are only complete some time after
 * Execute returns.
 */
using System;
using System.IO;
using System.Linq;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Common.Contracts.DataEngine;
using Prism.Services.Dialogs;
using SecurityInterfaces;
using Xunit;

// Export to files: the formats offered depend on the application, and the progress count
// (one per file written) reaches the total of experiments × formats.
public class ExportTests : DialogTestBase
{
    /// <summary>
    /// The order matters. The experiments go in as a list under "ExperimentDetails", and the folder
    /// browser is preset before SaveAsCommand runs so that the command picks Folder/export without
    /// asking anyone.
    /// </summary>
    private ExportDataDialogViewModel Open(params ExperimentDetails[] experiments)
    {
        var vm = Resolve<ExportDataDialogViewModel>();
        vm.OnDialogOpened(new DialogParameters { { "ExperimentDetails", experiments.ToList() } });
        Host.FolderBrowser.SelectedFolder = Path.Combine(Folder, "export");
        vm.SaveAsCommand.Execute();
        // All seven format flags are cleared here. Each test therefore starts with nothing ticked,
        // whatever an earlier dialog left behind.
        vm.ExportTblTsv = vm.ExportIndividualTsv = vm.ExportTsv = vm.ExportResTsv = vm.ExportNED = vm.ExportDnaRnaDecon = vm.ExportSql = false;
        return vm;
    }

    /// <summary>
    /// Each experiment gets a fresh Guid. The major type is the first key, and the type is left
    /// empty unless a test passes one.
    /// </summary>
    private static ExperimentDetails Experiment(string name, string major, string type = "") =>
        new ExperimentDetails { ExperimentId = Guid.NewGuid(), ExperimentName = name, ApplicationMajorType = major, ApplicationType = type };

    [Fact]
    public void ExportWritesEachChosenFormatAndCountsToTheTotal()
    {
        var vm = Open(Experiment("Run A", "NucleicAcid"), Experiment("Run B", "NucleicAcid"));
        // Export is refused while no format is ticked.
        Assert.False(vm.ExportCommand.CanExecute());
        vm.ExportTblTsv = vm.ExportTsv = true;

        vm.ExportCommand.Execute();

        // Two experiments times two formats gives 4 files.
        Assert.Equal(4, vm.Total);
        WaitUntil(() => vm.Processed == 4);
        // Each file is named after the experiment plus a format suffix. The names are sorted
        // because Directory.GetFiles returns them in no set order.
        Assert.Equal(new[] { "Run A Data.tsv", "Run A Spectra.tsv", "Run B Data.tsv", "Run B Spectra.tsv" },
            Directory.GetFiles(vm.SavedPath).Select(Path.GetFileName).OrderBy(n => n));
        // A successful export also writes an ExportData entry to the host's audit trail.
        Assert.Contains(Host.Security.AuditTrail, a => a.EventId == AuditEventId.ExportData);
    }

    // All formats ticked: only those the application offers are exported (the type is the fallback key).
    [Theory]
    [InlineData("NucleicAcid", "", 7)]
    [InlineData("Chemometrics", "", 6)]
    [InlineData("DiagnosticsPV", "", 4)]
    [InlineData("", "DiagnosticsCamera", 4)]
    [InlineData("Other", "Other", 0)]
    public void OnlyTheApplicationsFormatsAreExported(string major, string type, int formats)
    {
        var vm = Open(Experiment("Run", major, type));
        vm.ExportTblTsv = vm.ExportIndividualTsv = vm.ExportTsv = vm.ExportResTsv = vm.ExportNED = vm.ExportDnaRnaDecon = vm.ExportSql = true;

        vm.ExportCommand.Execute();

        Assert.Equal(formats, vm.Total);
        // The counter and the files are awaited together. In the "Other" case 0 files are
        // expected, but the folder must still have been created.
        WaitUntil(() => vm.Processed == formats && Directory.Exists(vm.SavedPath) && Directory.GetFiles(vm.SavedPath).Length == formats);
    }

    [Fact]
    public void PolicyCanForbidTheInstrumentDataFile()
    {
        Host.Security.Policies["options PreventExportToInstrumentDataFile"] = true;
        var vm = Open(Experiment("Run", "NucleicAcid"));
        vm.ExportSql = true;

        // The policy disables the checkbox and also undoes the earlier tick.
        Assert.False(vm.EnableExportSql);
        Assert.False(vm.ExportSql);
    }

    public override void Dispose()
    {
        // Opening with no experiments runs Open, which clears all seven flags. The next test
        // therefore finds no format left ticked.
        Open().ExportTblTsv = false; // the format choices are shared by all export dialogs
        base.Dispose();
    }
}
