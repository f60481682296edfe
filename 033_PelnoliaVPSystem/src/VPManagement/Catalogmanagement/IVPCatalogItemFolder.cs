namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System.Windows;

    /// <summary>
    /// Extends a catalog item with a folder type, a settable expanded state and a read-only
    /// user-catalog flag.
    /// </summary>
    public interface IVPCatalogItemFolder : IVPCatalogItem
    {
        EVPCatalogItemFolderTypes CatalogItemFolderType { get; }
        bool IsExpanded { get; set; }
        bool IsFromUserCatalog { get; }
    }
}
