using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Interface for NameChanged argument
    /// </summary>
    public interface IVPCpu300NameChangedArgs
    {
        /// <summary>
        /// Gets the old name.
        /// </summary>
        /// <value>The old name.</value>
        string OldName { get; }
        /// <summary>
        /// Gets or sets the new name.
        /// </summary>
        /// <value>The new name.</value>
        string NewName { get; set; }
    }
}
