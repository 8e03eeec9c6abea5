/*
 * Each test sets host policies or signatures first, then resolves the view model and opens it with
 * DialogParameters. The assertions read the offered reasons, the permission flags, the cancel
 * result and the listed signatures.
 */
using System.Linq;
using System;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Client.Core.Resources.Localization;
using Prism.Services.Dialogs;
using Xunit;

// The sign dialog's reasons and policies, and the signature overview. (The password itself comes
// in as a WPF PasswordBox, so the password check cannot run here.)
public class SigningTests : DialogTestBase
{
    /// <summary>
    /// With no reason given, the three default reasons are offered. A given reason becomes the only
    /// choice.
    /// </summary>
    [Theory]
    [InlineData(null, new[] { "Reviewed", "Approved", "Export" })]
    [InlineData("Export", new[] { "Export" })]
    public void SignDialogOffersReasonsAndPreselectsTheFirst(string reason, string[] offered)
    {
        var vm = Resolve<SignDialogViewModel>();
        vm.OnDialogOpened(new DialogParameters { { "Reason", reason } });

        Assert.Equal(offered, vm.ReasonsCollection);
        Assert.Equal(offered[0], vm.ReasonString);
        // Username is the name of the user running the process.
        Assert.Equal(Environment.UserName, vm.Username);
    }

    [Theory]
    [InlineData("options PreventSignCancellation", false, true)]
    [InlineData("options PreventSignReasonEntry", true, false)]
    public void PoliciesForbidCancelOrOwnReason(string policy, bool allowCancel, bool allowOwnReason)
    {
        // The policy is set before the dialog is resolved and opened.
        Host.Security.Policies[policy] = true;
        var vm = Resolve<SignDialogViewModel>();
        vm.OnDialogOpened(new DialogParameters());

        // Each policy clears exactly one of the two permissions.
        Assert.Equal((allowCancel, allowOwnReason), (vm.AllowCancelSignature, vm.AllowCustomSignatureReason));
    }

    [Fact]
    public void CancelledSigningReturnsCancelUnverified()
    {
        var vm = Resolve<SignDialogViewModel>();
        var closed = Closed(vm);
        vm.OnDialogOpened(new DialogParameters { { "Reason", "Export" } });
        // Cancelling returns VerifyResult false and passes the reason back unchanged.
        vm.SignCancelClickCommand.Execute(null);

        Assert.Equal(ButtonResult.Cancel, closed().Result);
        Assert.False(closed().Parameters.GetValue<bool>("VerifyResult"));
        Assert.Equal("Export", closed().Parameters.GetValue<string>("ReasonString"));
    }

    [Fact]
    public void OverviewListsTheExperimentsSignatures()
    {
        var id = Guid.NewGuid();
        // Two signatures are recorded in this order, and the overview lists them in the same
        // order.
        Host.SignatureEngine.SignExperiment(id, "ana", "Reviewed");
        Host.SignatureEngine.SignExperiment(id, "ben", "Approved");
        var vm = Resolve<SignatureOverviewDialogViewModel>();
        vm.OnDialogOpened(new DialogParameters
        {
            { "Title", "Signatures" }, { "Name", "Run 7" }, { "Signed", true }, { "Signatures", Host.SignatureEngine.GetSignatures(id) }
        });

        // Signed true gives the VerifySuccessful message.
        Assert.Equal(("Signatures", "Run 7", Strings.VerifySuccessful), (vm.Title, vm.Name, vm.Message));
        Assert.Equal(new[] { "ana Reviewed", "ben Approved" }, vm.Signatures.Select(s => s.Signer + " " + s.Reason));
    }

    [Fact]
    public void OverviewOfAnUnsignedExperimentIsEmpty()
    {
        var vm = Resolve<SignatureOverviewDialogViewModel>();
        // Without Signed or Signatures, the message is NotSigned and Signatures is an empty list
        // rather than null.
        vm.OnDialogOpened(new DialogParameters { { "Name", "Run 7" } });

        Assert.Equal(Strings.NotSigned, vm.Message);
        Assert.Empty(vm.Signatures);
    }
}
