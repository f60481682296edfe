using System;
using Microsoft.Win32;
using Pelnolia.VPSystem.Security;

namespace Pelnolia.Framework.LicenceManagement.Helper
{
    /// <summary>
    /// Reads and writes string values of one registry key, stored encrypted. A value that cannot
    /// be decrypted throws, so a tampered value never reads as valid.
    /// </summary>
    public class VPEncryptedRegistryAccess
    {
        private const string ScrambleKey = "Pelnolia.Framework.LicenceManagement";
        private readonly RegistryKey _key;

        public VPEncryptedRegistryAccess(RegistryKey key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            _key = key;
        }

        /// <summary>
        /// Gets the decrypted value, or null if the value does not exist.
        /// </summary>
        public string GetValue(string name)
        {
            var encrypted = _key.GetValue(name) as string;
            if (encrypted == null)
                return null;

            return new VPCryptoProvider { PublicKey = ScrambleKey, EncryptedString = encrypted }.Decrypt();
        }

        public void SetValue(string name, string value)
        {
            _key.SetValue(name, new VPCryptoProvider { PublicKey = ScrambleKey, DecryptedString = value }.Encrypt());
        }

        public void DeleteValue(string name)
        {
            _key.DeleteValue(name, false);
        }
    }
}
