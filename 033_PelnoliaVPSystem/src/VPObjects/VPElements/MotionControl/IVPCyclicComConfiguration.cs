/*
 * Describes the cyclic communication layout as two lists of entries, one for inputs and one for
 * outputs, each pairing an Index with an S7Address. The lists are filled from motion-control
 * mapping entries and emptied by Clear.
 */
using System.Collections.ObjectModel;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPCyclicComEntry
    {
        uint            Index { get; set; }
        uint            S7Address { get; set; }
    }

    public interface IVPCyclicComConfiguration
    {
        Collection<IVPCyclicComEntry> InputComEntries { get; set; }
        Collection<IVPCyclicComEntry> OutputComEntries { get; set; }

        void Clear();
        void SetInputMapping(Collection<IVPElemS7MotionControlMappingEntry> inputMappingEntries);
        void SetOutputMapping(Collection<IVPElemS7MotionControlMappingEntry> outputMappingEntries);
    }
}
