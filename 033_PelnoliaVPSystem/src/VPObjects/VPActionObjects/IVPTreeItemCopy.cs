namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;

    /// <summary>
    /// Describes the project tree item copy actions.
    /// </summary>
    public interface IVPTreeItemCopy
    {
        /// <summary>
        /// Copies the item (this applies mostly for code units since they can be part of a library/folder).
        /// </summary>
        void CopyItem();

        /// <summary>
        /// Determines whether this instance can copy the item.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can copy item; otherwise, <c>false</c>.
        /// </returns>
        bool CanCopyItem();
    }
}
