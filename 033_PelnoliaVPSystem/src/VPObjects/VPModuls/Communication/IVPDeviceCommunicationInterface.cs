using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Enum used by IVPDeviceCommunicationInterface and all drived interfaces, represents the pdu size of external communications
    /// </summary>
    public enum EVPPduSize : ushort
    {
        /// <summary>
        /// For serial communications
        /// </summary>
        NotApplicable = 0,

        /// <summary>
        /// PDU sizes in bytes: 0xF0 is 240, 0x01E0 is 480 and 0x03C0 is 960.
        /// </summary>
        Bytes240 = 0xF0,

        /// <summary>
        /// The underlying type is ushort, so casts to and from it give the byte count directly.
        /// </summary>
        Bytes480 = 0x01E0,

        Bytes960 = 0x03C0,
        // Name the PROFINET model uses.
        PduSize960 = Bytes960
    }

    /// <summary>
    /// Interface that represents a connection to a physical device (describe as PC or PLC).
    /// It holds properties for Address Info, Name, Type, PDU Size and Interface Parameter, wich are display in the ONLINE properties dock.
    /// </summary>
    public interface IVPDeviceCommunicationInterface : IVPS7NetworkPropertiesHolder
    {
        #region Properties

        /// <summary>
        /// Gets or sets the interface caption.
        /// </summary>
        /// <value> The interface caption </value>
        string InterfaceCaption { get; set; }

        /// <summary>
        /// Gets or sets the port type.      
        /// </summary>
        /// <value> The port type. </value>
        VPOnlineManagerPortType PortType { get; set; }

        /// <summary>
        /// Gets the protocol type.
        /// </summary>
        /// <value> The protocol type. </value>
        EVPProtocolTypes ProtocolType { get; set; }

        /// <summary>
        /// Returns a string thats holds the address parameter of the communication interface.
        /// </summary>
        /// <value> The address info. </value>
        string AddressInfo { get; }

        /// <summary>
        /// Returns the PDU Size used od this connection.
        /// </summary>
        EVPPduSize PduSize { get; set; }

        /// <summary>
        /// The PDU sizes this interface accepts; PduSize is expected to be one of them.
        /// </summary>
        System.Collections.Generic.IEnumerable<EVPPduSize> AllowedPduSizes { get; }

        #endregion Properties
    }
}
