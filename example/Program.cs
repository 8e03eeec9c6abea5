// Ends an experiment through the library's end-of-experiment dialog model (rename, tag, save,
// auto-export), signs it and lists its signatures through the signature overview model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DataVectorInterfaces;
using Engines;
using NServiceKit.Text;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;

internal static class Program
{
    private static void Main()
    {
        var host = new Host();
        // The listing further down looks in this folder for files whose names start with the new
        // experiment name, so it has to be the folder the export writes to.
        GlobalSettings.AutoExportFolder = Path.Combine(Path.GetTempPath(), "CommonUI-Example");
        // "UVVis" is the same string as the AppType of both stored measurements and as the key
        // under which the module registers UvVisReportTemplateViewModel.
        GlobalSettings.CurrentApplicationMajorType = GlobalSettings.CurrentApplicationType = "UVVis";

        var id = Guid.NewGuid();
        var start = DateTime.Now;
        // The blank is stored at the start time with absorbance 0 and the sample one minute later
        // with 0.8. The dialog parameters below repeat these two times and the count of 2.
        host.DataEngine.AddMeasurements(id, new[] { Measurement("Blank", "Blank", start, 0), Measurement("Sample 1", "Sample", start.AddMinutes(1), 0.8) });

        // Wait returns after two IFileExportedEvent publications, because each publication signals
        // once, or after its timeout.
        var exported = new CountdownEvent(2);
        host.Events.GetEvent<PubSubEvent<IFileExportedEvent>>().Subscribe(e => exported.Signal());
        var dialog = host.Container.Resolve<EndExperimentWithSignViewModel>();
        IDialogResult result = null;
        var closed = new ManualResetEventSlim();
        // The close handler keeps the dialog result and releases the main thread, which waits on
        // this event after saving.
        dialog.RequestClose += r => { result = r; closed.Set(); };
        dialog.OnDialogOpened(new DialogParameters
        {
            { "ExperimentId", id }, { "FirstMeasurementTime", start }, { "LastMeasurementTime", start.AddMinutes(1) },
            { "MeasurementCount", 2 }, { "ExperimentName", "UV-Vis" }, { "MeasurementTOs", host.DataEngine.GetMeasurements(id) }
        });
        // The name and tag are set before SaveCommand runs. The printout then reads the name back
        // from the close parameters and the tags from the data engine.
        dialog.Experiment.Name = "Buffer check";
        dialog.NewTag = "example";
        dialog.AddTagCommand.Execute();
        dialog.SaveCommand.Execute();
        // Each wait gives up after 5000 ms without throwing. If the dialog never closed, result
        // stays null, which the ?. in the printout allows for.
        closed.Wait(5000);
        exported.Wait(5000);
        Console.WriteLine($"Dialog closed: {result?.Result} \"{result?.Parameters.GetValue<string>("ExperimentName")}\", " +
                          $"stored tags: {string.Join(", ", host.DataEngine.Experiments[id].Tags)}");
        foreach (var file in Directory.GetFiles(GlobalSettings.AutoExportFolder, "Buffer check*"))
        {
            Console.WriteLine($"Exported: {file} ({new FileInfo(file).Length} bytes)");
        }

        // The dialog's sign button takes a WPF PasswordBox, so the program makes the call that
        // button makes after the password check.
        var signed = new ManualResetEventSlim();
        // The subscription is made before SignExperiment is called, so a publication made during
        // the call is not missed. The verify step below follows the same order.
        host.Events.GetEvent<PubSubEvent<IExperimentSignedEvent>>().Subscribe(e => signed.Set());
        host.SignatureEngine.SignExperiment(id, dialog.Username, dialog.ReasonString);
        signed.Wait(5000);

        var verified = new ManualResetEventSlim();
        ElectronicSignature signature = null;
        host.Events.GetEvent<PubSubEvent<IExperimentVerifiedEvent>>().Subscribe(e => { signature = e.ElectronicSignature; verified.Set(); });
        host.SignatureEngine.VerifyExperiment(id);
        verified.Wait(5000);
        var overview = new SignatureOverviewDialogViewModel();
        // "Signed" is derived here: with one signature Count > 0 gives true, and with none it
        // gives false.
        overview.OnDialogOpened(new DialogParameters
        {
            { "Title", "Signatures" }, { "Name", dialog.Experiment.Name }, { "Signed", signature.Signatures.Count > 0 }, { "Signatures", signature.Signatures }
        });
        Console.WriteLine($"{overview.Name}: {overview.Message}");
        foreach (var entry in overview.Signatures)
        {
            Console.WriteLine($"Signed by {entry.Signer} at {entry.SignAt:g}, reason \"{entry.Reason}\", valid {entry.IsValid}");
        }

        Console.WriteLine($"Audit trail: {host.Security.AuditTrail.Count} record(s), first: {host.Security.AuditTrail[0].Reason}");
    }

    /// <summary>
    /// Builds a measurement whose blob has the WorkflowArgs, QuantResults and Spectrum keys that
    /// MeasurementBlob reads. Ticks round-trip through new DateTime(measurement.DateTime), and a
    /// type of "Sample" is the only one that extraction marks IsSample.
    /// </summary>
    private static MeasurementTO Measurement(string name, string type, DateTime time, double absorbance)
    {
        var wavelengths = new double[] { 230, 260, 280, 320 };
        // The curve is absorbance·260/w, so 0.8 gives about 0.904, 0.8, 0.743 and 0.65 at 230,
        // 260, 280 and 320 nm. The blank's 0 gives all zeros.
        var spectrum = new DataVector(name, AxisTypes.Wavelength, wavelengths, AxisTypes.Absorbance, Array.ConvertAll(wavelengths, w => absorbance * 260 / w));
        var blob = new Dictionary<string, string>
        {
            ["WorkflowArgs"] = TypeSerializer.SerializeToString(new Dictionary<string, string> { ["Pathlength"] = "10" }),
            ["QuantResults"] = TypeSerializer.SerializeToString(new Dictionary<string, string> { ["A260"] = absorbance.ToString("F3") }),
            ["Spectrum"] = TypeSerializer.SerializeToString(spectrum)
        };
        return new MeasurementTO
        {
            Id = Guid.NewGuid(), SampleName = name, MeasurementType = type, AppType = "UVVis", AppTypeSearchable = "UVVis",
            DateTime = time.Ticks, Blob = Encoding.UTF8.GetBytes(TypeSerializer.SerializeToString(blob))
        };
    }
}
