namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// Published once for each file an export writes.
    /// </summary>
    public interface IFileExportedEvent
    {
    }

    public class FileExportedEvent : IFileExportedEvent
    {
    }
}
