using EcCore;
using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    /// <summary>
    /// Defines the minimal value for a ethercat slave based component that should be shown in the S7 Netpro component view
    /// </summary>
    public interface IVPEthercatSlaveComponent : IVPBusComponent
    {
        /// <summary>
        /// Gets or sets the slave.
        /// </summary>
        /// <value>
        /// The slave.
        /// </value>
        EcSlave Slave { get; set; }
    }
}
