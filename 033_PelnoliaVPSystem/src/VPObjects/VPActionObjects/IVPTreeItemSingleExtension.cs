namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;

    /// <summary>
    /// The D2 extension item provides an single tree item through an extra DLL.
    /// In your DLL the item tree receiver has to implement this interface.
    /// </summary>
    public interface IVPTreeItemSingleExtension
    {
        /// <summary>
        /// Gets an enumerator for the tree items of this item.
        /// </summary>
        IEnumerable<object> TreeItemsSingle { get; }       
    }
}
