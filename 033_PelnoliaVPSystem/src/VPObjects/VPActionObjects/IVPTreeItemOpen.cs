namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;

    /// <summary>
    /// Describes the open actions.
    /// </summary>
    public interface IVPTreeItemOpen
    {
        /// <summary>
        /// Opens the item.
        /// </summary>
        void OpenItem();

        /// <summary>
        /// Determines whether this instance can open item.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can open item; otherwise, <c>false</c>.
        /// </returns>
        bool CanOpenItem();
    }
}
