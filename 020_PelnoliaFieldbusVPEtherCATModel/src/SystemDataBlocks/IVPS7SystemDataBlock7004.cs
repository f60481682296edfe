using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks
{
    /// <summary>
    /// Interface for the <see cref="Implementations.VPS7SystemDataBlock7004"/>: the process image
    /// block of an EtherCAT master.
    /// </summary>
    public interface IVPS7SystemDataBlock7004 : IVPS7SystemDataBlock
    {
        /// <summary>
        /// The master whose input and output mapping the block carries.
        /// </summary>
        IVPEthercatMasterElement MasterElement { get; set; }
    }
}
