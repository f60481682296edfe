using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Pelnolia.VPSystem.Security
{
    /// <summary>
    /// Symmetric encryption of strings and streams. The key and IV are derived from PublicKey,
    /// so the same PublicKey encrypts and decrypts. Encrypted strings are Base64 text.
    /// </summary>
    public class VPCryptoProvider
    {
        public enum EVPEncryptionType
        {
            Aes
        }

        /// <summary>
        /// The key under which the framework's own configuration files are encrypted.
        /// </summary>
        public const string SystemScrumbleKey = "Pelnolia.VPSystem.Configuration";

        private static readonly byte[] KeySalt = Encoding.ASCII.GetBytes("Pelnolia.VPSystem.Security");
        private static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

        public VPCryptoProvider() : this(EVPEncryptionType.Aes)
        {
        }

        public VPCryptoProvider(EVPEncryptionType encryptionType) : this(encryptionType, string.Empty)
        {
        }

        public VPCryptoProvider(EVPEncryptionType encryptionType, string decryptedValue)
        {
            EncryptionType = encryptionType;
            DecryptedString = decryptedValue;
        }

        public EVPEncryptionType EncryptionType { get; set; }

        public string DecryptedString { get; set; }

        public string EncryptedString { get; set; }

        public string PublicKey { get; set; }

        /// <summary>
        /// Encrypts DecryptedString into EncryptedString and returns it.
        /// </summary>
        /// <exception cref="ArgumentNullException">DecryptedString or PublicKey is null.</exception>
        /// <exception cref="EncoderFallbackException">DecryptedString is no valid UTF-16 text.</exception>
        public string Encrypt()
        {
            if (DecryptedString == null)
                throw new ArgumentNullException(nameof(DecryptedString));

            var encrypted = Transform(StrictUtf8.GetBytes(DecryptedString), true);
            EncryptedString = Convert.ToBase64String(encrypted);
            return EncryptedString;
        }

        /// <summary>
        /// Decrypts EncryptedString into DecryptedString and returns it.
        /// </summary>
        /// <exception cref="ArgumentNullException">EncryptedString or PublicKey is null.</exception>
        /// <exception cref="FormatException">EncryptedString is no Base64 text.</exception>
        public string Decrypt()
        {
            if (EncryptedString == null)
                throw new ArgumentNullException(nameof(EncryptedString));

            var decrypted = Transform(Convert.FromBase64String(EncryptedString), false);
            DecryptedString = StrictUtf8.GetString(decrypted);
            return DecryptedString;
        }

        /// <summary>
        /// Encrypts the whole content of the stream into a new stream, positioned at its start.
        /// </summary>
        public MemoryStream EncryptDirect(MemoryStream sourceStream)
        {
            if (sourceStream == null)
                throw new ArgumentNullException(nameof(sourceStream));

            return new MemoryStream(Transform(sourceStream.ToArray(), true));
        }

        /// <summary>
        /// Decrypts the whole content of the stream into a new stream, positioned at its start.
        /// </summary>
        public MemoryStream DecryptDirect(MemoryStream sourceStream)
        {
            if (sourceStream == null)
                throw new ArgumentNullException(nameof(sourceStream));

            return new MemoryStream(Transform(sourceStream.ToArray(), false));
        }

        public string GeneratePublicKey()
        {
            return GenerateKey(16);
        }

        public string GeneratePrivateKey()
        {
            return GenerateKey(32);
        }

        private static string GenerateKey(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return Convert.ToBase64String(bytes);
        }

        private byte[] Transform(byte[] data, bool encrypt)
        {
            if (PublicKey == null)
                throw new ArgumentNullException(nameof(PublicKey));

            using (var derive = new Rfc2898DeriveBytes(PublicKey, KeySalt, 1000))
            using (var aes = Aes.Create())
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
                using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }
    }
}
