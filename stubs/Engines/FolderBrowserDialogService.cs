// Stand-in for the host's folder browser dialog: the pick is the folder its caller set; null is a cancelled pick.
using Pegasus.Client.Core.Infrastructure.Services;

namespace Engines
{
    public class FolderBrowserDialogService : IFolderBrowserDialogService
    {
        public string SelectedFolder { get; set; }

        public string OpenFolderBrowserDialog() => SelectedFolder;
    }
}
