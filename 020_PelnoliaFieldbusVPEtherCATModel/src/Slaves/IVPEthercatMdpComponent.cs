using EcCore;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    /// <summary>
    /// Interface for the <see cref="VPEthercatMdpComponent"/>
    /// </summary>
    public interface IVPEthercatMdpComponent :
        IVPEthercatSlaveLocalBusComponent
    {
        /// <summary>
        /// Gets or sets the MDP slave.
        /// </summary>
        /// <value>
        /// The MDP slave.
        /// </value>
        EcSlave MdpSlave { get; set; }
    }
}
