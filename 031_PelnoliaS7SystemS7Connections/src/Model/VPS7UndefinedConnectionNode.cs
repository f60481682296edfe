/*
 * Models an S7 connection that has no communication partner. Because SelectedInterface always
 * returns null, the base initialization computes slot 2 and start address -1. This override then
 * sets fixed values for the id, name, resource id, address, start address and slot. The address is
 * kept in a field of this class and raises OnChanged only when it changes. The caption is always
 * empty.
 */
using System;
using System.Xml.Serialization;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;

namespace Pelnolia.S7System.S7Connections.Model
{
    /// <summary>
    /// This class desribes an S7 connection without a communication partner.
    /// </summary>
    public class VPS7UndefinedConnectionNode : VPS7ConnectionNode
    {
        #region Public Prop

        public override EVPConnectionType Type
        {
            get { return EVPConnectionType.UndefinedS7; }
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Default Constructor for XmlSerializer
        /// </summary>
        public VPS7UndefinedConnectionNode() { }

        /// <summary>
        /// Normal Constructor for Project internal Using Strategy for Propertychange.
        /// </summary>
        internal VPS7UndefinedConnectionNode(IVPDevice device, IVPConnectionStoreStrategy storeStrategy) : base(device, storeStrategy)
        {

        }

        #endregion

        #region Public Members

        public override void InitDefaultValues()
        {
            // The base also computes a resource id from the device's S7 connections. Here it is
            // overwritten with 3.
            base.InitDefaultValues();
            Id = 0;
            Name = "UNSP-0";
            ResourceId = 3;
            Address = "192.168.0.1";
            CpStartAddress = -1;
            CpSlotNumber = 2;
        }

        #endregion

        #region Public Props

        /// <summary>
        /// A null interface makes the base fall back to slot 2 and start address -1. XmlIgnore
        /// keeps this property out of serialization.
        /// </summary>
        [XmlIgnore]
        public override IVPDeviceEthernetInterface SelectedInterface
        {
            get { return null; }
        }
        public override string Address
        {
            get
            {
                return _address;
            }
            set
            {
                // Assigning the same string again returns here, so no change notification is sent.
                if (_address == value) return;

                _address = value;
                OnChanged();

            }
        }



        public override string Caption
        {
            get
            {
                // An empty caption is returned no matter what the name or address holds.
                return String.Empty;
            }
        }
        #endregion
        #region Object Settings

        string _address;
        #endregion




    }
}
