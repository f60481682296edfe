namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;

    /// <summary>
    /// Describes the paste actions.
    /// </summary>
    public interface IVPTreeItemPaste
    {
        /// <summary>
        /// Pastes the item as parameter (specific case for some code units).
        /// </summary>
        void PasteItem();

        /// <summary>
        /// Determines whether this instance can paste the specified  item.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can paste the item; otherwise, <c>false</c>.
        /// </returns>
        bool CanPasteItem();
    }
}
