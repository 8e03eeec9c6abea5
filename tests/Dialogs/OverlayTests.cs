/*
 * Tests for the status overlays: self-check, blanking, measuring, clean-and-blank and
 * clean-and-sample. The constructor fixes the application type, empties the timeout table and
 * records every PopupLayerCloseEvent payload in _closes. Tests make overlays either directly
 * through Open or through the IDialogService extension methods. Dispose closes everything that was
 * opened, so no timer keeps running into the next test.
 */
using System.Collections.Generic;
using CommonServiceLocator;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Infrastructure.Events;
using Pegasus.Client.Core.Resources.Localization;
using Prism.Events;
using Prism.Services.Dialogs;
using Xunit;

// Status overlays: shown through DialogServiceExtensions (the shell hosts them), they time out
// after the configured time and report each close through PopupLayerCloseEvent.
public class OverlayTests : DialogTestBase
{
    /// <summary>
    /// Close payloads are kept in the order they arrive. The list is locked because the event may
    /// be published off the test thread.
    /// </summary>
    private readonly List<string> _closes = new List<string>();
    /// <summary>
    /// Overlays built directly by a test are listed here so Dispose can close each one.
    /// </summary>
    private readonly List<CustomDialogViewModelBase> _opened = new List<CustomDialogViewModelBase>();

    public OverlayTests()
    {
        // Blanking and measuring look up their timeout keys under this application's prefix
        // ("UVVis.Blank", "UVVis.Measure"). The empty table makes every overlay fall back to its
        // default.
        GlobalSettings.CurrentApplicationType = "UVVis";
        GlobalSettings.TimeoutSetting = new Dictionary<string, int>();
        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PopupLayerCloseEvent>().Subscribe(p => { lock (_closes) _closes.Add(p); });
    }

    private CustomDialogViewModelBase Open(string kind)
    {
        // Constructing the overlay is enough to start its countdown: the timeout test does nothing
        // else before it waits.
        CustomDialogViewModelBase vm = kind == "SelfCheck" ? new SelfCheckDialogViewModel()
            : kind == "Blanking" ? new BlankingDialogViewModel()
            : (CustomDialogViewModelBase)new MeasuringDialogViewModel();
        _opened.Add(vm);
        return vm;
    }

    [Theory]
    [InlineData("SelfCheck", "Initialization", nameof(Strings.InitTimeoutMsgStr))]
    [InlineData("Blanking", "UVVis.Blank", nameof(Strings.BlankTimeoutStr))]
    [InlineData("Measuring", "UVVis.Measure", nameof(Strings.MeasuringTimeoutStr))]
    public void OverlayShowsTimeoutMessageAfterItsConfiguredTime(string kind, string key, string message)
    {
        // 1000 ms replaces the 60 s or 90 s default so that the wait stays short.
        GlobalSettings.TimeoutSetting[key] = 1000;
        var vm = Open(kind);
        Assert.False(vm.HasTimeout);

        WaitUntil(() => vm.HasTimeout);

        Assert.Equal(Strings.ResourceManager.GetString(message), vm.Message);
        Assert.True(vm.IsVisible);
    }

    [Theory]
    [InlineData("SelfCheck", 90000)]
    [InlineData("Blanking", 60000)]
    [InlineData("Measuring", 60000)]
    public void OverlayTimeoutDefaultsWithoutSetting(string kind, int expected)
    {
        // With no setting, SelfCheck waits 90000 ms and the other two wait 60000 ms.
        Assert.Equal(expected, Open(kind).TimeoutInMilliseconds);
    }

    [Fact]
    public void ClosingReportsTheButtonAndHidesTheOverlay()
    {
        var vm = Open("Blanking");
        var closed = Closed(vm);
        // The argument is the button string. "false" becomes Cancel, and the same string is the
        // payload published on PopupLayerCloseEvent.
        vm.CloseDialogCommand.Execute("false");

        Assert.Equal(new[] { "false" }, _closes);
        Assert.Equal(ButtonResult.Cancel, closed().Result);
        Assert.True(vm.IsClosed);
        Assert.False(vm.IsVisible);
    }

    // One overlay at a time: a new one closes the one shown; ClosePopupLayer closes the current one
    // and the clean-and-blank prompt hands its close to the caller's callback.
    [Fact]
    public void NewOverlayReplacesTheCurrentOneAndClosePopupLayerClosesIt()
    {
        var dialogs = Resolve<IDialogService>();
        // Nothing is shown yet, so opening the first overlay closes nothing.
        dialogs.ShowBlankingDialogAsync();
        Assert.Empty(_closes);

        IDialogResult called = null;
        dialogs.ShowCleanAndBlankDialogAsync(r => called = r);
        // The clean-and-blank prompt replaces the blanking overlay, which closes with the "false"
        // payload.
        Assert.Equal(new[] { "false" }, _closes);

        dialogs.ClosePopupLayer();
        Assert.Equal(new[] { "false", "false" }, _closes);
        // The callback arrives later and gets OK, even though the close payload was "false".
        WaitUntil(() => called != null);
        Assert.Equal(ButtonResult.OK, called.Result);
    }

    // "Don't show again" on the clean-and-sample prompt: the next prompt does not replace the overlay shown.
    [Fact]
    public void SkippedCleanAndSamplePromptIsNotShownAgain()
    {
        GlobalSettings.ShowCleanAndSampleNotification = true;
        // IsSkipped is the "don't show again" tick. Closing with "true" clears the global
        // notification flag.
        var prompt = new CleanAndSampleDialogViewModel("S1") { IsSkipped = true };
        _opened.Add(prompt);
        Assert.Equal(string.Format(Strings.CleanAndSampleMsgStr, "S1"), prompt.Message);
        prompt.CloseDialogCommand.Execute("true");
        Assert.False(GlobalSettings.ShowCleanAndSampleNotification);

        var dialogs = Resolve<IDialogService>();
        dialogs.ShowBlankingDialogAsync();
        dialogs.ShowCleanAndSampleDialogAsync("S2");

        // No "false" close was published, so the blanking overlay stayed up.
        Assert.DoesNotContain("false", _closes);
        // The global flag is restored so later tests see the prompt enabled again.
        GlobalSettings.ShowCleanAndSampleNotification = true;
    }

    public override void Dispose()
    {
        // The overlays share one elapsed-time counter: stop every timer this test started.
        _opened.ForEach(vm => vm.Close());
        // This also closes whatever overlay the dialog service still shows.
        Resolve<IDialogService>().ClosePopupLayer();
        base.Dispose();
    }
}
