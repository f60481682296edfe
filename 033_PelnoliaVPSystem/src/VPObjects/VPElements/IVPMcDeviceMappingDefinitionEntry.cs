/*
 * A single mapping entry with a name, index and sub-index, size in bytes and an int language key.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPMcDeviceMappingDefinitionEntry
    {
        string Name { get; set; }
        int Index { get; set; }
        int SubIndex { get; set; }
        int ByteSize { get; set; }
        int LanguageKey { get; set; }
    }
}
