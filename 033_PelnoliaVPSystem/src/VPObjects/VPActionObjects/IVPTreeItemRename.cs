namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    /// <summary>
    /// Describes the rename actions.
    /// </summary>
    public interface IVPTreeItemRename
    {
        /// <summary>
        /// Renames the specified the previous name.
        /// </summary>
        /// <param name="oldName">The previous name.</param>
        /// <param name="newName">The new name to be set.</param>
        /// <returns><c>true</c> if renaming succeeds; otherwise false.</returns>
        bool Rename(string oldName, string newName);

        /// <summary>
        /// Gets a value indicating whether the name can be renamed.
        /// </summary>
        bool CanRename { get; }
    }
}
