/*
 * Describes a motion-control mapping: its bus and mapping type, profile version, cycle time, slave
 * addressing, and separate input and output lists of entries. Each entry gives a name, an S7
 * address with its byte length and offset, and a UI caption and visibility.
 */
using Pelnolia.VPSystem.VPObjects.VPModuls;


namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    /// <summary> 
    /// Provides a interface for a MotionControl Mapping
    /// </summary>
    public interface IVPElemS7MotionControlMapping
    {
        VPComponents.EVPMotionBusType BusType { get; set; }
        VPComponents.EVPMotionMappingType MotionMappingType { get; set; }
        uint ProfileVersion { get; set; }
        uint CycleTime { get; set; }
        /// <summary>
        /// Both mapping lists are get-only, so callers change them by adding or removing entries in
        /// place, never by assigning a new collection.
        /// </summary>
        System.Collections.ObjectModel.Collection<IVPElemS7MotionControlMappingEntry> InputMapping { get; }
        System.Collections.ObjectModel.Collection<IVPElemS7MotionControlMappingEntry> OutputMapping { get; }
        uint SlaveAddress { get; set; }
        uint LowerSlaveDataAddress { get; set; }
    }

    /// <summary>
    /// Provides a interface for a MotionControl MappingEntry
    /// </summary>
    public interface IVPElemS7MotionControlMappingEntry
    {
        string MappingEntryName { get; }
        string MappingS7Address { get; }
        uint MappingByteLenght { get; }
        string Info { get; }
        uint MappingS7AddressOffset { get; set; }
        string UiCaption { get; set; }
        bool UiVisible { get; set; }
    }
}
