namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    /// <summary>
    /// Introduces interface to high light an item.
    /// An item that needs high lightning, implements this interface.
    /// </summary>
    public interface IVPHighlighting
    {
        /// <summary>
        /// Gets a value that determines whether an item should be highlighted or not
        /// </summary>
        bool IsHighlight { get; set; }
    }
}
