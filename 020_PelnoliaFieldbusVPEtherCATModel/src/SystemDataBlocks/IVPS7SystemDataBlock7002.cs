using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks
{
    /// <summary>
    /// Interface for the <see cref="VPS7SystemDataBlock7002"/>
    /// </summary>
    internal interface IVPS7SystemDataBlock7002 : IVPS7SystemDataBlock
    {
        /// <summary>
        /// Gets or sets the count of slaves.
        /// </summary>
        /// <value>
        /// The count of slaves.
        /// </value>
        ushort CountOfSlaves { get; set; }

        /// <summary>
        /// Gets or sets the slave identifiers.
        /// </summary>
        /// <value>
        /// The slave identifiers.
        /// </value>
        int[] SlaveIdentifiers { get; set; }
    }
}
