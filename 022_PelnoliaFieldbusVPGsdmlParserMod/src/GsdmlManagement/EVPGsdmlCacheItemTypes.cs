/*
 * Kinds of cache entry; Unknown is the default zero value.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    public enum EVPGsdmlCacheItemTypes
    {
        Unknown,
        GsdmlFile,
        GsdmlDevice,
        GsdmlModule,
        GsdmlSubModule
    };
}
