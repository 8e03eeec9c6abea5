// Stand-in for the maker's Client.Utilities library: the Windows password check, here against passwords the host sets.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Client.Utilities
{
    public static class NetworkUtilities
    {
        private static readonly Dictionary<string, string> Passwords =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Sets the one password the check accepts for this user (in place of the Windows sign-in).
        /// </summary>
        public static void SetPassword(string username, string password)
        {
            lock (Passwords)
            {
                Passwords[username] = password;
            }
        }

        public static bool VerifyPassword(string username, SecureString password)
        {
            string expected;
            lock (Passwords)
            {
                if (username == null || password == null || !Passwords.TryGetValue(username, out expected))
                {
                    return false;
                }
            }

            IntPtr bstr = Marshal.SecureStringToBSTR(password);
            try
            {
                return Marshal.PtrToStringBSTR(bstr) == expected;
            }
            finally
            {
                Marshal.ZeroFreeBSTR(bstr);
            }
        }
    }
}
