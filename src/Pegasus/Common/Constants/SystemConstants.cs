using System;
using System.IO;

namespace Pegasus.Common.Constants
{
    public static class SystemConstants
    {
        /// <summary>
        /// The folder shared by all users for the application's files (logs, settings); it exists.
        /// </summary>
        public static string CommonAppFolder { get; } = CreateCommonAppFolder();

        private static string CreateCommonAppFolder()
        {
            try
            {
                var commonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                if (commonData.Length > 0)
                {
                    return Directory.CreateDirectory(Path.Combine(commonData, "Pegasus")).FullName;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Not writable for this user: fall back to the temp folder.
            }

            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Pegasus")).FullName;
        }
    }
}
