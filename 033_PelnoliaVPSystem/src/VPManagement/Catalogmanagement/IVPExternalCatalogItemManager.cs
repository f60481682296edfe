/*
 * Holds the device and component item collections of an external catalog, both observable and
 * replaceable, plus a read-only manager type.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System.Collections.ObjectModel;

    public interface IVPExternalCatalogItemManager
    {
        ObservableCollection<IVPCatalogItem> DeviceItems { get; set; }
        ObservableCollection<IVPCatalogItem> ComponentItems { get; set; }
        EVPExternalCatalogItemManagerType CatalogItemManagerType { get; }
    }
}
