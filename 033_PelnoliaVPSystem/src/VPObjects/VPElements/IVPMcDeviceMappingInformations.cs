/*
 * Holds two separate settable collections of mapping information entries, one for inputs and one
 * for outputs.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPMcDeviceMappingInformations
    {
        Collection<IVPMcDeviceMappingInformationEntry> InputInformationEntries { get; set; }
        Collection<IVPMcDeviceMappingInformationEntry> OutputInformationEntries { get; set; }
    }
}
