namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    /// <summary>
    /// Describes the paste actions.
    /// </summary>
    public interface IVPTreeItemPasteExtended : IVPTreeItemPaste
    {
        /// <summary>
        /// Pastes the item from storage.
        /// </summary>
        void PasteFromStorage();
    }
}
