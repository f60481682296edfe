/*
 * Describes an HMI library folder node addressed by a settable path and name. It exposes
 * requeriable commands to create folders or items, import resources, rename and delete.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    public interface IVPCatalogItemFolderHmiLibrary : IVPCatalogItemFolder, IVPCatalogItem
    {
        string FolderPath { get; set; }
        string FolderName { get; set; }

        IVPRequeriableCommand CreateFolderCommand { get; }
        IVPRequeriableCommand DeleteCommand { get; }
        IVPRequeriableCommand RenameCommand { get; }
        IVPRequeriableCommand CreateItemCommand { get; }
        IVPRequeriableCommand ImportResourceCommand { get; }
    }
}
