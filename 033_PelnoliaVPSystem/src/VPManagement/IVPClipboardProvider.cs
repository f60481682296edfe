using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using System;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Interface for Clipboard manipulation
    /// </summary>
    public interface IVPClipboardProvider
    {
        /// <summary>
        /// Gets the last error.
        /// </summary>
        /// <value>The last error.</value>
        IVPException LastError { get; }

        /// <summary>
        /// Copy a item to clipboard
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        bool Copy(IVPItem source);

        /// <summary>
        /// Copy a dataobject to clipboard
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        bool Copy(IVPItemDataObject source);

        /// <summary>
        /// Copy a item to clipboard as plc source with specified properties.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="configNamePredicate">The configname predicate</param>
        /// <returns></returns>
        bool Copy(IVPItem source, Func<string, bool> configNamePredicate);

        /// <summary>
        /// Copies the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="configNamePredicate">The configname predicate.</param>
        /// <returns><c>true</c> if the specified source can be copied; otherwise, <c>false</c>.</returns>
        bool Copy(VPComponentCopyPasteWrapper source, Func<string, bool> configNamePredicate);

        /// <summary>
        /// Past the clipboard content
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        bool Paste(IVPItem target);

        /// <summary>
        /// Gets a content from the clipboard.
        /// </summary>
        /// <param name="targetFormat">The target format.</param>
        /// <returns></returns>
        object GetContent(EVPClipboardFormat targetFormat);

        /// <summary>
        /// Gets a VPItem from the clipboard
        /// </summary>
        /// <returns></returns>
        IVPItemDataObject GetContent();

        /// <summary>
        /// Returns the clipboard content in the current active application as string.
        /// </summary>
        /// <returns>System.String.</returns>
        string GetDecryptedContentAsString();

        /// <summary>
        /// Gets the CopyPasteWrapper from Clipboard.
        /// </summary>
        /// <returns>VPComponentCopyPasteWrapper.</returns>
        VPComponentCopyPasteWrapper GetCopyPasteWrapper();

        /// <summary>
        /// Sets the content.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="persistent">if set to <c>true</c> [persistent].</param>
        /// <returns><c>true</c> if copy succeeded, <c>false</c> otherwise.</returns>
        bool SetContent(object content, bool persistent = true);

        /// <summary>
        /// Sets the content.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="format">The format.</param>
        /// <param name="persistent">if set to <c>true</c> [persistent].</param>
        /// <returns><c>true</c> if copy succeeded, <c>false</c> otherwise.</returns>
        bool SetContent(object content, EVPClipboardFormat format, bool persistent = true);

        
        /// <summary>
        /// Determines whether the clipboard contains specific data
        /// </summary>
        /// <param name="targetFormat">The target format.</param>
        /// <returns><c>true</c> if the specified target format contains data; otherwise, <c>false</c>.</returns>
        bool HasClipboardData(EVPClipboardFormat targetFormat);

        /// <summary>
        /// Determines whether the clipboard contains encrypted data
        /// </summary>
        /// <returns><c>true</c> if the clipboard contains encrypted data; otherwise, <c>false</c>.</returns>
        bool HasEncryptedClipboardData();

        /// <summary>
        /// Extracts the XML
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        IVPItemDataObject ExtractStream(XNode stream);

        /// <summary>
        /// Copies the specified multi selection element.
        /// </summary>
        /// <param name="multiSelectionElement">The multi selection element.</param>
        /// <returns><c>true</c> if copy succeeded, <c>false</c> otherwise.</returns>
        bool Copy(XElement multiSelectionElement);
    }
}
