using System.Linq;

namespace Pegasus.Common.Utilities
{
    public static class FilePathSanitizer
    {
        // The characters Windows does not allow in a file name, whatever the platform running.
        private static readonly char[] IllegalChars = "\"<>|:*?\\/".Concat(Enumerable.Range(0, 32).Select(c => (char)c)).ToArray();

        public static string RemoveIllegalCharFromFileName(string fileName)
        {
            return new string(fileName.Where(c => !IllegalChars.Contains(c)).ToArray());
        }
    }
}
