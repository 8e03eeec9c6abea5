using System;
using System.IO;
using System.Linq;
using NanoDropQC.Common.Contracts.InstrumentEngine;
using Pegasus.Common.Constants;

namespace Pegasus.Client.Core.Infrastructure
{
    /// <summary>
    /// The instrument's configuration. Firmware, serial number and the cuvette option come from the
    /// instrument; the cuvette settings are the user's and persist in a settings file.
    /// </summary>
    public static class ConfigurationData
    {
        public static string SettingsFile { get; } = Path.Combine(SystemConstants.CommonAppFolder, "ConfigurationData.txt");

        public static string FirmwareVersion { get; set; } = string.Empty;

        public static string SerialNumber { get; set; } = string.Empty;

        public static bool CuvetteOption { get; set; }

        public static bool UseCuvette { get; set; }

        public static bool HeatTo37 { get; set; }

        public static StirSpeedEnum StirSpeed { get; set; } = StirSpeedEnum.Off;

        // The cuvette dialog offers 1, 2, 5 and 10 mm; 10 mm is the standard cuvette.
        public static PathlengthEnum PathlengthChoice { get; set; } = PathlengthEnum.Ten;

        static ConfigurationData()
        {
            if (!File.Exists(SettingsFile))
            {
                return;
            }

            var values = File.ReadAllLines(SettingsFile)
                .Select(l => l.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => p[1]);
            UseCuvette = values.TryGetValue(nameof(UseCuvette), out var useCuvette) && bool.Parse(useCuvette);
            HeatTo37 = values.TryGetValue(nameof(HeatTo37), out var heatTo37) && bool.Parse(heatTo37);
            if (values.TryGetValue(nameof(StirSpeed), out var stirSpeed))
            {
                StirSpeed = (StirSpeedEnum)Enum.Parse(typeof(StirSpeedEnum), stirSpeed);
            }
            if (values.TryGetValue(nameof(PathlengthChoice), out var pathlength))
            {
                PathlengthChoice = (PathlengthEnum)Enum.Parse(typeof(PathlengthEnum), pathlength);
            }
        }

        /// <summary>
        /// Stores the cuvette settings so the next start reads them back.
        /// </summary>
        public static void SaveToDatabase()
        {
            File.WriteAllLines(SettingsFile, new[]
            {
                nameof(UseCuvette) + "=" + UseCuvette,
                nameof(HeatTo37) + "=" + HeatTo37,
                nameof(StirSpeed) + "=" + StirSpeed,
                nameof(PathlengthChoice) + "=" + PathlengthChoice
            });
        }
    }
}
