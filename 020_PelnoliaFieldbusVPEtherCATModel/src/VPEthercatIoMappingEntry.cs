/*
 * Holds one I/O mapping row: a byte value at an index, its data type, and the slave it belongs to,
 * given by name and by view model.
 */
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    public class VPEthercatIoMappingEntry
    {
        public int Index { get; set; }
        public byte Value { get; set; }
        public string DataType { get; set; }
        public string SlaveName { get; set; }
        public VPEcSlaveVm Slave { get; set; }
    }
}
