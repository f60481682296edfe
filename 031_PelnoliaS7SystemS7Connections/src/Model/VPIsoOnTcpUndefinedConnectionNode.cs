using System;
using System.Xml.Serialization;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;


namespace Pelnolia.S7System.S7Connections.Model
{
    /// <summary>
    /// This class desribes an ISO on TCP connection without a communication partner.
    /// </summary>
    public class VPIsoOnTcpUndefinedConnectionNode : VPIsoOnTcpConnectionNode
    {
        #region Public Properties

        public override EVPConnectionType Type
        {
            get { return EVPConnectionType.UndefinedIsoOnTcp; }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Default Constructor for XmlSerializer
        /// </summary>
        public VPIsoOnTcpUndefinedConnectionNode() { }

        /// <summary>
        /// Normal Constructor for Project internal Using Strategy for Propertychange.
        /// </summary>
        internal VPIsoOnTcpUndefinedConnectionNode(IVPDevice device, IVPConnectionStoreStrategy storeStrategy)
            : base(device, storeStrategy)
        {

        }

        #endregion


        /// <summary>
        /// Base first sets the TSAP from Name. These fixed values then replace it, so calling base
        /// after them would undo both.
        /// </summary>
        public override void InitDefaultValues()
        {
            base.InitDefaultValues();
            Address = "192.168.0.1";
            // A TSAP of "UNSP-0" is six ASCII bytes, and it replaces the TSAP derived from Name.
            SetTsapFromString("UNSP-0");
        }
    }
}
