using EcCore;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    /// <summary>
    /// Interface for the <see cref="VPEthercatEbusComponent"/>
    /// </summary>
    public interface IVPEthercatEbusComponent :
        IVPEthercatSlaveLocalBusComponent
    {
        /// <summary>
        /// Gets or sets the EBus slave.
        /// </summary>
        /// <value>
        /// The EBus slave.
        /// </value>
        EcSlave EBusSlave { get; set; }
    }
}
