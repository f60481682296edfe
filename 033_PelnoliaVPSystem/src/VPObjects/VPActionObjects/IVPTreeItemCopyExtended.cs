namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Xml.Linq;
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Describes the copy actions for tree items which have a content.
    /// </summary>
    public interface IVPTreeItemCopyExtended : IVPTreeItemCopy, IVPTreeItemContent
    {
        /// <summary>
        /// Gets the serialized data object structure.
        /// </summary>
        /// <returns>Returns the serialized data in an xml document.</returns>
        XDocument GetSerializedDataObjectStructure();
    }
}
