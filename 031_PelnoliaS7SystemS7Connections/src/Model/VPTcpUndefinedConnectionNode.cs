using System;
using System.Xml.Serialization;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;


namespace Pelnolia.S7System.S7Connections.Model
{
    /// <summary>
    /// This class desribes an Tcp(Open S7 communication) connection without a communication partner.
    /// </summary>
    public class VPTcpUndefinedConnectionNode : VPTcpConnectionNode
    {
        #region Public Properties

        public override EVPConnectionType Type
        {
            get { return EVPConnectionType.UndefinedTcp; }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Default Constructor for XmlSerializer
        /// </summary>
        public VPTcpUndefinedConnectionNode() { }

        /// <summary>
        /// Normal Constructor for Project internal Using Strategy for Propertychange.
        /// </summary>
        internal VPTcpUndefinedConnectionNode(IVPDevice device, IVPConnectionStoreStrategy storeStrategy) : base(device, storeStrategy)
        { }

        #endregion

        /// <summary>
        /// Keeps the next free port from the base and only adds a fixed address, because there is
        /// no partner.
        /// </summary>
        public override void InitDefaultValues()
        {
            base.InitDefaultValues();
            // Set after base so that it is not overwritten by the inherited defaults.
            Address = "192.168.0.1";
        }
    }
}
