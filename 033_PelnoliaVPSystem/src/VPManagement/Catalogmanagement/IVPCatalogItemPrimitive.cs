namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;

    /// <summary>
    /// The basic catalog entry that VPBaseCatalogItem and the HMI catalog items implement; its
    /// ItemUI makes it an owner of a tree node.
    /// </summary>
    public interface IVPCatalogItemPrimitive : IVPCatalogItem, IVPItemUIOwner
    {
    }
}
