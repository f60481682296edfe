using System.Diagnostics.CodeAnalysis;
using Pelnolia.S7System.S7Connections.Extensions;
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Connections.Model.StoreStrategy
{
    /// <summary>
    /// Strategy for accessing the native connection store.
    /// </summary>
    public class VPConnectionStoreStrategy : VPConnectionBaseStoreStrategy
    {
        #region Methods

        /// <summary>
        /// Stores the specific node in the connection store given the connection node information.
        /// </summary>
        /// <param name="connectionNode">connection information for this store operation</param>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override void Store(IVPConnectionNode connectionNode)
        {
            // The debug trace reads Name and Id before storing; a null node fails here, before any
            // call to the connection manager.
            System.Diagnostics.Debug.WriteLine($"Storing VPS7Connection {connectionNode.Name} ({connectionNode.Id}) .. ");
            // The node is added to the regular connection list of its device's connection manager,
            // not to the one-sided remote connections.
            connectionNode.GetConnectionManager().AddConnection(connectionNode);
        }

        /// <summary>
        /// Removes the specific node from the connection store
        /// </summary>
        /// <param name="connectionNode">connection information for this remove operation</param>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override void Remove(IVPConnectionNode connectionNode)
        {
            System.Diagnostics.Debug.WriteLine($"Removing VPS7Connection {connectionNode.Name} ({connectionNode.Id}) .. ");
            // The node is removed from that same regular list; a node stored by another strategy
            // is not removed here.
            connectionNode.GetConnectionManager().RemoveConnection(connectionNode);
        }

        #endregion
    }
}
