using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    /// <summary>
    /// Defines a model for an extern slave like GSD File based devices
    /// </summary>
    public interface IVPEthercatSlaveExternalSlaveComponent : IVPEthercatSlaveComponent, IVPEthercatAddressInitialization
    {
        /// <summary>
        /// Gets or sets the ESI slave.
        /// </summary>
        /// <value>
        /// The ESI slave.
        /// </value>
        VPEsiSlave EsiSlave { get; set; }
    }
}
