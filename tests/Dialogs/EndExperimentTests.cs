using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Client.Core.ViewObjects;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Services.Dialogs;
using SecurityInterfaces;
using Xunit;

// End of experiment: the name and tags are saved through the data engine, the data are
// auto-exported, and signing follows when policy demands it; tags are managed the same way.
public class EndExperimentTests : DialogTestBase
{
    /// <summary>
    /// Keys what the data engine stores for this experiment, and is the name the export falls back
    /// to when the name is refused.
    /// </summary>
    private readonly Guid _id = Guid.NewGuid();
    /// <summary>
    /// Under the invariant culture set by the base class, this gives the default name "Run
    /// 01/05/2024 14:30": the opening name, a space, then month/day/year and hours:minutes.
    /// </summary>
    private static readonly DateTime First = new DateTime(2024, 1, 5, 14, 30, 0);

    /// <summary>
    /// The keys the end-of-experiment dialogs read on opening. Even with the empty measurement
    /// list, the auto-export still writes two files, as the export checks below expect.
    /// </summary>
    private DialogParameters Opening() => new DialogParameters
    {
        { "ExperimentId", _id }, { "FirstMeasurementTime", First }, { "LastMeasurementTime", First.AddMinutes(9) },
        { "MeasurementCount", 3 }, { "ExperimentName", "Run" }, { "MeasurementTOs", new List<MeasurementTO>() }
    };

    /// <summary>
    /// File names are sorted so the two export files compare in a fixed order. The result is an
    /// empty array until the export creates the folder, so WaitUntil can poll from the start.
    /// </summary>
    private string[] AutoExported() =>
        Directory.Exists(GlobalSettings.AutoExportFolder) ? Directory.GetFiles(GlobalSettings.AutoExportFolder).Select(Path.GetFileName).OrderBy(n => n).ToArray() : new string[0];

    /// <summary>
    /// Audit records of one event id, in trail order, so Last() is the most recent one.
    /// </summary>
    private List<Engines.AuditRecord> Audits(AuditEventId id) => Host.Security.AuditTrail.Where(a => a.EventId == id).ToList();

    [Fact]
    public void EndExperimentSavesNameAndTagsAutoExportsAndReturnsTheName()
    {
        GlobalSettings.ExportNed = true; // a manual-export choice, not used by the auto-export
        var vm = Resolve<EndExperimentWithSignViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(Opening());
        Assert.Equal((Strings.strEndExperiment, "Run 01/05/2024 14:30"), (vm.Title, vm.Experiment.Name));

        vm.Experiment.Name = "Run 7";
        vm.NewTag = "pH";
        vm.AddTagCommand.Execute();
        vm.SaveCommand.Execute();

        // Saving finishes off the calling thread, so the close result is polled rather than read
        // at once.
        WaitUntil(() => closed() != null);
        Assert.Equal(ButtonResult.OK, closed().Result);
        Assert.Equal("Run 7", closed().Parameters.GetValue<string>("ExperimentName"));
        var saved = Host.DataEngine.Experiments[_id];
        Assert.Equal("Run 7", saved.Name);
        Assert.Equal(new[] { "pH" }, saved.Tags);
        Assert.Single(Audits(AuditEventId.Experiment));
        // One auto-export writes two files, data and spectra, both named after the saved
        // experiment name.
        WaitUntil(() => AutoExported().Length == 2);
        Assert.Equal(new[] { "Run 7 Data.tsv", "Run 7 Spectra.tsv" }, AutoExported());
        WaitUntil(() => !GlobalSettings.IsAutoExport); // later exports are manual again
        GlobalSettings.ExportNed = false;
    }

    // Signing is forced only by the ForceSignExperiment policy, and never without security.
    [Theory]
    [InlineData(false, true, true)]
    [InlineData(true, true, false)]
    [InlineData(false, false, false)]
    public void SigningPolicyKeepsTheDialogOpenForSignature(bool noSecurity, bool policy, bool signs)
    {
        // Traced cases: with security on and the policy set, the dialog signs. With no security
        // and the policy set, or with security on and no policy, it closes at once.
        GlobalSettings.HasNoSecurity = noSecurity;
        Host.Security.Policies["options ForceSignExperiment"] = policy;
        var vm = Resolve<EndExperimentWithSignViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(Opening());
        vm.SaveCommand.Execute();

        // Waits for either outcome: a close when no signature is needed, or the title switching to
        // the signature step.
        WaitUntil(() => closed() != null || vm.Title == Strings.DigitalSignature);
        Assert.Equal(signs, vm.ShowSignElements);
        Assert.Equal(signs ? Strings.DigitalSignature : Strings.strEndExperiment, vm.Title);
        Assert.Equal(!signs, closed() != null);
        // HasNoSecurity is shared global state, so it is set back for the tests that follow.
        GlobalSettings.HasNoSecurity = false;
    }

    // Cancelling the forced signature is audited; the experiment is still ended under its name.
    [Fact]
    public void CancelledSignatureIsAuditedAndTheNameReturned()
    {
        Host.Security.Policies["options ForceSignExperiment"] = true;
        var vm = Resolve<EndExperimentWithSignViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(Opening());
        vm.SaveCommand.Execute();
        WaitUntil(() => vm.Title == Strings.DigitalSignature);

        // Cancelling closes synchronously, so closed() is read without waiting. The last
        // Experiment audit then carries the EsigAttempt category instead of a saved one.
        vm.SignCancelClickCommand.Execute(null);

        Assert.Equal(ButtonResult.OK, closed().Result);
        Assert.Equal("Run 01/05/2024 14:30", closed().Parameters.GetValue<string>("ExperimentName"));
        Assert.Equal(AuditEventCategory.EsigAttempt, Audits(AuditEventId.Experiment).Last().Category);
    }

    // A name the data engine refuses is not stored and not audited as saved; the export is named by the id.
    [Fact]
    public void RefusedNameIsNotAuditedAsSaved()
    {
        var vm = Resolve<EndExperimentWithSignViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(Opening());
        // A blank name is refused by the data engine. The export then falls back to the experiment
        // id, giving the id followed by " Data.tsv".
        vm.Experiment.Name = " ";
        vm.SaveCommand.Execute();

        WaitUntil(() => closed() != null);
        Assert.False(Host.DataEngine.Experiments.ContainsKey(_id));
        Assert.Empty(Audits(AuditEventId.Experiment));
        WaitUntil(() => AutoExported().Length == 2);
        Assert.Equal(new[] { _id + " Data.tsv", _id + " Spectra.tsv" }, AutoExported());
    }

    // The older end-of-experiment dialog: only OK saves; every close starts the auto-export.
    [Theory]
    [InlineData("OK", ButtonResult.OK, true)]
    [InlineData("Cancel", ButtonResult.Cancel, false)]
    public void OlderDialogSavesOnOkAndAlwaysAutoExports(string button, ButtonResult expected, bool saved)
    {
        var vm = Resolve<EndExperimentDialogViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(Opening());
        vm.NewTag = "pH";
        vm.AddTagCommand.Execute();
        // The button text is the command parameter. Only "OK" saves and audits as
        // NormalExperimentNameDataChange, yet both buttons start the auto-export.
        vm.CloseCommand.Execute(button);

        Assert.Equal(expected, closed().Result);
        Assert.Equal(saved, Host.DataEngine.Experiments.ContainsKey(_id));
        Assert.Equal(saved ? 1 : 0, Audits(AuditEventId.NormalExperimentNameDataChange).Count);
        WaitUntil(() => AutoExported().Length == 2);
        WaitUntil(() => !GlobalSettings.IsAutoExport);
    }

    private ManageTagsDialogViewModel ManageTags(params string[] tags)
    {
        var experiment = new Experiment { Id = _id, Name = "Run 7" };
        // Preset tags are added in the given order, and the saved tag order checked below follows
        // it.
        tags.ToList().ForEach(experiment.Tags.Add);
        var vm = Resolve<ManageTagsDialogViewModel>();
        vm.OnDialogOpened(new DialogParameters { { "Experiment", experiment } });
        return vm;
    }

    [Fact]
    public void ManagedTagsAreSavedAndAudited()
    {
        var vm = ManageTags("pH", "A", "B");
        var closed = Closed(vm);
        vm.NewTag = "C";
        vm.AddTagCommand.Execute();
        // Deleting "A" and then appending "C" leaves pH, B, C: existing order is kept and new tags
        // go last.
        vm.DeleteTagCommand.Execute("A");
        vm.CloseCommand.Execute("OK");

        Assert.Equal(ButtonResult.OK, closed().Result);
        // The tag save is audited off the calling thread, so the audit count is polled before the
        // stored tags are checked.
        WaitUntil(() => Audits(AuditEventId.DataReview).Count == 1);
        Assert.Equal(new[] { "pH", "B", "C" }, Host.DataEngine.Experiments[_id].Tags);
    }

    [Fact]
    public void ManageTagsCancelSavesNothing()
    {
        var vm = ManageTags("pH");
        var closed = Closed(vm);
        vm.CloseCommand.Execute("Cancel");

        Assert.Equal(ButtonResult.Cancel, closed().Result);
        Assert.False(Host.DataEngine.Experiments.ContainsKey(_id));
    }

    // A tag must be non-empty and new, ignoring case.
    [Theory]
    [InlineData("PH", false)]
    [InlineData("", false)]
    [InlineData(null, false)]
    [InlineData("pH 7", true)]
    public void TagMustBeNewIgnoringCase(string tag, bool allowed)
    {
        var vm = ManageTags("pH");
        vm.NewTag = tag;
        // "PH" duplicates "pH" when case is ignored, and empty or null is refused, so of these
        // cases only "pH 7" can be added.
        Assert.Equal(allowed, vm.AddTagCommand.CanExecute());
    }

    // At most five tags: the add row hides at five and returns when one is deleted.
    [Theory]
    [InlineData(4, true)]
    [InlineData(5, false)]
    public void AtMostFiveTags(int count, bool canAddMore)
    {
        // count - 1 preset tags plus "last" make count tags. With 4 the add row stays, and with 5
        // it hides; deleting "last" brings it back in either case.
        var vm = ManageTags(Enumerable.Range(1, count - 1).Select(i => "t" + i).ToArray());
        vm.NewTag = "last";
        vm.AddTagCommand.Execute();
        Assert.Equal(canAddMore, vm.ShowAddTag);

        vm.DeleteTagCommand.Execute("last");
        Assert.True(vm.ShowAddTag);
    }
}
