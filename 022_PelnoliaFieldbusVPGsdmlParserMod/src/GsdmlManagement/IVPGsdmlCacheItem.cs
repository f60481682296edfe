/*
 * Cache entry extended with category, module id and module ident number, all settable strings.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    public interface IVPGsdmlCacheItem : IVPGsdmlCacheEntry
    {
        #region Properties

        string CategoryId { get; set; }
        string ModuleId { get; set; }
        string ModuleIdentNumber { get; set; }

        #endregion
    }
}
