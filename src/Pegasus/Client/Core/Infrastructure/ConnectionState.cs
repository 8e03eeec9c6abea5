namespace Pegasus.Client.Core.Infrastructure
{
    /// <summary>
    /// Which parts of the system are reachable. Current is replaced whenever the state changes.
    /// </summary>
    public class ConnectionState
    {
        public static ConnectionState Current { get; set; } = new ConnectionState();

        public bool IsInstrumentConnected { get; set; }

        public bool IsMeasureServerConnected { get; set; }
    }
}
