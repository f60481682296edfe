/*
 * Loads library data objects and wraps each in a VPLibraryItem along with the library name and
 * identifier used to find it. One reader takes a resource from a named assembly and deserializes
 * it from a zip-encrypted stream. The other reads a zip-encrypted .vpo file under a library root
 * folder. Both readers call Init(-1) on the data object before returning it. The writable
 * repository stores through the same file-name scheme, so Store and Get meet on the same path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.UserLibrary
{
    public class VPLibraryItem
    {
        public string LibraryName { get; set; }

        public string Identifier { get; set; }

        public IVPItemDataObject ItemDataObject { get; set; }
    }

    public class VPResourceLibraryItemRepositoryReadOnly : IVPLibraryItemRepositoryReadOnly
    {
        public VPLibraryItem Get(string assemblyName, string resourcePath)
        {
            var stream = VPFileManager
                .Instance
                .LoadStream(resourcePath, GetAssemblyByName(assemblyName));

            XElement element;

            // The resource stream is copied into a MemoryStream, and that buffer is what
            // DeserializeFromZipEncryption receives. The buffer is disposed when this block ends.
            using (var memStream = new MemoryStream())
            {
                stream.CopyTo(memStream);
                element = VPDataObjectSerializeProvider
                    .Instance.DeserializeFromZipEncryption(memStream);
            }

            var dataObject = VPDataObjectXmlReader
                .Instance.CreateDataObjectFromXml(element);


            // If no data object can be built from the XML, the caller gets null instead of a
            // VPLibraryItem.
            if (dataObject == null)
                return null;

            dataObject.Init(-1);

            return new VPLibraryItem
            {
                LibraryName = assemblyName,
                Identifier = resourcePath,
                ItemDataObject = dataObject
            };
        }

        /// <summary>
        /// Assembly.Load resolves the assembly by name and throws if it cannot be found, so Get
        /// fails with that exception instead of returning null.
        /// </summary>
        private Assembly GetAssemblyByName(string assemblyName)
        {
            return Assembly.Load(assemblyName);
        }
    }

    public class VPUserLibraryItemRepository :
        VPUserLibraryItemRepositoryReadOnly, IVPLibraryItemRepository
    {
        public VPUserLibraryItemRepository(string libraryPath) : base(libraryPath)
        {
        }

        /// <summary>
        /// The target path is built by CreateFileName from LibraryName and Identifier. Calling Get
        /// with the same two values reads back the stored file.
        /// </summary>
        public void Store(VPLibraryItem libraryItem)
        {
            VPDataObjectSerializeProvider
                .Instance.WriteToFileSystem(libraryItem.ItemDataObject,
                    CreateFileName(libraryItem.LibraryName,
                        libraryItem.Identifier), VPDataObjectSerializeProvider.EVPOptions.ZipEncryption);
        }
    }

    public class VPUserLibraryItemRepositoryReadOnly :
        IVPLibraryItemRepositoryReadOnly
    {
        private readonly string _libraryPath;

        public VPUserLibraryItemRepositoryReadOnly(string libraryPath)
        {
            // Rejecting null here ensures that CreateFileName always has a root folder to combine
            // with.
            if (libraryPath == null)
                throw new ArgumentNullException(nameof(libraryPath));

            _libraryPath = libraryPath;
        }

        public VPLibraryItem Get(string libraryName, string guid)
        {
            var item =
                VPDataObjectSerializeProvider
                    .Instance.ReadFromFileSystem(CreateFileName(libraryName,
                        guid), VPDataObjectSerializeProvider.EVPOptions.ZipEncryption);

            if (item ==
                null)
                return null;

            item
                .Init(-1);

            return new VPLibraryItem
            {
                LibraryName = libraryName,
                Identifier = guid,
                ItemDataObject = item
            };
        }

        /// <summary>
        /// Path.Combine joins root, library folder and file name. Example: root "C:\Lib", library
        /// "Std", guid "abc" gives "C:\Lib\Std\abc.vpo".
        /// </summary>
        protected string CreateFileName(string libraryName, string guid)
        {
            return Path.Combine(_libraryPath, libraryName, $"{guid}.vpo");
        }
    }
}
