/*
 * Event payload carrying a single healthy-or-not flag for the system.
 */
namespace Pegasus.Client.Core.Messaging
{
    public interface ISystemHealthyStateChanged
    {
        bool IsHealthy { get; }
    }

    public class SystemHealthyStateChanged : ISystemHealthyStateChanged
    {
        public bool IsHealthy { get; set; }
    }
}
