using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Interface for ethernet properties of a PC communication module
    /// </summary>
    public interface IVPPcEthernetInterface : IVPPcCommunicationInterface
    {
        /// <summary>
        /// Gets or sets the active network adapter.
        /// </summary>
        /// <value>
        /// The active network adapter.
        /// </value>
        IVPAdapterItem ActiveNetworkAdapter { get; set; }

		/// <summary>
		/// Gets or sets the ethernet port.
		/// </summary>
		/// <value>
		/// The ethernet port.
		/// </value>
		uint EthernetPort { get; set; }

        /// <summary>
        /// Gets the ethernet device interface.
        /// </summary>
        /// <value>
        /// The ethernet device interface.
        /// </value>
        IVPDeviceEthernetInterface EthernetDeviceInterface { get;}

		/// <summary>
		/// Gets the default interface of the communication module.
		/// </summary>
		/// <value>
		/// The default interface of the communication module.
		/// </value>
		IVPAdapterItem DefaultInterface { get; }
	}
}
