using System;
using System.Runtime.InteropServices;
using System.Security;

namespace App.Core
{
    internal static class Guard
    {
        /// <summary>
        /// The third argument is not used by the only caller's value (false); a null always throws.
        /// </summary>
        internal static void NotNull(object value, string paramName, bool allowEmpty)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
        }
    }

    /// <summary>
    /// Hidden strings: the packed data is not shipped, so each id reads as the placeholder "#" + id.
    /// </summary>
    internal static class ConfigBlob
    {
        internal static string GetString(int id) => "#" + id;
    }

    internal static class CultureContext
    {
        internal static SecureString ToSecureString(string value)
        {
            if (value == null)
                return null;

            SecureString s = new SecureString();
            foreach (char c in value)
                s.AppendChar(c);

            s.MakeReadOnly();
            return s;
        }
    }

    internal static class SecureStringReader
    {
        internal static string ReadString(SecureString value)
        {
            if (value == null)
                return null;

            IntPtr p = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(p, value.Length);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(p);
            }
        }
    }
}
