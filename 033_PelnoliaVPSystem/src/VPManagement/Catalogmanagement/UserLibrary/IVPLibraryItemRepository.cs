/*
 * Extends read-only access to library items with storing a library item.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.UserLibrary
{
    public interface IVPLibraryItemRepository : IVPLibraryItemRepositoryReadOnly
    {
        void Store(VPLibraryItem libraryItem);
    }
}
