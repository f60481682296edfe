/*
 * Looks up a library item by its library name and a guid passed as a string.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.UserLibrary
{
    public interface IVPLibraryItemRepositoryReadOnly
    {
        VPLibraryItem Get(string libraryName, string guid);
    }
}
