/*
 * One mapping definition: a definition type, a sub-slot number and a collection of entries, each
 * giving a name, index, sub-index and byte size.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPMcDeviceMappingDefinition
    {
        EVPMcDeviceMappingDefinitionTypes MappingDefinitionType { get; set; }
        uint SubSlot { get; set; }
        Collection<IVPMcDeviceMappingDefinitionEntry> MappingDefinitionEntries { get; set; }
    }
}
