using Prism.Events;

namespace Pegasus.Client.Core.Infrastructure.Events
{
    /// <summary>
    /// Published by the shell when it shows an application view.
    /// </summary>
    public class ApplicationChangeEvent : PubSubEvent<ApplicationViewName>
    {
    }

    public enum ApplicationViewName
    {
        Home
    }
}
