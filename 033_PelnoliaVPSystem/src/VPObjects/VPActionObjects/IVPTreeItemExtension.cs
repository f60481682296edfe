namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;

    /// <summary>
    /// The D2 extension item provides an menu entry through an extra DLL.
    /// In your DLL the item tree receiver has to implement this interface.
    /// </summary>
    public interface IVPTreeItemExtension
    {
        /// <summary>
        /// This is the caption for tree item entry.
        /// </summary>
        string TreeCaption { get; }

        /// <summary>
        /// Gets an enumerator for the subtree items of this item.
        /// </summary>
        IEnumerable<object> TreeItems { get; }

        /// <summary>
        /// Gets an enumerator for the subtree items of this item.
        /// </summary>
        IEnumerable<VPObject> TreeBusinessItems { get; }
    }
}
