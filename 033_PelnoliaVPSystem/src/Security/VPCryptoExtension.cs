using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Pelnolia.VPSystem.Security
{
    /// <summary>
    /// Converts between plain strings and SecureString.
    /// </summary>
    public static class VPCryptoExtension
    {
        public static SecureString ConvertToSecureString(this string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            var secure = new SecureString();
            foreach (var c in value)
                secure.AppendChar(c);
            // Read-only, so the returned SecureString cannot be changed afterwards.
            secure.MakeReadOnly();
            return secure;
        }

        public static string ConvertToUnsecureString(this SecureString value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            // The unmanaged plain-text copy is zeroed and freed in finally, even when building the
            // string throws; the returned string itself is an ordinary managed string.
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
