using System.Collections.Generic;

namespace Pegasus.Client.Core.Resources
{
    /// <summary>
    /// Pack URIs of the images shipped in this library (WPF Resource items under Images/), by key.
    /// </summary>
    public static class ApplicationResources
    {
        private const string ImageFolder = "pack://application:,,,/Pegasus.Client.Core.CommonUI;component/Pegasus/Client/Core/Resources/Images/";

        private static readonly Dictionary<string, string> ImageFiles = new Dictionary<string, string>
        {
            { "CleanAndLoadBlankSource", "CleanAndLoadBlank.png" },
            { "CleanAndLoadSampleSource", "CleanAndLoadSample.png" },
            { "InsertCuvetteSource", "InsertCuvette.png" },
            { "RemoveCuvetteSource", "RemoveCuvette.png" },
            { "ConnectedSource", "Connected.png" },
            { "DisconnectedSource", "Disconnected.png" },
            { "HelpImageSource", "Help.png" },
            { "Info2XImageSource", "Info2X.png" },
        };

        /// <summary>
        /// Returns the image's pack URI as a string (bound to Image.Source), or null for an unknown key.
        /// </summary>
        public static string GetImageUriByKey(string key)
        {
            return key != null && ImageFiles.TryGetValue(key, out var file) ? ImageFolder + file : null;
        }
    }
}
