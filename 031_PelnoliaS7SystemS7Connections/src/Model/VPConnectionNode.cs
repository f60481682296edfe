using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using Pelnolia.S7System.S7Connections.Extensions;
using Pelnolia.S7System.S7Connections.Languages;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.S7System.S7Connections.Model
{
    /// <summary>
    /// Connection node that represents a connection between two communication members.  
    /// </summary>
    [XmlInclude(typeof(VPS7ConnectionNode))]
    [XmlInclude(typeof(VPS7UndefinedConnectionNode))]
    [XmlInclude(typeof(VPS7OneSidedRemoteConnectionNode))]
    [XmlInclude(typeof(VPIsoOnTcpConnectionNode))]
    [XmlInclude(typeof(VPIsoOnTcpUndefinedConnectionNode))]
    [XmlInclude(typeof(VPTcpConnectionNode))]
    [XmlInclude(typeof(VPTcpUndefinedConnectionNode))]
    public abstract class VPConnectionNode : IVPConnectionNode, IObservable<bool>
    {
        private Guid _remoteSerializationGuid;
        private byte _id;
        private string _name;
        private bool _isActive;
        private string _interfaceCaption;
        private IVPDeviceEthernetInterface _selectedInterface;
        private int _cpStartAddress;
        private string _address;
        private readonly List<IObserver<bool>> _observers = new List<IObserver<bool>>();

        /// <summary>
        /// Extension to realize a xmlBase Serialization.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public Guid SerializationGuid { get; set; }

        /// <summary>
        /// Extension to realize a xmlBase Serialization.
        /// </summary>
        public Guid RemoteNodeSerializationGuid
        {
            // While a remote node is attached its own guid wins, so the stored value is only used
            // to relink the remote node after deserialization, before RemoteNode is set again.
            get { return RemoteNode?.SerializationGuid ?? _remoteSerializationGuid; }
            set { _remoteSerializationGuid = value; }
        }

        /// <summary>
        /// Returns the identifier for the type of connection.
        /// </summary>
        public abstract EVPConnectionType Type { get; }

        /// <summary>
        /// Returns the access point information of this connection as binary array
        /// </summary>
        public abstract byte[] AccessPoint { get; }

        /// <summary>
        /// Strategy for accessing the connection data store
        /// </summary>
        protected IVPConnectionStoreStrategy StoreStrategy { get; set; }

        /// <summary>
        /// Extension to realize a xmlBase Serialization.
        /// </summary>
        public VPConnectionBaseStoreStrategy SerializableStoreStrategy
        {
            // Returns null when the strategy is not derived from VPConnectionBaseStoreStrategy, so
            // such a strategy is left out of the XML and is gone after a round trip.
            get { return StoreStrategy as VPConnectionBaseStoreStrategy; }
            set { StoreStrategy = value; }
        }

        #region Ctor

        /// <summary>
        /// VPConnectionNode constructor for xmlBase Serialization.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        protected VPConnectionNode()
        {
            // Every instance, including one created by the XmlSerializer, starts with a fresh
            // guid; deserialization then overwrites it with the stored value.
            SerializationGuid = Guid.NewGuid();
        }

        /// <summary>
        /// Creates a new instance of Pelnolia.S7System.S7Connections.Model.VPConnectionNode.
        /// </summary>
        internal VPConnectionNode(IVPDevice device, IVPConnectionStoreStrategy storeStrategy)
            : this()
        {
            Device = device;
            StoreStrategy = storeStrategy;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Defines the module for which this connection end point is defined.  
        /// </summary>
        [XmlIgnore]
        public virtual IVPDevice Device { get; set; }

        /// <summary>
        /// Name of COMMUNICATION member of the device that is source of the connection, e.g. name of a PelnoliaS7Cp-Component + slot number
        /// </summary>
        public virtual string Caption
        {
            get { return Device?.TreeCaption; }
        }

        /// <summary>
        /// Connection identification number within the device requesting this connection.
        /// </summary>
        public byte Id
        {
            get { return _id; }
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Name of the connection. This can be used to find a specific connection within the configuration of a device. 
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;

                _name = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Defines the Interface to which this connection end point connects.
        /// </summary>
        [XmlIgnore]
        public virtual IVPDeviceEthernetInterface SelectedInterface
        {
            get
            {
                if (_selectedInterface != null)
                    return _selectedInterface;
                if (Device == null)
                    return null;

                // Elements of components whose "s7overPgOp" configuration value is true count as
                // candidate interfaces.
                var enableCpInterfaces = (from componentCp in Device.Components.Where(componentCp => componentCp.ItemData.Configurations.GetValue<bool>("s7overPgOp", "value"))
                                          from item in componentCp.Elements
                                          select item).OfType<IVPDeviceCommunicationInterface>();

                var enableCpOnlineInterfaces = from cmp in Device.Components
                                               from element in cmp.Elements
                                               where element is IVPPnViaPgOpMasterElement
                                               select element;

                // A non-virtual fieldbus master counts unless it is named "cpElementECM"; a
                // virtual one counts only if it has Ethernet.
                var cpInterfaces = from cmp in Device.Components.OfType<ICmpDynamicFieldbusMaster>()
                                   from element in cmp.Elements
                                   where element is IVPIElemFieldbusMaster
                                   let elementCp = element as IVPIElemFieldbusMaster
                                   where (elementCp != null)
                                         &&  !elementCp.IsVirtual && elementCp.Name != "cpElementECM"
                                          || elementCp.IsVirtual && elementCp.HasEthernet
                                   select elementCp;

                // Distinct removes an element that was found through more than one of the three
                // queries.
                var enableInterfaces =
                         enableCpInterfaces
                        .Concat(enableCpOnlineInterfaces.OfType<IVPDeviceCommunicationInterface>())
                        .Concat(cpInterfaces.OfType<IVPDeviceCommunicationInterface>()).Distinct().ToList();

                // The choice is made in this order: a matching InterfaceCaption, then a matching
                // start address, then the first Ethernet interface found. The result is cached
                // until InterfaceCaption changes, so a change to CpStartAddress or to the device's
                // components alone does not trigger a new choice.
                _selectedInterface =
                    enableInterfaces.OfType<IVPDeviceEthernetInterface>().FirstOrDefault(item => item.InterfaceCaption == InterfaceCaption) ??
                    enableInterfaces.OfType<IVPDeviceEthernetInterface>().FirstOrDefault(item =>
                    {
                        var cpItem = item as IVPElementCp;
                        // An element that is not an IVPElementCp is cast to
                        // IVPIElemFieldbusMaster, so an Ethernet interface of any other kind
                        // throws here.
                        return (cpItem != null
                                    ? cpItem.OnBoardValues?.VBusInputAdress
                                    : ((IVPIElemFieldbusMaster)item).FieldbusConfiguration.DiagnosticAddress) == CpStartAddress;
                    }) ?? enableInterfaces.OfType<IVPDeviceEthernetInterface>().FirstOrDefault();

                return _selectedInterface;
            }
        }

        /// <summary>
        /// Slot number of the Communication processor in the device configuration.
        /// </summary>
        public virtual int CpSlotNumber { get; set; }

        /// <summary>
        /// Virtual IO start address (inputs and outputs)
        /// </summary>
        public int CpStartAddress
        {
            get { return _cpStartAddress; }
            set
            {
                if (_cpStartAddress == value)
                    return;
                
                _cpStartAddress = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Connection cyclic polling state.
        /// If true, this connection will be address in the cyclic polling.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                    return;

                _isActive = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Communication interface caption
        /// </summary>
        public string InterfaceCaption
        {
            get { return _interfaceCaption; }
            set
            {
                if (_interfaceCaption == value)
                    return;

                _interfaceCaption = value;
                // Clears the cached interface so the next read of SelectedInterface makes its
                // choice again with the new caption.
                _selectedInterface = null;
                OnChanged();
            }
        }

        /// <summary>
        /// Address for this connection representing a network IP address.
        /// </summary>
        public virtual string Address
        {
            get { return _address ?? (_address = SelectedInterface?.IpAddressAsString ?? "0.0.0.0"); }
            set
            {
                if (_address == value)
                    return;

                _address = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Connection to remote IVPDevice
        /// </summary>
        [XmlIgnore]
        public IVPConnectionNode RemoteNode { get; set; }

        #endregion
        #region Methods

        /// <summary>
        /// Initialize connection with default values.
        /// </summary>
        public virtual void InitDefaultValues()
        {
            // The lowest ID from 1 to 128 that this device does not use yet; for example, with IDs
            // 1, 2 and 4 in use the result is 3. If all 128 are in use, Min throws on the empty
            // sequence.
            Id = (byte)(Device.GetConnections().Any()
                            ? Enumerable.Range(1, 128).Except(Device.GetConnections().Select(conn => (int)conn.Id)).Min()
                            : 1);
            
            // Id is set first because the name includes it, e.g. "PLC1-3".
            Name = $"{Device.Name}-{Id}";
        }

        /// <summary>
        /// VPConnectionNodeEvent
        /// </summary>
        protected virtual void OnChanged()
        {
            UpdateObservers(true);
        }

        /// <summary>
        /// Serializes this connection as xml.
        /// </summary>
        [SuppressMessage("ReSharper", "MergeIntoPattern")]
        public string Serialize()
        {
            // The serializer works on the abstract base type, so the derived type can only be
            // written and read back because it is listed in the XmlInclude attributes.
            XmlSerializer serializer = new XmlSerializer(typeof(VPConnectionNode));

            using (System.IO.StringWriter textWriter = new System.IO.StringWriter())
            {
                serializer.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Deserializes this connection from xml.
        /// </summary>
        public static IVPConnectionNode Deserialize(string xmlConnectionNode, IVPDevice device)
        {
            var serializer = new XmlSerializer(typeof(VPConnectionNode));

            using (var stringReader = new System.IO.StringReader(xmlConnectionNode))
            {
                var connection = (VPConnectionNode)serializer.Deserialize(stringReader);
                // Device is marked XmlIgnore, so it has to be attached again after reading;
                // RemoteNode also stays null here.
                connection.Device = device;
                return connection;
            }
        }


        /// <summary>
        /// Stores this connection data in the specific store using the store strategy.
        /// </summary>
        public void Store()
        {
            if (StoreStrategy == null)
                throw new Exception("Need to provide a StoreStartegy to store this instance!");

            StoreStrategy.Store(this);
        }

        /// <summary>
        /// Removes this instance from the corrsponding store using the store strategy.
        /// </summary>
        public void Remove()
        {
            if (StoreStrategy == null)
                throw new Exception("Need to provide a StoreStartegy to store this instance!");

            StoreStrategy.Remove(this);
        }

        /// <summary>
        /// Shows a dialog asking for the confirmation to delete the connection.
        /// </summary>
        public bool ConfirmRemoveConnection()
        {
            // The texts are resolved by id, and the German text is used as the fallback.
            var title = VPConnectionsLanguageManager.Instance.GetText(64250061, "@Verbindung löschen..");
            var text1 = string.Format(VPConnectionsLanguageManager.Instance.GetText(64250062, "@Möchten Sie die Verbindung '{0}' löschen?"), Name);
            var text2 = VPConnectionsLanguageManager.Instance.GetText(64250063, "@Achtung! - Wenn Sie mit Ja bestätigen wird die Verbindung persistent aus dem Projekt entfernt.");

            // Returns true only when the user answers Yes, so a true result confirms the deletion.
            return VPDialogProviderFactory.ShowUserRequestDialog(title, text1, text2, null, EVPMessageButtons.YesNo, "/Pelnolia.Icons;component/Basic/Help_128.png") == EVPDialogButtonTypes.YesButton;
        }

        /// <summary>
        /// Changes remote node to an undefined remote node.
        /// </summary>
        public void SwitchRemoteNode()
        {
            // RemoteNode must be a VPS7OneSidedRemoteConnectionNode, otherwise the cast throws.
            // The new node is built with this node's Device, not with the remote device.
            var undefinedNode = new VPS7UndefinedConnectionNode(Device, new VPUndefinedConnectionStoreStrategy())
            {
                Address = RemoteNode.Address,
                Name = RemoteNode.Name,
                CpStartAddress = RemoteNode.CpStartAddress,
                CpSlotNumber = RemoteNode.CpSlotNumber,
                ResourceId = ((VPS7OneSidedRemoteConnectionNode)RemoteNode).ResourceId,
            };

            RemoteNode = undefinedNode;
            // Listeners are notified directly because assigning RemoteNode does not call
            // OnChanged.
            UpdateObservers(true);
        }

        #endregion // Method

        #region Overrided Methods

        /// <summary>
        /// Subscribes a new observer.
        /// </summary>
        /// <param name="observer">Observer to subscribe.</param>
        /// <returns></returns>
        public IDisposable Subscribe(IObserver<bool> observer)
        {
            // An observer that is already subscribed is not added again, but it still gets its own
            // unsubscriber.
            if (!_observers.Contains(observer))
                _observers.Add(observer);

            return new VPSystemObserverUnsubscriber<bool>(_observers, observer);
        }

        /// <summary>
        /// Updates current observers with current value.
        /// </summary>
        /// <param name="itemStatus">Status of item.</param>
        public void UpdateObservers(bool itemStatus)
        {
            // The list is copied before notifying, so an observer can unsubscribe inside OnNext
            // without breaking the loop over the list.
            _observers.ToList().ForEach(item => item.OnNext(itemStatus));
        }

        #endregion // Overrided Methods

}
}
