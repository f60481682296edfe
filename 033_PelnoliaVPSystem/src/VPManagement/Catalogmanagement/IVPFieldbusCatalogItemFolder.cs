/*
 * Describes a catalog folder that also carries a settable catalog item type.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
    using static VPBaseCatalogItem;

    public interface IVPFieldbusCatalogItemFolder : IVPCatalogItemFolder
    {
        EVPCatalogItemType ItemType { get; set; }  
    }
}
