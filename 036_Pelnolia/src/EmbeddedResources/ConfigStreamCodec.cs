/*
 * Turns a packed stream into plain bytes. It skips three header bytes, then reads one flag byte
 * and inverts it. Depending on those flags, it DES-decrypts the rest of the stream into a shared
 * buffer, inflates the data into a second shared buffer, or does both. Both buffers are static and
 * reused, so decoding normally runs under one lock. A lock-free path is used when taking that lock
 * throws HostProtectionException. When the stream's key field is all zeros, the key comes from the
 * executing assembly's public key token.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;

namespace EmbeddedResources
{
    /// <summary>
    /// Decodes packed data: a header whose flag byte tells whether the payload
    /// is DES encrypted and whether it is deflate compressed.
    /// </summary>
    internal class ConfigStreamCodec
    {
        private const long DefaultAlgorithm = 97L;
        /// <summary>
        /// Masks are tested against the inverted flag byte. For example, a stored 0xF5 becomes
        /// 0xFF0A, which has both bits set, so the data is decrypted and then inflated. At end of
        /// stream, ReadByte's -1 inverts to zero and no flag is set.
        /// </summary>
        private const int EncryptedFlag = 2;
        private const int CompressedFlag = 8;
        private const int CopyBufferSize = 1000;
        private const string PublicKeyTokenMarker = "PublicKeyToken=";

        private static readonly object SyncRoot;
        /// <summary>
        /// Written by every encrypted decode, and InflateBuffer by every compressed one;
        /// DecodeSynchronized serializes access through SyncRoot.
        /// </summary>
        private static readonly MemoryStream DecryptBuffer;
        private static readonly MemoryStream InflateBuffer;

        static ConfigStreamCodec()
        {
            DecryptBuffer = new MemoryStream(0);
            InflateBuffer = new MemoryStream(0);
            SyncRoot = new object();
        }

        /// <summary>
        /// Reads the public key token of the given assembly as bytes.
        /// </summary>
        /// <param name="assembly">The assembly whose token is read.</param>
        /// <returns>
        /// The token bytes, or null when the assembly has no token.
        /// </returns>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                var fullName = assembly.FullName;
                // Looks for the marker as written first, then in lower case.
                var index = fullName.IndexOf(PublicKeyTokenMarker);
                if (index < 0)
                {
                    index = fullName.IndexOf(PublicKeyTokenMarker.ToLowerInvariant());
                }

                if (index < 0)
                {
                    return null;
                }

                index += PublicKeyTokenMarker.Length;
                // A value starting with n, as in a null token, means the assembly has no token.
                if (fullName[index] == 'n' || fullName[index] == 'N')
                {
                    return null;
                }

                // Parses the 16 hex digits into a long and reverses its bytes, so on a
                // little-endian machine the array follows digit order. For example,
                // 0011223344556677 gives 00, 11, and so on up to 77.
                var token = long.Parse(fullName.Substring(index, 16), NumberStyles.HexNumber);
                var tokenBytes = BitConverter.GetBytes(token);
                Array.Reverse(tokenBytes);
                return tokenBytes;
            }
            catch (Exception)
            {
            }

            // Reached when parsing or indexing throws, which also yields null.
            return null;
        }

        /// <summary>
        /// Decodes the stream while holding the shared lock.
        /// </summary>
        internal static byte[] DecodeSynchronized(Stream stream)
        {
            // The lock covers the whole decode because both static buffers are shared between
            // calls.
            lock (SyncRoot)
            {
                return DecodeStream(DefaultAlgorithm, stream);
            }
        }

        /// <summary>
        /// Decodes the stream with the lock, or without it when the host forbids locking.
        /// </summary>
        internal static byte[] DecodeWithFallback(long algorithm, Stream stream)
        {
            try
            {
                return DecodeSynchronized(stream);
            }
            catch (HostProtectionException)
            {
                return DecodeStream(DefaultAlgorithm, stream);
            }
        }

        /// <summary>
        /// Decodes the stream according to the flags in its header.
        /// </summary>
        internal static byte[] DecodeStream(long algorithm, Stream stream)
        {
            Stream current = stream;
            MemoryStream result = null;

            // The counter runs from 1 to 3, so exactly three header bytes are skipped and the
            // fourth byte read is the flag byte.
            for (var headerByte = 1; headerByte < 4; headerByte++)
            {
                stream.ReadByte();
            }

            var flags = (ushort)stream.ReadByte();
            flags = (ushort)~flags;

            if ((flags & EncryptedFlag) != 0)
            {
                var cryptoProvider = new DESCryptoServiceProvider();
                var iv = new byte[8];
                // When encrypted, the flag byte is followed by an 8-byte IV, an 8-byte key, then
                // ciphertext up to the end of the stream.
                stream.Read(iv, 0, 8);
                cryptoProvider.IV = iv;

                var key = new byte[8];
                stream.Read(key, 0, 8);
                var isEmptyKey = true;
                foreach (var keyByte in key)
                {
                    if (keyByte != 0)
                    {
                        isEmptyKey = false;
                        break;
                    }
                }

                if (isEmptyKey)
                {
                    // An all-zero key field makes the executing assembly's token the key.
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }

                cryptoProvider.Key = key;
                DecryptBuffer.Position = 0L;

                var decryptor = cryptoProvider.CreateDecryptor();
                var inputBlockSize = decryptor.InputBlockSize;
                var outputBlock = new byte[decryptor.OutputBlockSize];
                var inputBlock = new byte[decryptor.InputBlockSize];
                var position = (int)stream.Position;

                // Transforms whole blocks while more than one block remains, leaving the tail for
                // TransformFinalBlock. With 8-byte blocks and 20 bytes left, two blocks go through
                // the loop and 4 bytes reach the final call.
                while (position + inputBlockSize < stream.Length)
                {
                    stream.Read(inputBlock, 0, inputBlockSize);
                    var written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                    DecryptBuffer.Write(outputBlock, 0, written);
                    position += inputBlockSize;
                }

                var remaining = (int)(stream.Length - position);
                stream.Read(inputBlock, 0, remaining);
                var finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, remaining);
                DecryptBuffer.Write(finalBlock, 0, finalBlock.Length);

                current = DecryptBuffer;
                current.Position = 0L;
                result = DecryptBuffer;
            }

            if ((flags & CompressedFlag) != 0)
            {
                InflateBuffer.Position = 0L;
                // Inflates from the decrypted buffer when the encrypted flag was set, otherwise
                // directly from the input stream at its current position.
                var inflater = new DeflateStream(current, CompressionMode.Decompress);
                var copyBuffer = new byte[CopyBufferSize];
                int read;
                do
                {
                    // Copying stops at the first read that returns fewer than 1000 bytes.
                    read = inflater.Read(copyBuffer, 0, CopyBufferSize);
                    if (read > 0)
                    {
                        InflateBuffer.Write(copyBuffer, 0, read);
                    }
                }
                while (read >= CopyBufferSize);

                result = InflateBuffer;
            }

            // If either flag was set, the result is the last buffer that was written.
            if (result != null)
            {
                return result.ToArray();
            }

            // With neither flag set, the remainder of the input after the flag byte is returned
            // unchanged.
            var plain = new byte[stream.Length - stream.Position];
            stream.Read(plain, 0, plain.Length);
            return plain;
        }
    }
}
