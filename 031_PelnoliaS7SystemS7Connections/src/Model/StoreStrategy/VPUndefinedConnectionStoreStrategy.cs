/*
 * Stores and removes connection nodes through the connection manager of each node's device, using
 * the manager's undefined-connection list.
 */
using Pelnolia.S7System.S7Connections.Extensions;
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Connections.Model.StoreStrategy
{
    public class VPUndefinedConnectionStoreStrategy : VPConnectionBaseStoreStrategy
    {
        public override void Store(IVPConnectionNode connectionNode)
        {
            // GetConnectionManager returns null when the node has no Device, so the node needs one
            // here.
            connectionNode.GetConnectionManager().AddUndefinedConnection(connectionNode);
        }

        public override void Remove(IVPConnectionNode connectionNode)
        {
            connectionNode.GetConnectionManager().RemoveUndefinedConnection(connectionNode);
        }
    }
}
