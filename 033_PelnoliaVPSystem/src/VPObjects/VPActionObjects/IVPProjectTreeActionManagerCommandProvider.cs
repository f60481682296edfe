namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;

    /// <summary>
    /// Methods to handle commands for the project tree
    /// </summary>
    public interface IVPProjectTreeActionManagerCommandProvider
    {
        /// <summary>
        /// Gets the project tree item action handler.
        /// </summary>
        IVPProjectTreeItemActionHandler ProjectTreeItemActionHandler { get; }

        /// <summary>
        /// Gets the interface icon contex menu items.
        /// </summary>
        /// <returns>All contex menu items.</returns>        
        IEnumerable<object> GetContextMenuItems();
    }
}
