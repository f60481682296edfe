/*
 * Describes a library of image and SVG items arranged in folders addressed by path strings.
 * Folders are plain strings in an observable collection, and items are looked up by id or by
 * folder path plus name. Helpers split a path into folder names or into its path hierarchy, or
 * return its parent path or folder name. SVG content converts between string and bytes, and the
 * library exposes reference prefixes for library, SVG and image references.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO.Compression;
using System.Windows;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    /// <summary>
    /// Interface for a Library as folder structure for images and svg graphics
    /// </summary>
    public interface IVPHmiLibrary : IVPElement, IVPGlobalEventCacheOwner, IObservable<EVPObjectAction>, IVPExchangeable, IVPHmiPropertyTreeGroupState
    {
        IEnumerable<IVPHmiLibraryItem> Items { get; }
        ObservableCollection<string> Folders { get; }
        string FolderSeparator { get; }
        string HmiLibReferencePrefix { get; }
        string HmiLibSvgReferencePrefix { get; }
        string HmiLibImageReferencePrefix { get; }

        IVPHmiLibraryItem GetItemById(string id);
        IVPHmiLibraryItem GetItemByFolderPathAndName(string folderPath, string itemName);
        string AddFolder(string folderPath, string name);
        void RemoveFolder(string folderPath);
        /// <summary>
        /// Returns a bool, while AddFolder returns a string.
        /// </summary>
        bool RenameFolder(string folderPath, string newFolderName);
        /// <summary>
        /// identifier is optional and defaults to null; isImage marks whether the bytes in content
        /// are an image or SVG.
        /// </summary>
        IVPHmiLibraryItem AddNewLibraryItem(string folderPath, string name, bool isImage, byte[] content, string identifier = null);
        /// <summary>
        /// Builds an SVG item from a width and height instead of content bytes.
        /// </summary>
        IVPHmiLibraryItem AddEmptySvgLibraryItem(string folderPath, string name, int width, int height);
        void RemoveLibraryItem(IVPHmiLibraryItem item);
        bool IsValidFolderOrItemName(string name);
        bool DoesFolderNameExists(string folderPath, string folderName);
        bool DoesItemNameExists(string folderPath, string itemName);
        string GetParentFolderPath(string folderPath);
        string GetFolderNameFromPath(string folderPath);
        IList<string> SplitPathIntoFolderNames(string folderPath);
        IList<string> SplitPathIntoPathHierarchy(string folderPath);
        byte[] SvgContentStringToBytes(string svgContent);
        string SvgContentBytesToString(byte[] svgBytes);
        void UpdateItemsInDevices(ICollection<IVPHmiLibraryItem> items, bool updateSubItems);
        void SetDirty();
        bool PersistLibraryEntriesOverview();
    }
}
