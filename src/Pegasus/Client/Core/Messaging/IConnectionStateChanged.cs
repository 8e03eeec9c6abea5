/*
 * Event payload carrying the replacement ConnectionState snapshot.
 */
using Pegasus.Client.Core.Infrastructure;

namespace Pegasus.Client.Core.Messaging
{
    public interface IConnectionStateChanged
    {
        ConnectionState NewState { get; }
    }
}
