using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Masters
{
    /// <summary>
    /// Defines all the values a EC daughter platine Master Element for the EtherCAT Configurator has to have
    /// </summary>
    public interface IVPEcmEthercatMasterElement : IVPEthercatMasterElement
    {
        /// <summary>
        /// Gets or sets the ethercat configuration.
        /// </summary>
        /// <value>
        /// The ethercat configuration.
        /// </value>
        IVPEcmEthercatConfiguration EcmEthercatConfiguration { get; set; }

    }
}
