/*
 * Wraps one VPCryptoProvider, exposes its settings and operations, and turns the provider's
 * ArgumentNullException, EncoderFallbackException and FormatException into VPSystemException
 * objects whose MessageDetail is built from localized texts. All state lives in that single
 * provider. The overloads that take a value, type or key write them onto it and then call the
 * parameterless Encrypt or Decrypt, so those settings stay in place for every later call on the
 * same instance. Other exception types from the provider pass through unchanged. GeneratePublicKey
 * and GeneratePrivateKey have no handler at all.
 */
using System;
using System.IO;
using System.Windows;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.VPSystem.VPCryptography
{
    public class VPCryptoWorks
    {
        /// <summary>
        /// Created once by a constructor and never replaced; every property below reads and writes
        /// straight through to it, so a value set by one overload is still seen by later calls.
        /// </summary>
        private readonly VPCryptoProvider _cryptoProvider;
        /// <summary>
        /// Resolved from the shared VPSystemLanguageManager instance on each access, so error texts
        /// use whichever language is active when the failure happens.
        /// </summary>
        private IVPLanguageManager _languageManager { get { return VPSystemLanguageManager.Instance; } }

        public VPCryptoWorks()
        {
            _cryptoProvider = new VPCryptoProvider();
        }

        public VPCryptoWorks(VPCryptoProvider.EVPEncryptionType encryptionType)
        {
            _cryptoProvider = new VPCryptoProvider(encryptionType);
        }

        public VPCryptoWorks(VPCryptoProvider.EVPEncryptionType encryptionType, string decryptedValue)
        {
            _cryptoProvider = new VPCryptoProvider(encryptionType, decryptedValue);
        }

        public VPCryptoProvider.EVPEncryptionType EncryptionType
        {
            get { return _cryptoProvider.EncryptionType; }
            set { _cryptoProvider.EncryptionType = value; }
        }

        public string DecryptedString
        {
            get { return _cryptoProvider.DecryptedString; }
            set { _cryptoProvider.DecryptedString = value; }
        }

        public string EncryptedString
        {
            get { return _cryptoProvider.EncryptedString; }
            set { _cryptoProvider.EncryptedString = value; }
        }

        public string PublicKey
        {
            get { return _cryptoProvider.PublicKey; }
            set { _cryptoProvider.PublicKey = value; }
        }

        /// <summary>
        /// Encrypts whatever DecryptedString, EncryptionType and PublicKey the provider currently
        /// holds. Failures are wrapped with the source label "::Encrypt", and in the
        /// encoder-fallback case the current DecryptedString is formatted into the second detail
        /// line.
        /// </summary>
        public string Encrypt()
        {
            try
            {
                return _cryptoProvider.Encrypt();
            }
            catch (ArgumentNullException e)
            {
                throw new VPSystemException(this, "::Encrypt", e.Message) { MessageDetail = _languageManager.GetText(5000011) };
            }
            catch (System.Text.EncoderFallbackException e)
            {
                throw new VPSystemException(this, "::Encrypt", e.Message)
                {
                    MessageDetail = string.Format("{0}\n{1}", _languageManager.GetText(5000012), string.Format(_languageManager.GetText(5000013), _cryptoProvider.DecryptedString))
                };
            }
        }

        /// <summary>
        /// Passes sourceStream straight to the provider and reuses the Encrypt error handling,
        /// including the "::Encrypt" label and the DecryptedString in the encoder-fallback detail.
        /// </summary>
        public MemoryStream EncryptDirect(MemoryStream sourceStream)
        {
            try
            {
                return _cryptoProvider.EncryptDirect(sourceStream);
            }
            catch (ArgumentNullException e)
            {
                throw new VPSystemException(this, "::Encrypt", e.Message) { MessageDetail = _languageManager.GetText(5000011) };
            }
            catch (System.Text.EncoderFallbackException e)
            {
                throw new VPSystemException(this, "::Encrypt", e.Message)
                {
                    MessageDetail = string.Format("{0}\n{1}", _languageManager.GetText(5000012), string.Format(_languageManager.GetText(5000013), _cryptoProvider.DecryptedString))
                };
            }
        }

        /// <summary>
        /// Overwrites the provider's DecryptedString and keeps the current EncryptionType and
        /// PublicKey.
        /// </summary>
        public string Encrypt(string decryptedValue)
        {
            _cryptoProvider.DecryptedString = decryptedValue;
            return Encrypt();
        }

        public string Encrypt(string decryptedValue, VPCryptoProvider.EVPEncryptionType encryptionType)
        {
            _cryptoProvider.DecryptedString = decryptedValue;
            _cryptoProvider.EncryptionType = encryptionType;
            return Encrypt();
        }

        /// <summary>
        /// PublicKey goes through the wrapper property, which writes to the provider like the two
        /// lines above; all three values persist after the call.
        /// </summary>
        public string Encrypt(string decryptedValue, VPCryptoProvider.EVPEncryptionType encryptionType, string publicKey)
        {
            _cryptoProvider.DecryptedString = decryptedValue;
            _cryptoProvider.EncryptionType = encryptionType;
            PublicKey = publicKey;
            return Encrypt();
        }

        public string Decrypt()
        {
            // Clears DecryptedString before the provider runs, so the detail texts in both
            // handlers below format the value the provider holds after this clearing.
            _cryptoProvider.DecryptedString = string.Empty;
            try
            {
                return _cryptoProvider.Decrypt();
            }
            catch (ArgumentNullException e)
            {
                throw new VPSystemException(this, "::Decrypt", e.Message) { MessageDetail = string.Format("{0}\n{1}", _languageManager.GetText(5000014), string.Format(_languageManager.GetText(5000015), _cryptoProvider.DecryptedString)) };
            }
            catch (FormatException e)
            {
                var exc = new VPSystemException(this, "::Decrypt", e.Message);
                exc.MessageDetail = string.Format("{0}\n{1}", _languageManager.GetText(5000016), string.Format(_languageManager.GetText(5000017, _cryptoProvider.DecryptedString)));
                throw exc;
            }
        }

        /// <summary>
        /// Same handlers and "::Decrypt" label as Decrypt, but DecryptedString is not cleared
        /// first.
        /// </summary>
        public MemoryStream DecryptDirect(MemoryStream sourceStream)
        {
            try
            {
                return _cryptoProvider.DecryptDirect(sourceStream);
            }
            catch (ArgumentNullException e)
            {
                throw new VPSystemException(this, "::Decrypt", e.Message) { MessageDetail = string.Format("{0}\n{1}", _languageManager.GetText(5000014), string.Format(_languageManager.GetText(5000015), _cryptoProvider.DecryptedString)) };
            }
            catch (FormatException e)
            {
                var exc = new VPSystemException(this, "::Decrypt", e.Message);
                exc.MessageDetail = string.Format("{0}\n{1}", _languageManager.GetText(5000016), string.Format(_languageManager.GetText(5000017, _cryptoProvider.DecryptedString)));
                throw exc;
            }
        }

        /// <summary>
        /// Stores the ciphertext on the provider and reuses the current EncryptionType and
        /// PublicKey.
        /// </summary>
        public string Decrypt(string encryptedValue)
        {
            _cryptoProvider.EncryptedString = encryptedValue;
            return Decrypt();
        }

        public string Decrypt(string encryptedValue, VPCryptoProvider.EVPEncryptionType encryptionType)
        {
            _cryptoProvider.EncryptedString = encryptedValue;
            _cryptoProvider.EncryptionType = encryptionType;
            return Decrypt();
        }

        public string Decrypt(string encryptedValue, VPCryptoProvider.EVPEncryptionType encryptionType, string publicKey)
        {
            _cryptoProvider.EncryptedString = encryptedValue;
            _cryptoProvider.EncryptionType = encryptionType;
            PublicKey = publicKey;
            return Decrypt();
        }

        /// <summary>
        /// Delegates with no exception translation, unlike Encrypt and Decrypt.
        /// </summary>
        public string GeneratePublicKey()
        {
            return _cryptoProvider.GeneratePublicKey();
        }

        public string GeneratePrivateKey()
        {
            return _cryptoProvider.GeneratePrivateKey();
        }
    }
}
