/*
 * Extends a catalog with editing of an HMI library whose folders are addressed by string paths.
 * Folders can be added, removed, renamed and listed, either all of them or the siblings or
 * children of a path. Library items can be added from raw bytes, created as empty SVGs of a given
 * width and height, replaced, removed and selected.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;

    public interface IVPCatalogHmiLibrary : IVPCatalog
    {
        string AddFolder(string parentFolderPath, string folderName);

        void RemoveFolder(string folderPath);

        /// <summary>
        /// Returns a bool reporting whether the rename succeeded, while RemoveFolder returns
        /// nothing.
        /// </summary>
        bool RenameFolder(string folderPath, string newFolderName);

        IVPHmiLibraryItem AddLibraryItem(string parentFolderPath, string name, bool isImage, byte[] content);

        IVPHmiLibraryItem AddEmptySvgLibraryItem(string folderPath, string name, int width, int height);

        void RemoveLibraryItem(IVPHmiLibraryItem item);

        IVPHmiLibraryItem ReplaceLibraryItem(string folderPath, string name, byte[] content);

        void SelectFolder(string folderPath);

        void SelectLibraryItem(IVPHmiLibraryItem item);

        /// <summary>
        /// Takes the items to update in devices and a flag choosing whether their sub items are
        /// included.
        /// </summary>
        void UpdateLibraryItemsInDevices(ICollection<IVPHmiLibraryItem> items, bool updateSubItems);

        IEnumerable<IVPCatalogItemFolderHmiLibrary> GetAllFolders();

        IEnumerable<IVPCatalogItemFolderHmiLibrary> GetSiblingFolders(string path);

        IEnumerable<IVPCatalogItemFolderHmiLibrary> GetChildFolders(string path);

        void SetDirty();
    }
}
