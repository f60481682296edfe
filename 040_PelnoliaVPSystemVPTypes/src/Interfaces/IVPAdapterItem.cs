namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Holds one IVPNetworkAdapter; the setter lets the adapter be replaced.
    /// </summary>
    public interface IVPAdapterItem
    {
        /// <summary>
        /// Gets or sets the adapter contained in the item
        /// </summary>
        /// <value>
        /// The adapter.
        /// </value>
        IVPNetworkAdapter Adapter
        {
            get;
            set;
        }
    }
}
