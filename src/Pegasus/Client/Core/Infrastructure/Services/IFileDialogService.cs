namespace Pegasus.Client.Core.Infrastructure.Services
{
    /// <summary>
    /// The application's file dialogs; the headers only hold it.
    /// </summary>
    public interface IFileDialogService
    {
    }
}
