namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    /// <summary>
    /// Provides access to access tree item  member of any parent item.
    /// </summary>
    public interface IVPTreeItemOwner
    {
        /// <summary>
        /// Gets or sets the tree item of an parent item
        /// </summary>
        IVPTreeItem ItemTree { get; set; }
    }
}
