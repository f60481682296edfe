/*
 * Plain property containers describing an interface's slot layout: an interface block lists slot
 * blocks, and each slot block lists subslot blocks with two sets of data description and length
 * fields. They hold no logic, and each count is a separate property that nothing in these classes
 * derives from its list.
 */
using System.Collections.Generic;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    internal class VPSdb2003SubSlotBlock
    {
        public ushort SubSlotNumber { get; set; }

        public uint IdentNumber { get; set; }

        public ushort IoType { get; set; }

        public ushort DataDescription1 { get; set; }

        public ushort DataLength1 { get; set; }

        public ushort DataLengthIops1 { get; set; }

        public ushort DataLengthIocs1 { get; set; }

        public ushort DataDescription2 { get; set; }

        public ushort DataLength2 { get; set; }

        public ushort DataLengthIops2 { get; set; }

        public ushort DataLengthIocs2 { get; set; }
    }

    internal class VPSdb2003SlotBlock
    {
        public ushort Length { get; set; }

        public byte BlockVersionMajor { get; set; }

        public byte BlockVersionMinor { get; set; }

        public uint Api { get; set; }

        public ushort SlotNumber { get; set; }

        public uint IdentNumber { get; set; }

        public ushort Properties { get; set; }

        public ushort CountOfSubModules { get; set; }

        /// <summary>
        /// Not created here, so it stays null until a caller assigns a list, and CountOfSubModules
        /// is not updated from it.
        /// </summary>
        public List<VPSdb2003SubSlotBlock> SubSlotBlocks { get; set; }

        public uint StartAddress { get; set; }
    }

    internal class VPSdb2003InterfaceBlock
    {
        public uint CurrentApi { get; set; }

        public ushort CountOfSlotBlocks { get; set; }

        public List<VPSdb2003SlotBlock> SlotBlocks { get; set; }
    }
}
