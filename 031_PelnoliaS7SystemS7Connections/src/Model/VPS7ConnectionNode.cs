/*
 * Models an S7 connection node. Its two-byte access point is built from the resource id and the CP
 * slot number. InitDefaultValues first runs the base initialization. It then takes the slot number
 * and the start address from the selected interface, and sets the resource id one above the
 * highest resource id among the device's S7 connections.
 */
using System.Linq;
using System.Xml.Serialization;
using Pelnolia.S7System.S7Connections.Extensions;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes;


namespace Pelnolia.S7System.S7Connections.Model
{
    /// <summary>
    /// This class describes a basic S7Connection
    /// </summary>
    public class VPS7ConnectionNode : VPConnectionNode
    {
        #region public Prop

        private byte _resourceId;

        #endregion

        #region Constructor

        ///<summary>Default Constructor for XmlSerializer </summary>
        public VPS7ConnectionNode() { }

        /// <summary>
        /// Normal Constructor for Project internal Using Strategy for Propertychange.
        /// </summary>
        internal VPS7ConnectionNode(IVPDevice device, IVPConnectionStoreStrategy storeStrategy) : base(device, storeStrategy)
        {

        }

        #endregion

        #region Public Members

        public override VPSystem.VPTypes.Enumeration.Connections.EVPConnectionType Type
        {
            get { return VPSystem.VPTypes.Enumeration.Connections.EVPConnectionType.S7; }
        }
        /// <summary>
        /// The access point is always two bytes: the resource id first, then the slot number cut to
        /// a byte.
        /// </summary>
        public override byte[] AccessPoint
        {
            //[2-0] (Communication [Bit3], Basic Communication [Bit2,Bit1], PG Communication [Bit0]), Slot, (2 := CP, 3 := CPU)
            get { return new[] { ResourceId, (byte)CpSlotNumber }; }
        }

        /// <summary>
        /// Resource Id (CP: 1-15)
        /// </summary>
        /// <value>
        /// The resource identifier.
        /// </value>
        public byte ResourceId
        {
            get { return _resourceId; }
            set
            {
                // Assigning the value the property already holds returns here, so OnChanged is
                // raised only for real changes.
                if (_resourceId == value) return;

                _resourceId = value;
                OnChanged();

            }
        }
        public override void InitDefaultValues()
        {
            base.InitDefaultValues();
            // The slot is 4 only when the interface is a CP Ethernet element whose owner is not an
            // ICmpDynamicFieldbusMaster. A CP under a dynamic fieldbus master gets 2, and so does
            // any other interface, including null.
            CpSlotNumber = SelectedInterface is IVPElementCpEthernet ? ((IVPElementCpEthernet)SelectedInterface).ItemOwner is ICmpDynamicFieldbusMaster ? 2 : 4 : 2;
            // The CP's diagnostic address is used first. If there is none, the fieldbus master's
            // configured diagnostic address is used, and if neither interface type matches, the
            // value is -1.
            CpStartAddress = (SelectedInterface as IVPElementCpEthernet)?.DiagnosticAddress ?? ((SelectedInterface as IVPIElemFieldbusMaster)?.FieldbusConfiguration.DiagnosticAddress ?? -1);
            // With no S7 connections on the device the id starts at 16. If the existing ids are 16
            // and 17, the result is 18. The sum is an int cast to byte, so in an unchecked context
            // a maximum of 255 gives 0.
            ResourceId = (byte)(Device.GetConnections().OfType<VPS7ConnectionNode>().Any() ? Device.GetConnections().OfType<VPS7ConnectionNode>().Max(s7Conn => s7Conn.ResourceId) + 1 : 16);
        }


        #endregion
    }
}
