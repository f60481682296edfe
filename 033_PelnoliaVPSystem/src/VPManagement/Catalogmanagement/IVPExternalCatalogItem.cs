/*
 * Describes a fieldbus folder item tied to a settable external catalog manager and an external
 * catalog type.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;

    public interface IVPExternalCatalogItem : IVPFieldbusCatalogItemFolder
    {
        IVPExternalCatalogItemManager Manager { get; set; }
        EVPExternalCatalogType CatalogType { get; set; }
    }
}
