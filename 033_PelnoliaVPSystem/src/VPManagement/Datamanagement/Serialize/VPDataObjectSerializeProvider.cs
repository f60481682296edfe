/*
 * Converts item data objects to and from four stored forms: plain XML, encrypted XML, zipped XML
 * and encrypted zip. Every write path starts from SerializeToXml, which runs
 * VPDataObjectXmlSerializer through the private Serialize wrapper. Zipping and encryption are then
 * layered on that result by the Encrypt and ZipObjectData extension methods. Reading loads the
 * whole file into memory, removes the layers that match the option, and hands the resulting
 * XElement to Deserialize, which builds the object with VPDataObjectXmlReader. Serialize and
 * Deserialize record caught failures in LastError and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize
{
    public class VPDataObjectSerializeProvider
    {
        #region Properties

        /// <summary>
        /// Cleared at the start of each Serialize or Deserialize call and filled only when that
        /// call catches an exception, so it describes the most recent conversion.
        /// </summary>
        public VPSystemException LastError { get; set; }

        #endregion Properties

        #region Singleton

        /// <summary>
        /// Public mutable field holding a shared instance; the class can still be constructed
        /// directly, and each instance has its own LastError.
        /// </summary>
        public static VPDataObjectSerializeProvider Instance = new VPDataObjectSerializeProvider();

        #endregion Singleton

        #region Methods

        public XDocument SerializeToXml(IVPItemDataObject dataObject)
        {
            if (dataObject == null)
            {
                return null;
            }

            // The serializer is created with an empty path and returns an XContainer, which may be
            // an XElement rather than a document.
            var tmp = Serialize(serializer => serializer.SerializeDataObjectStructureToXml(dataObject));

            // Only an XDocument result is accepted; any other container, or a null result from a
            // caught failure, yields null.
            if (tmp is XDocument)
            {
                return tmp as XDocument;
            }

            return null;
        }

        public MemoryStream SerializeToXmlEncryption(IVPItemDataObject dataObject)
        {
            var tmp = SerializeToXml(dataObject);
            if (tmp == null || tmp.Root == null)
            {
                return null;
            }

            MemoryStream targetMemoryStream;

            // Only the root element's text is encoded as UTF-8, so no XML declaration is part of
            // the encrypted bytes.
            using (var sourceMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(tmp.Root.ToString())))
            {
                // The source stream is disposed when this block ends, so Encrypt has to be done
                // reading it before it returns.
                targetMemoryStream = sourceMemoryStream.Encrypt("ENCRYPTION_KEY_PLACEHOLDER");
            }

            return targetMemoryStream;
        }

        public MemoryStream SerializeToZip(IVPItemDataObject dataObject)
        {
            var xml = SerializeToXml(dataObject);
            return xml != null ? xml.ZipObjectData() : null;
        }

        public MemoryStream SerializeToZipEncryption(IVPItemDataObject dataObject)
        {
            var xml = SerializeToZip(dataObject);

            if (xml == null)
            {
                return null;
            }

            MemoryStream targetMemoryStream;

            // The zip stream is disposed right after encryption, so callers receive only the
            // encrypted stream.
            using (var sourceMemoryStream = xml)
            {
                targetMemoryStream = sourceMemoryStream.Encrypt("ENCRYPTION_KEY_PLACEHOLDER");
            }

            return targetMemoryStream;
        }

        public XElement DeserializeFromXmlEncryption(MemoryStream sourceStream)
        {
            if (sourceStream == null)
            {
                return null;
            }

            var xml = sourceStream.Decrypt("");

            if (xml == null)
            {
                return null;
            }

            XElement element;

            // The decrypted stream is disposed after parsing; XElement.Parse throws on malformed
            // text, and this method does not catch it.
            using (xml)
            {
                element = XElement.Parse(Encoding.UTF8.GetString(xml.ToArray()));
            }

            return element != null ? element : null;
        }

        public XElement DeserializeFromZip(MemoryStream sourceStream)
        {
            return sourceStream != null ? sourceStream.UnzipObjectData() : null;
        }

        public XElement DeserializeFromZipEncryption(MemoryStream sourceStream)
        {
            if (sourceStream == null)
            {
                return null;
            }

            var xml = sourceStream.Decrypt("");

            if (xml == null)
            {
                return null;
            }

            XElement element;

            using (xml)
            {
                // The decrypted stream is unzipped before the using block disposes it.
                element = xml.UnzipObjectData();
            }

            return element != null ? element : null;
        }

        public bool WriteToFileSystem(IVPItemDataObject dataObject, string fileFullPath, EVPOptions option)
        {
            if (dataObject == null)
            {
                return false;
            }

            MemoryStream data = null;
            XDocument xml = null;
            // An option value outside the four enum members leaves both xml and data null, so the
            // method returns false.
            switch (option)
            {
                case EVPOptions.Xml:
                    xml = this.SerializeToXml(dataObject);
                    break;
                case EVPOptions.XmlEncryption:
                    data = this.SerializeToXmlEncryption(dataObject);
                    break;
                case EVPOptions.Zip:
                    data = this.SerializeToZip(dataObject);
                    break;
                case EVPOptions.ZipEncryption:
                    data = this.SerializeToZipEncryption(dataObject);
                    break;
            }

            // The same serializer type that builds XML is used here as the file writer for the
            // target path.
            var writer = new VPDataObjectXmlSerializer(fileFullPath);

            // The XML option writes the root element as text. The other options write stream
            // bytes, but only when the stream is non-null and non-empty; otherwise false is
            // returned without calling WriteToFile.
            return (xml != null && xml.Root != null) ? 
                writer.WriteToFile(xml.Root.ToString()) :
                (data != null && data.Length > 0 && writer.WriteToFile(data));
        }

        /// <summary>
        /// Opening the file is not wrapped in a try, so a missing or locked file raises its
        /// FileStream exception to the caller instead of setting LastError.
        /// </summary>
        public IVPItemDataObject ReadFromFileSystem(string fileFullPath, EVPOptions option)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var fs = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read))
                {
                    fs.CopyTo(memoryStream);
                }

                switch (option)
                {
                    case EVPOptions.Xml:
                        var content = memoryStream.ToArray();
                        // This parse runs outside Deserialize's try block, so malformed file text
                        // throws to the caller.
                        return Deserialize(XElement.Parse(Encoding.UTF8.GetString(content)));
                    case EVPOptions.XmlEncryption:
                        return Deserialize(this.DeserializeFromXmlEncryption(memoryStream));
                    case EVPOptions.Zip:
                        return Deserialize(this.DeserializeFromZip(memoryStream));
                    case EVPOptions.ZipEncryption:
                        return Deserialize(this.DeserializeFromZipEncryption(memoryStream));
                }
            }

            // Reached only for an option value outside the four enum members.
            return null;
        }

        private XContainer Serialize(Func<VPDataObjectXmlSerializer, XContainer> serialize)
        {
            LastError = null;

            try
            {
                var writer = new VPDataObjectXmlSerializer(string.Empty);
                return serialize(writer);
            }
            catch (Exception exception)
            {
                // The localized message for text id 5000104 is the user-facing text; the original
                // exception message is kept in MessageDetail.
                LastError = new VPSystemException(this, "::Serialize", VPSystemLanguageManager.Instance.GetText(5000104, "@Shit happen..")) { MessageDetail = exception.Message };
            }

            return null;
        }

        private IVPItemDataObject Deserialize(XElement element)
        {
            LastError = null;

            try
            {
                // A new reader is used on each call, and the reader catches its own exceptions
                // into its own LastError, so a null result here can leave this class's LastError
                // null.
                var reader = new VPDataObjectXmlReader();
                return reader.CreateDataObjectFromXml(element);
            }
            catch (Exception exception)
            {
                LastError = new VPSystemException(this, "::Deserialize", VPSystemLanguageManager.Instance.GetText(5000104, "@Shit happen..")) { MessageDetail = exception.Message };
            }

            return null;
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// Selects the stored format; a file must be read with the same option that was used to
        /// write it.
        /// </summary>
        public enum EVPOptions
        {
            Xml,
            XmlEncryption,
            Zip,
            ZipEncryption
        };

        #endregion Nested Types
    }
}
