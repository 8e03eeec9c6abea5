namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// Tells that the instrument's serial number (and firmware) in ConfigurationData were re-read.
    /// </summary>
    public interface ISerialNumberChanged
    {
        bool IsChanged { get; }
    }
}
