using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPFolders
{
    /// <summary>
    /// Describes an owner for a folder.
    /// </summary>
    public interface IVPFolderOwner : IVPExchangeable
    {
        /// <summary>
        /// A collection of sub-items.
        /// </summary>
        /// <value>A collection of sub-items</value>
        VPItemCollection SubItems { get; }
        /// <summary>
        /// The name of the owner.
        /// </summary>
        /// <value>Name of the owner</value>
        string           Name     { get; set; }
    }
}
