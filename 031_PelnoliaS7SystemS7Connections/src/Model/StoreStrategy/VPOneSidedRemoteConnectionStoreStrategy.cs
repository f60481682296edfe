using Pelnolia.S7System.S7Connections.Extensions;
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Connections.Model.StoreStrategy
{
    /// <summary>
    /// Strategy for accessing the store of one-sided remote connections.
    /// </summary>
    public class VPOneSidedRemoteConnectionStoreStrategy : VPConnectionBaseStoreStrategy
    {
        #region Methods

        /// <summary>
        /// Stores the specific node as one-sided remote connection.
        /// </summary>
        /// <param name="connectionNode">connection information for this store operation</param>
        public override void Store(IVPConnectionNode connectionNode)
        {
            // One-sided remote connections are kept in their own list in the connection manager,
            // apart from regular connections.
            connectionNode.GetConnectionManager().AddOneSidedRemoteConnection(connectionNode);
        }

        /// <summary>
        /// Removes the specific node from the one-sided remote connections.
        /// </summary>
        /// <param name="connectionNode">connection information for this remove operation</param>
        public override void Remove(IVPConnectionNode connectionNode)
        {
            // The node is removed from the one-sided list only; an entry in the regular list is
            // not affected.
            connectionNode.GetConnectionManager().RemoveOneSidedRemoteConnection(connectionNode);
        }

        #endregion
    }
}
