using Pelnolia.VPSystem.VPObjects.VPProjectManagement;


namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for providing audit change information
    /// </summary>
    public interface IVPChangeInfo
    {
        /// <summary>
        /// Gets change information for this element. 
        /// </summary>
        /// <value>The change information object, or null if no change information is available.</value>
        IVPItemChangeInfo ChangeInfo { get; }
    }
}
