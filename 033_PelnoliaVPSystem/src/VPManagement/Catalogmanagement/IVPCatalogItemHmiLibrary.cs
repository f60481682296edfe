/*
 * Describes an HMI catalog item backed by a read-only HMI library item. It offers edit, delete and
 * rename commands and a flag telling whether the item is an image.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    public interface IVPCatalogItemHmiLibrary : IVPCatalogItemHMI
    {
        IVPHmiLibraryItem HmiLibraryItem { get;  }

        IVPRequeriableCommand EditItemCommand { get; }
        IVPRequeriableCommand DeleteCommand { get; }
        IVPRequeriableCommand RenameCommand { get; }

        bool IsImage { get; }
    }
}
