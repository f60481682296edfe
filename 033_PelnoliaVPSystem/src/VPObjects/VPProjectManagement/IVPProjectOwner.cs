namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    /// <summary>
    /// Represents the interface for all items which are owned by a project 
    /// </summary>
    public interface IVPProjectOwner
    {
        /// <summary>
        /// Returns the project.
        /// </summary>
        /// <value>
        /// The project.
        /// </value>
        IVPProject Project { get; }
    }
}
