/*
 * Keeps a device's connection nodes in three groups (regular, undefined and one-sided remote) and
 * marks the owning device as changed whenever a group is modified or a subscribed node reports a
 * change. Each Add method stores the node, subscribes this manager to it and records the
 * subscription so the matching Remove method can dispose it. Save writes each group as an XML
 * element under its own configuration key. Load first looks for entries in an older per-key
 * format; if any exist it builds nodes from them and blanks those entries, otherwise it reads the
 * three XML groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.S7Connections.Model;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using EVPValueType = Pelnolia.VPSystem.VPManagement.VPDataConvertFunction.EVPValueType;

namespace Pelnolia.S7System.S7Connections
{
    /// <summary>
    /// Represents a device connection manager with various functionalities including S7 connections, observers, connection collections, and loading/saving configuration.<br />
    /// Implements the <see cref="T:global::Pelnolia.VPSystem.VPObjects.VPConnections.IVPDeviceConnectionManager" /> interface.<br />
    /// Implements the <see cref="global::System.IObserver{T}" /> interface.
    /// </summary>
    public class VPDeviceConnectionManager : IVPDeviceConnectionManager, IObserver<bool>
    {
        /// <summary>
        /// Owning device, handed to every deserialized or built node and flagged as changed; may be
        /// null, because OnDeviceChanged guards with ?.
        /// </summary>
        private readonly IVPDevice _device;
        #region FIELDS

        /// <summary>
        /// Exposed directly through Connections; Load replaces this instance when saved data is
        /// present, so a reference taken before Load keeps pointing at the old collection.
        /// </summary>
        private ObservableCollection<IVPConnectionNode> _connections = new ObservableCollection<IVPConnectionNode>();
        /// <summary>
        /// The remote nodes of these entries are excluded from VisualisableConnections.
        /// </summary>
        private List<IVPConnectionNode> _undefinedConnections = new List<IVPConnectionNode>();
        /// <summary>
        /// Persisted under the configuration key "dummyConnections".
        /// </summary>
        private List<IVPConnectionNode> _oneSidedRemoteConnections = new List<IVPConnectionNode>();
        /// <summary>
        /// Pairs each added node with its subscription; the Remove methods find the first pair
        /// whose node is the same reference and dispose its subscription.
        /// </summary>
        private readonly List<Tuple<IVPConnectionNode, IDisposable>> _observerList = new List<Tuple<IVPConnectionNode, IDisposable>>();

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor of <see cref="VPDeviceConnectionManager" />
        /// </summary>
        public VPDeviceConnectionManager(IVPDevice device)
        {
            _device = device;
        }

        #endregion

        #region PROPERTIES

        /// <inheritdoc />
        public IReadOnlyList<IVPConnectionNode> Connections => _connections;
        
        /// <inheritdoc />
        public IReadOnlyList<IVPConnectionNode> S7Connections => Connections.Where(c => c.Type == EVPConnectionType.S7).ToList();

        /// <inheritdoc />
        public IReadOnlyList<IVPConnectionNode> OnboardS7Connections => S7Connections.Where(c => c.CpSlotNumber == 2).ToList();

        /// <inheritdoc />
        public IReadOnlyList<IVPConnectionNode> AllConnections => _connections.Concat(_undefinedConnections.Concat(_oneSidedRemoteConnections)).ToList();

        /// <inheritdoc />
        public IReadOnlyList<IVPConnectionNode> VisualisableConnections => _connections.Concat(_oneSidedRemoteConnections).Except(_undefinedConnections.Select(c => c.RemoteNode)).ToList();

        #endregion

        #region METHODS

        /// <inheritdoc />
        public void AddConnection(IVPConnectionNode connectionNode)
        {
            _connections.Add(connectionNode);

            // Subscribing routes the node's notifications to OnNext, which marks the device as
            // changed.
            _observerList.Add(new Tuple<IVPConnectionNode, IDisposable>(connectionNode, connectionNode.Subscribe(this)));

            OnDeviceChanged();
        }

        /// <inheritdoc />
        public void RemoveConnection(IVPConnectionNode connectionNode)
        {
            // Remove returns false for a node not in the group; FirstOrDefault then yields null,
            // the ?. skips the dispose, and the device is still flagged.
            _connections.Remove(connectionNode);

            _observerList.FirstOrDefault(item => item.Item1 == connectionNode)?.Item2.Dispose();

            OnDeviceChanged();
        }

        /// <inheritdoc />
        public void AddUndefinedConnection(IVPConnectionNode connectionNode)
        {
            _undefinedConnections.Add(connectionNode);

            _observerList.Add(new Tuple<IVPConnectionNode, IDisposable>(connectionNode, connectionNode.Subscribe(this)));

            OnDeviceChanged();
        }

        /// <summary>
        /// Same steps as RemoveConnection, applied to the undefined group.
        /// </summary>
        public void RemoveUndefinedConnection(IVPConnectionNode connectionNode)
        {
            _undefinedConnections.Remove(connectionNode);

            _observerList.FirstOrDefault(item => item.Item1 == connectionNode)?.Item2.Dispose();

            OnDeviceChanged();
        }

        /// <inheritdoc />
        public void AddOneSidedRemoteConnection(IVPConnectionNode connectionNode)
        {
            _oneSidedRemoteConnections.Add(connectionNode);

            _observerList.Add(new Tuple<IVPConnectionNode, IDisposable>(connectionNode, connectionNode.Subscribe(this)));

            OnDeviceChanged();
        }

        /// <inheritdoc />
        public void RemoveOneSidedRemoteConnection(IVPConnectionNode connectionNode)
        {
            _oneSidedRemoteConnections.Remove(connectionNode);

            _observerList.FirstOrDefault(item => item.Item1 == connectionNode)?.Item2.Dispose();

            OnDeviceChanged();
        }

        /// <inheritdoc />
        public void ClearConnections()
        {
            // Removes each node's remote counterpart before the local list is cleared; the
            // undefined and one-sided groups are left unchanged.
            _connections.ForEach(c => c.RemoteNode.Remove());

            _connections.Clear();

            OnDeviceChanged();
        }

        #region IVPSerializable

        /// <inheritdoc />
        public void Save(VPItemDataConfiguration configuration)
        {
            // Each node's serialized string is parsed back into an XElement and wrapped under a
            // "Connections" root, so an empty group is saved as an empty element.
            var xConnections = new XElement("Connections", _connections.Select(c => XElement.Parse(c.Serialize())));
            configuration.SetValue("Connections", "x_value", xConnections, EVPValueType.XElement);

            var xUndefinedConnections = new XElement("Connections", _undefinedConnections.Select(c => XElement.Parse(c.Serialize())));
            configuration.SetValue("undefConnections", "x_value", xUndefinedConnections, EVPValueType.XElement);

            var xOnboardConnections = new XElement("Connections", _oneSidedRemoteConnections.Select(c => XElement.Parse(c.Serialize())));
            // All three groups share the value name "x_value" and differ only in the key.
            configuration.SetValue("dummyConnections", "x_value", xOnboardConnections, EVPValueType.XElement);
        }

        /// <inheritdoc />
        public void Load(VPItemDataConfiguration configuration)
        {
            // Old-format entries are recognised from both the key and the stored content.
            var oldConnections = configuration.Data
                .Where(pair => VPFallbackConnectionNodeLoader.IsOldConnection(pair.Key, pair.Value))
                .ToList();

            // If any old entry was found, the nodes come from it alone and the XML groups are not
            // read.
            if (LoadOldConnections(oldConnections))
            {
                MigrateOldConnections(configuration);
                return;
            }

            var xConnections = configuration.GetXmlValue("Connections", "x_value");
            // A missing or childless element leaves the current collection as it is; otherwise the
            // collection is replaced, and the new nodes are not subscribed.
            if (xConnections != null && xConnections.HasElements)
                _connections = new ObservableCollection<IVPConnectionNode>(xConnections.Elements().Select(xConn =>
                    VPConnectionNode.Deserialize(xConn.ToString(), _device)));

            var xUndefinedConnections = configuration.GetXmlValue("undefConnections", "x_value");
            if (xUndefinedConnections != null && xUndefinedConnections.HasElements)
                _undefinedConnections = new List<IVPConnectionNode>(xUndefinedConnections.Elements().Select(xConn =>
                    VPConnectionNode.Deserialize(xConn.ToString(), _device)));

            var xOnboardConnections = configuration.GetXmlValue("dummyConnections", "x_value");
            if (xOnboardConnections != null && xOnboardConnections.HasElements)
                _oneSidedRemoteConnections = new List<IVPConnectionNode>(xOnboardConnections.Elements().Select(xConn =>
                    VPConnectionNode.Deserialize(xConn.ToString(), _device)));
        }
        
        /// <summary>
        /// Appends to the existing groups rather than replacing them, and returns whether any old
        /// entry was passed in.
        /// </summary>
        private bool LoadOldConnections(IEnumerable<KeyValuePair<string, VPItemDataContent>> configuration)
        {
            // A fresh loader parses the "value" of each old entry.
            var nodeLoader = configuration.Select(pair => new VPFallbackConnectionNodeLoader().Parse(pair.Value.GetValue("value")))
                .ToList();

            // Loaders flagged as undefined go to the undefined group and all others go to the
            // regular group, so each entry is used exactly once.
            nodeLoader
                .Where(cl => cl.IsUndefined)
                .ForEach(cl => _undefinedConnections.Add(cl.Build(_device)));

            nodeLoader
                .Where(cl => !cl.IsUndefined)
                .ForEach(cl => _connections.Add(cl.Build(_device)));

            return nodeLoader.Any();
        }

        private void MigrateOldConnections(VPItemDataConfiguration configuration)
        {
            // Overwrites the "value" of each old-format entry with an empty string in the
            // configuration.
            configuration.Data
                .Where(pair => VPFallbackConnectionNodeLoader.IsOldConnection(pair.Key, pair.Value))
                .Select(pair => pair.Key)
                .ForEach(k => configuration.SetValue(k, "value", ""));

            // Resets the Id of every undefined node to 0, including any that were added before
            // Load; the cast throws if a node is not a VPConnectionNode.
            _undefinedConnections
                .Cast<VPConnectionNode>()
                .ForEach(c => c.Id = 0);
        }

        #endregion IVPSerializable

        /// <summary>
        /// Does nothing when no device was given.
        /// </summary>
        private void OnDeviceChanged() => _device?.SetObjectAsChanged();

        #region IObserver

        /// <inheritdoc />
        public void OnNext(bool isChanged)
        {
            // The flag value is ignored: every notification marks the device as changed.
            OnDeviceChanged();
        }

        /// <inheritdoc />
        public void OnError(Exception error)
        {
        }

        /// <inheritdoc />
        public void OnCompleted()
        {
        }

        #endregion IObserver

        #endregion METHODS
    }
}
