namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The D2 extension item provides an menu entry through an extra DLL.
    /// In your DLL the menu entry receiver has to implement this interface.
    /// </summary>
    public interface IVPMenuItemExtension
    {
        /// <summary>
        /// This is the caption for operator control menu item entry.
        /// </summary>
        string MenuCaption { get; }

        /// <summary>
        /// Gets an enumeration with all menu items.
        /// </summary>
        IEnumerable<Object> MenuItems { get; }
    }
}
