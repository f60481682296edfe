namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Content row placed in a tree; Parent is the integer link to its parent item.
    /// </summary>
    public interface IVPDataItem : IVPDataContent
    {
        /// <summary>
        /// Gets or sets the parent item link
        /// </summary>
        /// <value>The parent.</value>
        int Parent{get;set;}
    }
}
