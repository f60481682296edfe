using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// A PC-side port that connects to one of the available device interfaces.
    /// </summary>
    public interface IVPPcCommunicationInterface
    {

        #region Properties

        /// <summary>
        /// The item this PC interface belongs to.
        /// </summary>
        IVPItem OwnerItem { get; set; }
        /// <summary>
        /// Gets the interface caption.
        /// </summary>
        /// <value> The interface caption. </value>
        string InterfaceCaption { get; }
        /// <summary>
        /// Gets or sets the active device communication interface.
        /// </summary>
        /// <value> The active device communication interface. </value>
        IVPDeviceCommunicationInterface ActiveDeviceCommunicationInterface { get; set; }
        /// <summary>
        /// Gets or sets the available device communictaion interfaces.
        /// </summary>
        /// <value> The available device communictaion interfaces. </value>
        IEnumerable<IVPDeviceCommunicationInterface> AvailableDeviceCommunictaionInterfaces { get; set; }
        /// <summary>
        /// Gets or sets the type of the port.
        /// </summary>
        /// <value> The type of the port. </value>
        VPOnlineManagerPortType PortType { get; set; }
        /// <summary>
        /// Gets or sets the port address.
        /// </summary>
        /// <value> The port address. </value>
        string PortAddress { get; set; }
        /// <summary>
        /// Gets the type of the protocol.
        /// </summary>
        /// <value> The type of the protocol. </value>
        EVPProtocolTypes ProtocolType { get; }


        /// <summary>
        /// Gets or sets the active network adapter.
        /// </summary>
        /// <value> The active network adapter. </value>
        IVPAdapterItem ActiveNetworkAdapter { get; set; }

        #endregion Properties

        #region Events
        /// <summary>
        ///     Occurs when the ethernet network adapter has changed.
        /// </summary>
        event EventHandler<EventArgs> EthernetAdapterChanged;

        #endregion Events

        #region Methods
        /// <summary> 
        /// Loads the necessary data of IVPPcCommunicationInterface from the specified XElement.
        /// </summary>
        void LoadData(XElement xElement);

        /// <summary> 
        /// Creates XElement containing the data of IVPPcCommunicationInterface.
        /// </summary>
        XElement CreateData();
        #endregion Methodes
    }
}
