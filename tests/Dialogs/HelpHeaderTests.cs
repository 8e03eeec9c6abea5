/*
 * Tests for the help topic dialog, the page header's status icon and a troubleshooting step. The
 * help view model gets a recording dialog service, so opening a topic only stores the dialog name
 * and its parameters. The header tests set the static ConnectionState.Current and
 * TroubleShootHelper.ServicesStatus, which other code also reads, and reset them at the end of
 * each test.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Pegasus.Client.Core.CommonUI;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Client.Core.CommonUI.Header;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources;
using Pegasus.Client.Core.ViewObjects;
using Prism.Events;
using Prism.Services.Dialogs;
using Xunit;

// Help topics, the page header's status icon and the troubleshooting step indicator.
public class HelpHeaderTests : DialogTestBase
{
    // Records what the help dialog asks the dialog service to open (the web view needs WPF).
    private class OpenedDialogs : IDialogService
    {
        public readonly List<(string Name, IDialogParameters Parameters)> Shown = new List<(string, IDialogParameters)>();

        /// <summary>
        /// The callback is never invoked, so the help view model never receives a dialog result.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) => Shown.Add((name, parameters));
    }

    [Fact]
    public void HelpTopicOpensAsANetworkFileUrl()
    {
        var dialogs = new OpenedDialogs();
        var vm = new WibHelpSelectionDialogViewModel(dialogs);
        vm.ShowWibHelpCommand.Execute(@"C:\Help\UV-Vis\Topic 1.htm");

        // Assert.Single fails unless exactly one dialog was requested, and it returns that one
        // request.
        var (name, parameters) = Assert.Single(dialogs.Shown);
        Assert.Equal("WibHelpWebDialog", name);
        // The drive "C:" becomes the share segment "C$" under the loopback host, backslashes
        // become slashes, and the space is kept unescaped.
        Assert.Equal("file://127.0.0.1/C$/Help/UV-Vis/Topic 1.htm", parameters.GetValue<string>("HelpUrl"));
        Assert.Equal(("Help", "Alert"), (parameters.GetValue<string>("Title"), parameters.GetValue<string>("From")));
    }

    [Fact]
    public void UnusableHelpPathOpensNothing()
    {
        var dialogs = new OpenedDialogs();
        // A bare "C" has no colon or folder part, and the expected outcome is that no dialog is
        // requested.
        new WibHelpSelectionDialogViewModel(dialogs).ShowWibHelpCommand.Execute("C");
        Assert.Empty(dialogs.Shown);
    }

    // A topic title that is a resource key is shown translated; any other stays as given.
    [Fact]
    public void HelpTitlesAreLocalized()
    {
        var vm = new WibHelpSelectionDialogViewModel(new OpenedDialogs());
        vm.OnDialogOpened(new DialogParameters
        {
            { "WibHelpLevels", new List<WibHelpLevel> { new WibHelpLevel { HelpTitle = "strSample" }, new WibHelpLevel { HelpTitle = "Cleaning" } } }
        });

        // "strSample" is a resource key and resolves to "Sample", while "Cleaning" is not a key
        // and comes back unchanged, in the same order.
        Assert.Equal(new[] { "Sample", "Cleaning" }, vm.WibHelpLevels.Select(l => l.HelpTitle));
    }

    // The host has no region manager or file dialogs here; the icon does not use them.
    private HeaderViewModel Header() => new HeaderViewModel(null, Host.Security, Host.Events, null, null, Host.Instrument);

    // Connected only when the instrument, the measure server and every monitored service are up.
    [Theory]
    [InlineData(true, true, true, true)]
    [InlineData(false, true, true, false)]
    [InlineData(true, false, true, false)]
    [InlineData(true, true, false, false)]
    public void HeaderIconShowsTheSystemState(bool instrument, bool server, bool services, bool connected)
    {
        // With the header as the first row, only the all-true case expects the connected icon. A
        // single false among instrument, server and services switches it to disconnected.
        ConnectionState.Current = new ConnectionState { IsInstrumentConnected = instrument, IsMeasureServerConnected = server };
        TroubleShootHelper.ServicesStatus["DataEngine"] = services;
        var vm = Header();

        // The icon is compared as the URI that the resources give for each key, not as the key
        // itself.
        Assert.Equal(ApplicationResources.GetImageUriByKey(connected ? "ConnectedSource" : "DisconnectedSource"), vm.InstrumentStatusImageSource);
        ConnectionState.Current = new ConnectionState();
        TroubleShootHelper.ServicesStatus.Clear();
    }

    [Theory]
    [InlineData(true, true, "ConnectedSource")]
    [InlineData(false, true, "DisconnectedSource")]
    [InlineData(true, false, "DisconnectedSource")]
    public void HeaderIconFollowsHealthEvents(bool healthy, bool services, string icon)
    {
        // The header is built before the event is published, so it is already listening when the
        // event arrives.
        var vm = Header();
        TroubleShootHelper.ServicesStatus["DataEngine"] = services;
        // The third case shows that a healthy event still gives the disconnected icon while a
        // monitored service is down.
        Host.Events.GetEvent<PubSubEvent<ISystemHealthyStateChanged>>().Publish(new SystemHealthyStateChanged { IsHealthy = healthy });

        Assert.Equal(ApplicationResources.GetImageUriByKey(icon), vm.InstrumentStatusImageSource);
        TroubleShootHelper.ServicesStatus.Clear();
    }

    // A troubleshooting step shows one state at a time: waiting (0), error (1) or success (2).
    [Theory]
    [InlineData(0, 1)]
    [InlineData(1, 2)]
    [InlineData(2, 0)]
    public void TroubleshootStepShowsOneStateAtATime(int before, int after)
    {
        var step = new TroubleShootItemViewModel(null, Host.Events);
        // The array index is the state number, so show[1] sets the error icon.
        var show = new Action[] { () => step.WaitingIconVisibility = true, () => step.ErrorIconVisibility = true, () => step.SucceedIconVisibility = true };
        show[before]();
        // For example, with before=2 and after=0, the success icon must be cleared and only
        // waiting stays true.
        show[after]();

        Assert.Equal((after == 0, after == 1, after == 2), (step.WaitingIconVisibility, step.ErrorIconVisibility, step.SucceedIconVisibility));
        step.ResetStatus();
        Assert.Equal((false, false, false), (step.WaitingIconVisibility, step.ErrorIconVisibility, step.SucceedIconVisibility));
    }
}
