using Prism.Events;

namespace Pegasus.Client.Core.Infrastructure.Events
{
    /// <summary>
    /// The payload is the name of the dialog to close.
    /// </summary>
    public class DialogCloseEvent : PubSubEvent<string>
    {
    }
}
