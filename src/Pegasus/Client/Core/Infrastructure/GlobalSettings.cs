using System.Collections.Generic;
using System.IO;
using System.Windows;
using NanoDropOne.Clients.Core.Interfaces.Security;
using Pegasus.Common.Constants;

namespace Pegasus.Client.Core.Infrastructure
{
    /// <summary>
    /// Application-wide settings. The host sets them at start-up and as the user switches
    /// applications; the library reads them and writes the few the dialogs change.
    /// </summary>
    public static class GlobalSettings
    {
        public static ISecurityService SecurityService { get; set; }

        public static bool HasNoSecurity { get; set; }

        // Held as object so the settings load where WPF cannot (as under Mono); only this
        // property needs WPF.
        private static object _mainWindow;

        public static Window MainWindow
        {
            get => (Window)_mainWindow;
            set => _mainWindow = value;
        }

        /// <summary>
        /// The view the header's back navigation returns to by default.
        /// </summary>
        public static string DashboardName { get; set; } = "PegasusDashboardView";

        // Export uses the major type as a dictionary key, so these are never null.
        public static string CurrentApplicationMajorType { get; set; } = string.Empty;

        public static string CurrentApplicationType { get; set; } = string.Empty;

        /// <summary>
        /// Timeouts in milliseconds by "Initialization", "&lt;app&gt;.Blank" and "&lt;app&gt;.Measure".
        /// A missing key leaves the overlay's own default.
        /// </summary>
        public static Dictionary<string, int> TimeoutSetting { get; set; } = new Dictionary<string, int>();

        public static bool UseCuvette { get; set; }

        /// <summary>
        /// Cleared when the user skips the clean-and-sample prompt.
        /// </summary>
        public static bool ShowCleanAndSampleNotification { get; set; } = true;

        public static bool IsAutoExport { get; set; }

        public static string AutoExportFolder { get; set; } = Path.Combine(SystemConstants.CommonAppFolder, "AutoExport");

        public static bool ExportExcel { get; set; }

        public static bool ExportTblTsv { get; set; }

        public static bool ExportIndividualTsv { get; set; }

        public static bool ExportTsv { get; set; }

        public static bool ExportResTsv { get; set; }

        public static bool ExportNed { get; set; }

        public static bool ExportDnaRnaDecon { get; set; }

        public static bool ExportSql { get; set; }
    }
}
