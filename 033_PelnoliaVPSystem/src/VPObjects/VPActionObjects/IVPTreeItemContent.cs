namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Describes the content of an tree item.
    /// </summary>
    public interface IVPTreeItemContent
    {
        /// <summary>
        /// Gets the type of the element.
        /// </summary>
        /// <returns>Returns the type of the element.</returns>
        EVPElementContentType GetTypeOfElement();
    }
}
