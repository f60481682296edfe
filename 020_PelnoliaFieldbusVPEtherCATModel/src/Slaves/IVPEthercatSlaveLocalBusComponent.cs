using EcCore;
using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    /// <summary>
    /// Defines the minimal value for a IPelnolia EtherCAT local bus component
    /// </summary>
    public interface IVPEthercatSlaveLocalBusComponent : IVPBusComponent
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is local bus slave.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is local bus slave; otherwise, <c>false</c>.
        /// </value>
        bool IsEbusSlave { get; }

        /// <summary>
        /// Gets a bool value that indicates whether this slave is a MDP sub slave module.
        /// </summary>
        bool IsMdpSlaveModule { get; }

        /// <summary>
        /// Gets the slave.
        /// </summary>
        /// <value>
        /// The slave.
        /// </value>
        EcSlave Slave { get; }
    }
}
