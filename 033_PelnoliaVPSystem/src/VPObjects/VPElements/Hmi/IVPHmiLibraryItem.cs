using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    /// <summary>
    /// Non-visual representation of a <see cref="IVPHmiResource"/>. Items are managed by the <see cref="IVPHmiLibrary"/>,
    /// the library is the owner of this class.
    /// </summary>
    public interface IVPHmiLibraryItem : IVPElement, IVPGlobalEventCacheOwner, IObservable<EVPObjectAction>, IVPExchangeable, INotifyPropertyChanged
    {
        /// <summary>
        /// Owned by the library; Id is the key used by GetItemById.
        /// </summary>
        string Id { get; }
        byte[] Content { get; }
        /// <summary>
        /// Decides whether Content holds image data or SVG data, which tells you which setter to
        /// use.
        /// </summary>
        bool IsImage { get; }
        string FolderPath { get; set; }
        string FileName { get; }
        /// <summary>
        /// Ids of items this item depends on.
        /// </summary>
        IEnumerable<string> SubItemIds { get; }

        void SetImageContent(byte[] content);
        void SetSvgContent(byte[] svgBytes);
        void OpenInEditor();
        void Save();
    }
}
