namespace Pelnolia.VPSystem.VPObjects
{
    /// <summary>
    /// Provides access to the owner of an item.
    /// </summary>
    public interface IVPItemOwner
    {
        /// <summary>
        /// Gets the owner item.
        /// </summary>
        IVPItem ItemOwner { get; }

        /// <summary>
        /// Gets the items this owner holds.
        /// </summary>
        VPCollections.VPItemCollection SubItems { get; }
    }
}
