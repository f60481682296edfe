namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    /// <summary>
    /// Describes the actions when deleting an item from the project tree.
    /// </summary>
    public interface IVPProjectTreeActionDeleteArguments
    {
        /// <summary>
        /// Gets or sets a value indicating whether to show a question dialog.
        /// </summary>
        bool DeleteWithQuestion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to delete the whole project tree item without ask for a specific items.
        /// </summary>
        bool DeleteEverything { get; set; }
    }
}
