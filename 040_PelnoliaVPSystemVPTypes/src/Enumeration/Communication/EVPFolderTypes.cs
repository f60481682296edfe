/*
 * Two folder kinds, numbered implicitly: HmiFolder is 0 and MccFolder is 1.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    public enum EVPFolderTypes
    {
        HmiFolder,
        MccFolder
    }
}
