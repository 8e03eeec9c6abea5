namespace Pegasus.Client.Core.Infrastructure.Services
{
    public interface IFolderBrowserDialogService
    {
        /// <summary>
        /// Lets the user pick a folder; null when the user cancels.
        /// </summary>
        string OpenFolderBrowserDialog();
    }
}
