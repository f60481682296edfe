/*
 * Adds help topic lookup by string key and a switch for the favorite filter.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    public interface IVPGraphicCatalog : IVPCatalog
    {
        string FindHelpTopicId(string key);
        bool IsFavoriteFilterActive { get; set; }
    }
}
