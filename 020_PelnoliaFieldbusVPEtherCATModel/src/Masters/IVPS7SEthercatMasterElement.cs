using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Masters
{
    /// <summary>
    /// Defines all the values a S7 MasterElement for the for the S7Framework EtherCAT configuration has to have
    /// </summary>
    public interface IVPS7SEthercatMasterElement : IVPEthercatMasterElement, IVPIElemFieldbusMaster, IVPSubnetInterface,
        IVPEthernetIpControllerInterface
    {
        /// <summary>
        /// Gets or sets the ethercat configuration.
        /// </summary>
        /// <value>
        /// The ethercat configuration.
        /// </value>
        IVPS7SEthercatConfiguration S7SEthercatConfiguration { get; }

        /// <summary>
        /// Gets on board IO of CP modul that will be parsed during deployment process
        /// </summary>
        VPElementCpOnBoardValues OnBoardValues { get; }
    }
}
