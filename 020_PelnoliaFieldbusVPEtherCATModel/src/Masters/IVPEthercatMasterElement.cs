using System;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Masters
{
    /// <summary>
    /// Defines all values that a EtherCAT Master must have
    /// </summary>
    public interface IVPEthercatMasterElement : IObservable<string>
    {
        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        IVPEthercatConfiguration EthercatConfiguration { get; }

        /// <summary>
        /// Gets or sets the maximum input address area that can be used
        /// </summary>
        uint MaxInputAddressArea { get; set; }

        /// <summary>
        /// Gets or sets the maximum output address area that can be used
        /// </summary>
        uint MaxOutputAddressArea { get; set; }

        /// <summary>
        /// Gets or sets the ip address address as string.
        /// </summary>
        /// <value>
        ///  IP address, e.g. "10.100.200.1"
        /// </value>
        string IpAddressAsString { get; set; }

        /// <summary>
        /// Gets or sets the netmask address as string.
        /// </summary>
        /// <value>e.g. 10.100.6.1</value>
        string SubNetMaskAsString { get; set; }

        /// <summary>
        /// Gets or sets the gateway address as string.
        /// </summary>
        string RouterAddressAsString { get; set; }
    }
}
