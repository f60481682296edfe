/*
 * A translation language with a settable name and a read-only unsigned entry id.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiTranslationLanguage
    {
        string Name { get; set; }
        uint EntryId { get; }
    }
}
