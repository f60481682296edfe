using System.Net;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Interface that represents a ethernet connection to a physical device.
    /// </summary>
    public interface IVPDeviceEthernetInterface : IVPDeviceCommunicationInterface
    {

        #region Properties

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        /// <value> The ip address. </value>
        IPAddress IpAddress { get; set; }
        /// <summary>
        /// Gets or sets the ip address as string.
        /// </summary>
        /// <value> The ip address as string. </value>
        string IpAddressAsString { get; set; }
        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        /// <value> The subnet mask. </value>
        IPAddress SubnetMask { get; set; }
        /// <summary>
        /// Gets a value indicating whether the value of the DeviceCommunicationService should be synchronized.
        /// </summary>
        /// <value> <c>true</c> if this instance is ip address changeable; otherwise, <c>false</c> . </value>
        bool IsIpAddressChangeable { get; }

        /// <summary>
        /// When DHCP is active, the client ID names the device to the DHCP server.
        /// </summary>
        bool IsDhcpActivated { get; set; }
        string DhcpClientId { get; set; }

        /// <summary>
        /// Slot of the interface in the rack.
        /// </summary>
        byte SlotNumber { get; set; }

        /// <summary>
        /// IpAddressRouter is used only when UseRouter is true.
        /// </summary>
        bool UseRouter { get; set; }

        IPAddress IpAddressRouter { get; set; }

        /// <summary>
        /// Credentials kept with the interface settings.
        /// </summary>
        string User { get; set; }

        string Password { get; set; }

        /// <summary>
        /// True when the interface is virtual rather than a physical port.
        /// </summary>
        bool IsVirtual { get; }
        #endregion Properties
    }
}
