namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Describes a tree item extended caption owner
    /// </summary>
    public interface IVPTreeItemExtendedCaptionOwner
    {
        /// <summary>
        /// Gets the extended caption from tree items.
        /// </summary>
        string TreeCaptionExtended { get; }

        /// <summary>
        /// Gets value whether an item object has extended information.
        /// </summary>
        bool HasExtendedTreeCaption { get; }
    }
}
