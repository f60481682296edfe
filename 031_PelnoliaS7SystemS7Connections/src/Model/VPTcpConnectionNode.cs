/*
 * Models a TCP connection node identified by its port. The access point is the port as two bytes
 * with the high byte first. InitDefaultValues gives a new node the port after the highest port
 * among the device's TCP connections, or 2000 when there are none. The Port setter raises
 * OnChanged on every assignment, even when the value does not change.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Pelnolia.S7System.S7Connections.Extensions;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;


namespace Pelnolia.S7System.S7Connections.Model
{
    public class VPTcpConnectionNode : VPConnectionNode, IVPTcpConnectionNode
    {
        #region Public Properties
        
        #region IP member

        public override EVPConnectionType Type
        {
            get { return EVPConnectionType.Tcp; }
        }

        /// <summary>
        /// AccessPoint for Connection Builder
        /// </summary>
        public override byte[] AccessPoint
        {
            // On a little-endian machine the reversal puts the high byte first. Port 2000 (0x07D0)
            // gives bytes D0 07, which are reversed to 07 D0.
            get { return BitConverter.GetBytes(Port).Reverse().ToArray(); }
        }

        private ushort _port;
        /// <summary>
        /// IP Port. Default: 2000.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public ushort Port
        {
            get { return _port; }
            set
            {
                // There is no equality check here, so OnChanged runs even when the same port is
                // assigned again.
                _port = value;
                OnChanged();

            }
        }
        #endregion
        #endregion
        #region Constructor

        /// <summary>
        /// Default Constructor for XmlSerializer
        /// </summary>
        public VPTcpConnectionNode() { }

        /// <summary>
        /// Normal Constructor for Project internal Using Strategy for Propertychange.
        /// </summary>
        internal VPTcpConnectionNode(IVPDevice device, IVPConnectionStoreStrategy storeStrategy) : base(device, storeStrategy)
        {

        }
        #endregion
        #region Public Methods

        public override void InitDefaultValues()
        {
            base.InitDefaultValues();
            // With existing ports 2000 and 2001, the new port is 2002. Max works on ushort values
            // and the sum is an int, so a maximum of 65535 becomes 0 after the cast.
            Port = (ushort)(Device.GetConnections().OfType<VPTcpConnectionNode>().Any() ? Device.GetConnections().OfType<VPTcpConnectionNode>().Max(tcpConn => tcpConn.Port) + 1 : 2000);
        }


        #endregion
    }
}
