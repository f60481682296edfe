/*
 * Models an S7 connection that the local PLC opens on its own. Its slot number is fixed at 2 and
 * its defaults are set to Id 0 and resource id 3. Assigning Device hooks the node to its owning
 * project's change events. Once the project reports that all properties are set, the node calls
 * SwitchRemoteNode on its RemoteNode.
 */
using System.Xml.Serialization;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;

namespace Pelnolia.S7System.S7Connections.Model
{
    /// <summary>
    /// This class describes a connection which you only open from the Local PLC 
    /// without any confirmation or interaction from the remote Partner
    /// </summary>
    public class VPS7OneSidedRemoteConnectionNode : VPS7ConnectionNode
    {
        #region private Fields

        /// <summary>
        /// Backs the Device override. The device is kept here rather than in the base class's
        /// storage.
        /// </summary>
        private IVPDevice _device;

        #endregion
        #region Constructor

        ///<summary>Default Constructor for XmlSerializer </summary>
        public VPS7OneSidedRemoteConnectionNode() { }

        /// <summary>
        /// Normal Constructor for Project internal Using Strategy for Propertychange.
        /// </summary>
        public VPS7OneSidedRemoteConnectionNode(IVPDevice device, IVPConnectionStoreStrategy storeStrategy)
            : base(device, storeStrategy)
        {

        }
        #endregion


        #region PrivateHelper

        private void ProjectChanged(object sender, EVPStatusChangeType message)
        {
            // Only the AllPropertiesSet notification switches the remote node. Every other status
            // change is ignored.
            if (message == EVPStatusChangeType.AllPropertiesSet)
                RemoteNode.SwitchRemoteNode();
        }



        #endregion


        #region Public Members

        public override void InitDefaultValues()
        {
            // The base picks a computed resource id; the two lines below replace it and the Id
            // with fixed values.
            base.InitDefaultValues();
            Id = 0;
            ResourceId = 3;
        }


        #endregion

        #region Public Properties

        public override int CpSlotNumber
        {
            get
            {
                // This getter has no setter, so the slot reported to AccessPoint is always 2,
                // whatever the base initialization computes.
                return 2;
            }
        }



        public override EVPConnectionType Type
        {
            get { return EVPConnectionType.OneSidedS7; }
        }

        [XmlIgnore]
        public override IVPDevice Device
        {
            get { return _device; }
            // Every assignment subscribes ProjectChanged to the project's ObjectChanged event, so
            // assigning a device twice gives two subscriptions. The subscription happens only when
            // OwnerProject is a VPObject.
            set
            {
                _device = value;
                var p = Device.OwnerProject as VPSystem.VPObjects.VPObject;
                if (p != null)
                    p.ObjectChanged += ProjectChanged;
            }
        }
        #endregion
    }
}
