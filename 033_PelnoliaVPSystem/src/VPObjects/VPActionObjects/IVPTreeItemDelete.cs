namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;
    using Pelnolia.VPSystem.VPManagement.CommandManagement;

    /// <summary>
    /// Describes the delete actions.
    /// </summary>
    public interface IVPTreeItemDelete
    {
        /// <summary>
        /// Gets the delete command.
        /// </summary>
        IVPCommand DeleteCommand { get; }
    }
}
