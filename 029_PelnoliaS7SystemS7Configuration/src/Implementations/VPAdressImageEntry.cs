/*
 * Holds what one occupied byte of an address image belongs to: the component, optionally a CP or
 * IO element and a fieldbus configuration, plus the start, end, byte size and bit size of its
 * block.
 */
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public class VPAdressImageEntry : IVPAddressImageEntry
    {
        public uint StartAdress { get; set; }
        public uint EndAdress { get; set; }
        public uint ByteSize { get; set; }
        public uint BitSize { get; set; }
        public IVPComponent Component { get; set; }
        public IVPElement Element { get; set; }
        public IVPFieldbusConfiguration Fieldbus { get; set; }

        public enum EVPAdressImageEntryTypes
        {
            Central = 0,

            Fieldbus = 1
        }
    }
}
