using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Pegasus.Client.Core.Infrastructure;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Xunit;

// Each test starts its own host (container, aggregator, stand-in servers, service locator), as
// the application does at start-up; view models are built by its container where it can.
public abstract class DialogTestBase : IDisposable
{
    protected readonly Engines.Host Host = new Engines.Host();
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "dlgtests-" + Guid.NewGuid().ToString("N"));

    protected DialogTestBase()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        GlobalSettings.HasNoSecurity = GlobalSettings.UseCuvette = false;
        GlobalSettings.AutoExportFolder = Path.Combine(Folder, "auto");
    }

    protected T Resolve<T>() => Host.Container.Resolve<T>();

    // Waits for a reply from a stand-in server (they answer on another thread).
    protected static void WaitUntil(Func<bool> condition, int ms = 5000)
    {
        var until = DateTime.Now.AddMilliseconds(ms);
        while (!condition() && DateTime.Now < until)
        {
            Thread.Sleep(20);
        }

        Assert.True(condition(), "timed out");
    }

    // The result a dialog hands back through RequestClose, as the dialog service would pass it on.
    protected static Func<IDialogResult> Closed(IDialogAware vm)
    {
        IDialogResult result = null;
        vm.RequestClose += r => result = r;
        return () => result;
    }

    public virtual void Dispose()
    {
        try
        {
            Directory.Delete(Folder, true);
        }
        catch (IOException)
        {
            // A background export may still be writing there; it is a temp folder.
        }
    }
}
