/*
 * Persists XML nodes as gzip-compressed files and in-memory streams, and wraps the crypto helper
 * for strings and streams. Load and Save pair up through XmlSerializer over a GZipStream.
 * ZipObjectData and UnzipObjectData pair up through the UTF-8 text of the node. The file and zip
 * helpers report failures through VPDebugProvider.Fail and return null or false. The encryption
 * helpers throw instead, wrapping unexpected errors in VPSystemException.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPCryptography;

namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize
{
    public static class VPDataObjectXmlSerializerExtension
    {
        /// <summary>
        /// Set once in the static constructor as "machine/user"; the default-key overloads pass it,
        /// so the key changes when the machine or user name differs.
        /// </summary>
        public static string ScrambleKey { get; private set; }

        static VPDataObjectXmlSerializerExtension()
        {
            ScrambleKey = string.Format("{0}/{1}", Environment.MachineName, Environment.UserName);
        }

        public static T Load<T>(this string path)
            where T : XNode
        {
            try
            {
                // A null path or missing file gives null without a debug failure.
                if ((path == null) || (!File.Exists(path)))
                    return null;

                using (var stream = new FileStream(path, FileMode.Open))
                    using (var dataStream = new GZipStream(stream, CompressionMode.Decompress))
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        // Data that is not gzip or not a serialised T throws here and ends in the
                        // catch, so a corrupt file also gives null.
                        return (T) serializer.Deserialize(dataStream);
                    }
            }
            catch (Exception exception)
            {
                VPDebugProvider.Fail(exception.Message, null);
                return null;
            }
        }

        /// <summary>
        /// Returns false when the object is null, the directory is missing, or writing fails; a
        /// missing file is created first so that File.Open with FileMode.Truncate succeeds.
        /// </summary>
        public static bool Save<T>(this T obj, string path)
            where T : XNode
        {
            try
            {   
                // FileInfo throws for a null or malformed path, and the catch turns that into
                // false.
                var info = new FileInfo(path).Directory;
                if ((info == null) || (obj == null) || (!info.Exists))
                    return false;

                // Dispose releases the handle from File.Create at once, so the File.Open below
                // does not find the file still open.
                if (!File.Exists(path))
                    File.Create(path).Dispose();

                // FileMode.Truncate empties the existing file, so no old trailing bytes remain
                // after the new compressed output.
                using (var stream = File.Open(path, FileMode.Truncate))
                    using (var dataStream = new GZipStream(stream, CompressionMode.Compress))
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        // Leaving the using blocks disposes the GZipStream before the file stream,
                        // which writes the final compressed block.
                        serializer.Serialize(dataStream, obj);
                    }
                return true;
            }
            catch (Exception exception)
            {
                VPDebugProvider.Fail(exception.Message, null);
                return false;
            }
        }

        /// <summary>
        /// Returns null for null input and for node types other than Element or Document, e.g. a
        /// text or comment node.
        /// </summary>
        public static MemoryStream ZipObjectData(this XNode xSource)
        {
            if (xSource == null)
                return null;

            if ((xSource.NodeType != XmlNodeType.Element) && (xSource.NodeType != XmlNodeType.Document))
                return null;

            try
            {
                byte[] bi;
                using (var stream = new MemoryStream())
                {
                    // The GZipStream is disposed before stream.ToArray runs, which flushes the
                    // last compressed block; reading the buffer earlier would give incomplete
                    // data.
                    using (var dataStream = new GZipStream(stream, CompressionMode.Compress))
                        using (var inStream = new MemoryStream(Encoding.UTF8.GetBytes(xSource.ToString())))
                            inStream.CopyTo(dataStream);

                    bi = stream.ToArray();
                }
                // A new stream over the bytes starts at position 0, ready for UnzipObjectData.
                return new MemoryStream(bi);
            }
            catch (Exception exception)
            {
                VPDebugProvider.Fail(exception.Message, null);
            }

            return null;
        }

        /// <summary>
        /// Takes ownership of the stream: the using disposes it, so the caller cannot reuse it
        /// afterwards. Decompression reads from the stream's current position.
        /// </summary>
        public static XElement UnzipObjectData(this MemoryStream stream)
        {
            if (stream == null)
                return null;

            if (stream.Length == 0)
                return null;

            try
            {
                string data;
                using (var inputStream = stream)
                    using (var dataStream = new GZipStream(inputStream, CompressionMode.Decompress))
                        using (var outStream = new MemoryStream())
                        {
                            dataStream.CopyTo(outStream);
                            data = Encoding.UTF8.GetString(outStream.ToArray());
                        }

                // Invalid gzip data or invalid XML ends in the catch and gives null.
                return XElement.Parse(data);
            }
            catch (Exception exception)
            {
                VPDebugProvider.Fail(exception.Message, null);
            }

            return null;
        }

        [Obsolete("Nicht unterstützt...")]
        public static bool Save<T>(this T obj, string path, string zipFileName)
            where T : XNode
        {
            try
            {
                var info = new FileInfo(path).Directory;
                if ((info == null) || (obj == null) || (!info.Exists))
                    return false;

                if (!File.Exists(path))
                    File.Create(path);

                using (var zipStream = File.Open(path, FileMode.Open))
                    using (var objectStream = new FileStream(string.Format(@"{0}\{1}", System.IO.Path.GetDirectoryName(path), zipFileName), FileMode.Open))
                        using (var dataStream = new GZipStream(objectStream, CompressionMode.Compress))
                        {
                            var serializer = new XmlSerializer(typeof(T));
                            serializer.Serialize(dataStream, obj);
                            objectStream.CopyTo(zipStream);
                        }

                return true;
            }
            catch (Exception exception)
            {
                VPDebugProvider.Fail(exception.Message, null);
                return false;
            }
        }

        public static bool IsSourceEncrypted(this string source)
        {
            return IsSourceEncrypted(source, ScrambleKey);
        }

        public static bool IsSourceEncrypted(this string source, string publicKey)
        {
            // Null, empty or whitespace-only input counts as not encrypted.
            if (string.IsNullOrWhiteSpace(source)) return false;

            try
            {
                source = source.Trim();
                // Only checks Base64 shape: after trimming, the length must be a multiple of 4 and
                // the characters letters, digits, + or /, with up to three trailing =. Example:
                // "QUJD" passes, "abc" fails on length, and a plain four-letter word such as
                // "Test" also passes.
                return (source.Length % 4 == 0) && Regex.IsMatch(source, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// Default-key overloads delegate to the keyed versions with ScrambleKey.
        /// </summary>
        public static string Decrypt(this string source)
        {
            return Decrypt(source, ScrambleKey);
        }
        
        public static string Encrypt(this string source)
        {
            return Encrypt(source, ScrambleKey);
        }

        /// <summary>
        /// Null or empty input returns string.Empty without creating VPCryptoWorks.
        /// VPSystemException passes through unchanged; any other exception is wrapped with the
        /// source text as its first argument.
        /// </summary>
        public static string Decrypt(this string source, string publicKey)
        {
            var decrypted = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(source))
                {
                    var tool = new VPCryptoWorks { PublicKey = publicKey };
                    decrypted = tool.Decrypt(source);
                }
            }
            catch (VPSystemException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new VPSystemException(source, "::Decrypt", "@Unknown exception: lookup to inner exception.", exception);
            }

            return decrypted;
        }

        /// <summary>
        /// Same rules as Decrypt: empty input gives string.Empty, and errors other than
        /// VPSystemException are wrapped.
        /// </summary>
        public static string Encrypt(this string source, string publicKey)
        {
            string encrypted = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(source))
                {
                    var tool = new VPCryptoWorks { PublicKey = publicKey };
                    encrypted = tool.Encrypt(source);
                }
            }
            catch (VPSystemException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new VPSystemException(source, "::Encrypt", "@Unknown exception: lookup to inner exception.", exception);
            }

            return encrypted;
        }

        /// <summary>
        /// Stream form of Encrypt: a null source returns null, otherwise
        /// VPCryptoWorks.EncryptDirect gives the result; errors are handled as in the string form.
        /// </summary>
        public static MemoryStream Encrypt(this MemoryStream source, string publicKey)
        {
            try
            {
                if (source != null)
                {
                    var tool = new VPCryptoWorks { PublicKey = publicKey };
                    return tool.EncryptDirect(source);
                }
            }
            catch (VPSystemException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new VPSystemException(source, "::Encrypt", "@Unknown exception: lookup to inner exception.", exception);
            }

            return null;
        }

        /// <summary>
        /// Mirror of the stream Encrypt using DecryptDirect; a null source returns null.
        /// </summary>
        public static MemoryStream Decrypt(this MemoryStream source, string publicKey)
        {
            try
            {
                if (source != null)
                {
                    var tool = new VPCryptoWorks { PublicKey = publicKey };
                    return tool.DecryptDirect(source);
                }
            }
            catch (VPSystemException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new VPSystemException(source, "::Decrypt", "@Unknown exception: lookup to inner exception.", exception);
            }

            return null;
        }
    }
}
