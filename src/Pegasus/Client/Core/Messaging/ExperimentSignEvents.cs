/*
 * Settable payloads for the signature engine's answers, each pairing a success flag with the
 * signing reason.
 */
namespace Pegasus.Client.Core.Messaging
{
    // The signature engine's answers to a signing request: Reason is the signing reason.

    public interface IExperimentExportEvent
    {
        bool IsSucceeded { get; }

        string Reason { get; }
    }

    /// <summary>
    /// SignExperiment is answered by this and by ExperimentSignedEvent, which has the same shape;
    /// only the type tells them apart.
    /// </summary>
    public class ExperimentExportEvent : IExperimentExportEvent
    {
        public bool IsSucceeded { get; set; }

        public string Reason { get; set; }
    }

    public interface IExperimentSignedEvent
    {
        bool IsSucceeded { get; }

        string Reason { get; }
    }

    public class ExperimentSignedEvent : IExperimentSignedEvent
    {
        public bool IsSucceeded { get; set; }

        public string Reason { get; set; }
    }

    public interface IExperimentsSignedEvent
    {
        bool IsSucceeded { get; }

        string Reason { get; }
    }
}
