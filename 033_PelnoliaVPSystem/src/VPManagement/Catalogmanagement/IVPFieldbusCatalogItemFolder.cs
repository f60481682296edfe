namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
    using Pelnolia.VPSystem.VPObjects.VPData.ComposeFunctions;
    using static VPBaseCatalogItem;

    public interface IVPFieldbusCatalogItemFolder : IVPCatalogItemFolder
    {
        EVPCatalogItemType ItemType { get; set; }  
    }
}
