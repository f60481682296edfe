namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides access to item context menu.
    /// </summary>
    public interface IVPMenuItem : IDisposable
    {
        /// <summary>
        /// Gets or sets the UI property for this item interface.
        /// </summary>
        IVPItemUI ItemUI { get; set; }

        /// <summary>
        /// Gets the caption of the menu entry. This is the fix caption.
        /// To get the dynamic caption you have to use IVPItemUI.UiCaption.
        /// </summary>
        string MenuCaption { get; }

        /// <summary>
        /// Gets an enumeration with all menu items. 
        /// </summary>
        IEnumerable<Object> MenuItems { get; }

        /// <summary>
        /// Gets the identification bool if this menu item has some menu items.
        /// </summary>
        bool HasMenuItems { get; }

        /// <summary>
        /// Gets a value indicating whether this menu items supports multiselect and therefore needs an info about the opreration context.
        /// </summary>
        bool IsMultiSelect { get; }
    }
}
