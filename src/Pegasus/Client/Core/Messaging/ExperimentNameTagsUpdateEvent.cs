namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// The data engine's answer to an update of an experiment's name and tags.
    /// </summary>
    public interface IExperimentNameTagsUpdateEvent
    {
        bool IsDone { get; }
    }

    public class ExperimentNameTagsUpdateEvent : IExperimentNameTagsUpdateEvent
    {
        public bool IsDone { get; set; }
    }
}
